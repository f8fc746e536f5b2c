namespace UniversalDeviceManager.ByteConvert
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Класс конвертирует значения из BCD (Binarry Coded Decimal)
	/// в десятичный вид
	/// </summary>
	public static class BCDConverter
	{
		/// <summary>
		/// Метод конвертирует 32 битное беззнаковое целое в BCD
		/// </summary>
		/// <param name="value"> Значение </param>
		public static ulong UInt32ToUInt64Bcd(uint value)
		{
			// Only the lowest eight decimal digits are packed, one per nibble. For example, 1234
			// gives 0x1234.
			ulong result = 0;
			for (int i = 0; i < 8; ++i)
			{
				result += (value % 10) << (4 * i);
				value = value / 10;
			}

			return result;
		}

		/// <summary>
		/// Метод конвертирует 32 битное BCD значение в беззнаковое целое
		/// </summary>
		/// <param name="value"> Значение в BCD </param>
		public static uint UInt32BcdToUInt32(uint value)
		{
			// Each nibble is weighted by a power of ten, lowest nibble first, so 0x1234 gives
			// 1234. Nibbles are not checked for values above 9.
			uint result = 0;
			for (int i = 0; i < 8; ++i)
			{
				result += (uint)(Math.Pow(10, i) * (value & 0x0f));
				value = value >> 4;
			}

			return result;
		}

		/// <summary>
		/// Метод конвертирует байт из BCD в десятичное значение
		/// </summary>
		/// <param name="binaryDecimalValue"> Значение в BCD </param>
		public static byte BCDToByte(byte binaryDecimalValue)
		{
			// The high nibble gives the tens and the low nibble the units, so 0x45 gives 45.
			return (byte)(((binaryDecimalValue >> 4) * 10) + (binaryDecimalValue & 0x0f));
		}

		/// <summary>
		/// Метод конвертирует 2 байтовое значение,
		/// переданное как <paramref name="binaryDecimalValue"/>,
		/// из BCD в десятичное значение
		/// </summary>
		/// <param name="binaryDecimalValue"> Принятое десятичное значение в представлении BCD </param>
		public static ushort BCDToUInt16(ushort binaryDecimalValue)
		{
			// Four nibbles are read, so the largest valid input 0x9999 gives 9999, which fits the
			// ushort result.
			uint result = (uint)(binaryDecimalValue & 0x0f);
			uint multiplier = 10;

			for (int i = 1; i < 4; i++)
			{
				result += multiplier * (uint)((binaryDecimalValue >> (4 * i)) & 0x0F);
				multiplier *= 10;
			}

			return (ushort)result;
		}

		/// <summary>
		/// Метод конвертирует BCD значение в uint значение
		/// </summary>
		/// <param name="binaryDecimalValue"> Значение в BCD </param>
		public static uint BCDToUInt32(uint binaryDecimalValue)
		{
			// Eight nibbles are read, so 0x12345678 gives 12345678.
			uint result = binaryDecimalValue & 0x0f;
			uint multiplier = 10;

			for (int i = 1; i < 8; i++)
			{
				result += multiplier * ((binaryDecimalValue >> (4 * i)) & 0x0F);
				multiplier *= 10;
			}

			return result;
		}

		/// <summary>
		/// Convert BCD8 to UInt64
		/// </summary>
		/// <param name="binaryDecimalValue"> Input value    </param>
		public static ulong BCDToUInt64(ulong binaryDecimalValue)
		{
			// Only the lowest eight nibbles are read. Bits above bit 31 of the input do not affect
			// the result.
			ulong result = binaryDecimalValue & 0x0f;
			ulong multiplier = 10;

			for (int i = 1; i < 8; i++)
			{
				result += multiplier * ((binaryDecimalValue >> (4 * i)) & 0xF);
				multiplier *= 10;
			}

			return result;
		}

		/// <summary>
		/// Convert all numbers in <paramref name="binaryDecimalValues"/> array from BCD to Decimal
		/// </summary>
		public static void BCDToByteArray(byte[] binaryDecimalValues)
		{
			// The array is converted in place. An empty array is left unchanged.
			for (int i = 0; i < binaryDecimalValues.Length; i++)
			{
				binaryDecimalValues[i] = BCDToByte(binaryDecimalValues[i]);
			}
		}

		/// <summary>
		/// Метод конвертирует целочисленное значение в BCD значение
		/// </summary>
		/// <param name="binaryValue"> Binnary number </param>
		public static byte ByteToBCD8(byte binaryValue)
		{
			// Values of 100 and above saturate to 0x99, because one byte holds only two BCD
			// digits.
			if (binaryValue >= 100)
			{
				return 0x99;
			}

			// The tens go to the high nibble, so 37 gives 0x37.
			return (byte)((binaryValue / 10 << 4) | (binaryValue % 10));
		}

		public static ushort UInt16ToBCD16(ushort binaryValue)
		{
			const ushort maximumFour9Value = 9999;
			ushort result = 0;
			ushort remainder;
			// Inputs above 9999 are clamped, so 12345 gives 0x9999. Zero skips the loop and gives
			// 0.
			ushort value = binaryValue <= maximumFour9Value ? binaryValue : maximumFour9Value;
			for (int i = 0; value > 0; i += 4)
			{
				remainder = (ushort)(value % 10);
				value /= 10;
				result |= (ushort)(remainder << i); // Распределяем только должные части числа, от младшего до старшего
			}

			return result;
		}

		/// <summary>
		/// Метод конвертирует значение в BCD
		/// </summary>
		/// <param name="binaryValue"> Значение    </param>
		public static uint UInt32ToBCD32(uint binaryValue)
		{
			const uint maximumEight9Value = 99999999;
			uint result = 0;
			uint remainder;
			// Inputs above 99999999 are clamped to fit eight digits. Zero gives 0.
			uint value = binaryValue <= maximumEight9Value ? binaryValue : maximumEight9Value;
			for (int i = 0; value > 0; i += 4)
			{
				remainder = value % 10;
				value /= 10;
				result |= remainder << i; // Распределяем только должные части числа, от младшего до старшего
			}

			return result;
		}

		public static ulong UInt32ToBCD64(uint binaryValue)
		{
			ulong result = 0;
			ulong remainder;
			ulong value = binaryValue;
			// There is no clamp here. The largest uint needs ten digits (40 bits), so 4294967295
			// gives 0x4294967295.
			for (int i = 0; value > 0; i += 4)
			{
				remainder = value % 10;
				value /= 10;
				result |= remainder << i; // Распределяем только должные части числа, от младшего до старшего
			}

			return result;
		}

		/// <summary>
		/// Read string with BCD values from massive
		/// </summary>
		/// <param name="bytes"> Temp array with bytes for converting </param>
		public static string BCDToString(IEnumerable<byte> bytes)
		{
			// Bytes are reversed, so the last byte is printed first. {0x34, 0x12} gives "1234".
			return string.Join(
				string.Empty,
				bytes.Reverse().Select(b => b.ToString("X2")));
		}
	}
}
