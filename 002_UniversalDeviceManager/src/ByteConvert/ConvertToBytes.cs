/*
 * Converts a hex string into bytes two characters at a time, keeping the string's order so the
 * first byte comes from its leading characters.
 */
namespace UniversalDeviceManager.ByteConvert
{
	using System;

	public static class ConvertToBytes
	{
		public static byte[] StringToByteArray(string hex)
		{
			if (hex.Length == 1)
			{
				return new[] { Convert.ToByte(hex, 16) };
			}

			// An odd length gets a leading zero, so "ABC" becomes "0ABC" and yields 0x0A, 0xBC.
			if (hex.Length % 2 != 0)
			{
				hex = "0" + hex;
			}

			var numberChars = hex.Length;
			var bytes = new byte[numberChars / 2];
			for (var i = 0; i < numberChars; i += 2)
			{
				bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
			}

			return bytes;
		}
	}
}
