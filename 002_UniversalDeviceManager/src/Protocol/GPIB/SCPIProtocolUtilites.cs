using System.Globalization;
using System.Text;

namespace UniversalDeviceManager.Protocol.GPIB
{
    public static class SCPIProtocolUtilites
    {
        public static SCPIFunctionProtocol GetFunction(byte[] buff, int sendedBytes)
        {
            var valueString = System.Text.Encoding.UTF8.GetString(buff, 0, sendedBytes);
            return CommandDictionary.Get(valueString);
        }
        /// <summary>
        /// Expects one leading sign character and one trailing character, which are both removed.
        /// Because of this, a reply without a sign loses its first digit.
        /// </summary>
        public static byte[] GetFloat(string value)
        {
            var isNegative = value[0] == '-';
            value = value.Substring(1, value.Length - 2);
            // The value is parsed through decimal with the invariant culture, so a '.' decimal
            // point is required. A value outside the decimal range, or no number, gives null.
            if (!decimal.TryParse(value, NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var number))
                return null;
            var f = (float)number;
            if (isNegative)
            {
                f *= -1;
                return System.BitConverter.GetBytes(f);
            }
            else
                return System.BitConverter.GetBytes(f);
        }

        public static string GetValue(byte[] locRcvBuf, int readedBytes)
        {

            var value = new byte[readedBytes];
            System.Buffer.BlockCopy(locRcvBuf, 0, value, 0, value.Length);

            return Encoding.UTF8.GetString(value, 0, value.Length);
        }
    }
}
