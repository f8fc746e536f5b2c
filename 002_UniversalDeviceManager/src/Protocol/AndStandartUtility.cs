/*
 * Holds the byte-level helpers for the ASCII scale protocol: framing a request from a function
 * code, checking a reply's status prefix, reading its unit field and number field, and converting
 * between grams and kilograms. A reply is sliced at fixed offsets from both ends, as a status
 * header, a number field, a 3-character unit and 2 trailing bytes, and the slices are matched
 * against fixed ASCII patterns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniversalDeviceManager.Extensions;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Protocol {
	static class AndStandartUtility {

		static readonly byte[] Q_STABILITY = Encoding.ASCII.GetBytes("ST,+");
		static readonly byte[] Q_NOT_STABILITY = Encoding.ASCII.GetBytes("US,");
		static readonly byte[] Q_OVERLOAD = Encoding.ASCII.GetBytes("OL,");

		static readonly byte[] VALUE_G = Encoding.ASCII.GetBytes("  g");
		static readonly byte[] VALUE_KG = Encoding.ASCII.GetBytes(" kg");
		static readonly byte[] VALUE_PCS = Encoding.ASCII.GetBytes(" PC");
		static readonly byte[] VALUE_PERCENT = Encoding.ASCII.GetBytes("  %");
		static readonly byte[] VALUE_DS = Encoding.ASCII.GetBytes(" DS");
		static readonly byte[] VALUE_BLANK = Encoding.ASCII.GetBytes("   ");

		public enum UnitOfMeasure {
			Gramm,
			Kilogram,
			PCS,
			Procent,
			DS,
			Blank
		}


		/// <summary>
		/// The prefixes are tested in order, and a reply matching none of the three throws
		/// NotImplementedException instead of returning a result.
		/// </summary>
		public static TransactionResult IsValueStability(byte[] buff) {

			if (buff.StartsWith(Q_STABILITY))
				return TransactionResult.Done;

			if (buff.StartsWith(Q_NOT_STABILITY))
				return TransactionResult.ValueIsNotStable;

			if (buff.StartsWith(Q_OVERLOAD))
				return TransactionResult.ValueIsOerload;

			throw new NotImplementedException();
		}

		public static UnitOfMeasure GetUnitOfMeasure(byte[] buff) {

			// The last two bytes are cut off first so the 3-byte unit pattern lines up with the
			// end of what remains; a reply shorter than 2 bytes makes the size negative and
			// throws.
			var TailBuff = new byte[buff.Length - 2];

			System.Buffer.BlockCopy(buff, 0, TailBuff, 0, TailBuff.Length);

			if (TailBuff.StartsEnd(VALUE_G)) return UnitOfMeasure.Gramm;
			if (TailBuff.StartsEnd(VALUE_KG)) return UnitOfMeasure.Kilogram;
			if (TailBuff.StartsEnd(VALUE_PCS)) return UnitOfMeasure.PCS;
			if (TailBuff.StartsEnd(VALUE_PERCENT)) return UnitOfMeasure.Procent;
			if (TailBuff.StartsEnd(VALUE_DS)) return UnitOfMeasure.DS;
			if (TailBuff.StartsEnd(VALUE_BLANK)) return UnitOfMeasure.Blank;

			throw new NotImplementedException();
		}

		public static float GetValueMass(byte[] buff) {
			// The number starts at offset 4, and 9 bytes are left out: the 4 header bytes and the
			// last 5 bytes. For example, a 17-byte reply yields the 8 bytes at offsets 4 to 11,
			// and the invariant culture makes a dot the decimal separator.
			var ValBuff = new byte[buff.Length - 9];

			System.Buffer.BlockCopy(buff, 4, ValBuff, 0, ValBuff.Length);

			return float.Parse(Encoding.ASCII.GetString(ValBuff), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
		}


		public static float GetConvertValue(float value, VariableUnit variable, UnitOfMeasure measure) {

			// Only gram and kilogram readings convert: 1500 g for a KILOGRAM variable returns 1.5,
			// and 2.5 kg for a GRAMM variable returns 2500. Every other pair throws, including
			// PCS, percent, DS and blank readings.
			if (measure == UnitOfMeasure.Gramm) {
				if (variable == VariableUnit.GRAMM) return value;

				if (variable == VariableUnit.KILOGRAM) return value / 1000;

			} else if (measure == UnitOfMeasure.Kilogram) {

				if (variable == VariableUnit.KILOGRAM) return value;

				if (variable == VariableUnit.GRAMM) return value * 1000;
			}

			throw new NotImplementedException();
		}

		/// <summary>
		/// Writes the nonzero bytes of the function code, most significant first, then CR LF;
		/// returns the packet length. sndBuf must hold the whole packet.
		/// </summary>
		public static int MakePacet(uint function, byte[] sndBuf)
		{
			var ret = new List<byte>();
			// Zero bytes are dropped, so 81 becomes the single byte 0x51 and 4407628 (0x43414C)
			// becomes "CAL".
			var A = BitConverter.GetBytes(function).Where(r => r != 0).Reverse();
			ret.AddRange(A);
			ret.Add(0x0d);// ВК
			ret.Add(0x0a);// ПС

			var packet = ret.ToArray();

			System.Buffer.BlockCopy(packet, 0, sndBuf, 0, packet.Length);

			return packet.Length;
		}
	}
}
