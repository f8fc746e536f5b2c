/*
 * Byte-array extension checks for matching device data: whether one buffer is the leading part of
 * another, and whether a buffer begins or ends with a given byte sequence or a single byte. The
 * start and end checks return false for a null array or for a pattern longer than the buffer.
 */
using System;
using System.Linq;

namespace UniversalDeviceManager.Extensions
{
    public static class ByteExtension
    {
        /// <summary>
        /// True when compare begins with every byte of buff. Only the first buff.Length bytes of
        /// compare are copied and compared, so any extra trailing bytes in compare are ignored.
        /// Example: buff {1,2} and compare {1,2,9} give true, but compare {1} gives false because
        /// it is shorter.
        /// </summary>
        public static bool CompareBuffers(this byte[] buff, byte[] compare)
        {
            if (buff == null && compare != null) return false;
            if (compare == null && buff != null) return false;
            // A reference match on the same array instance returns true without copying anything.
            if (buff.Equals(compare)) return true;
            if (compare.Length >= buff.Length)
            {
                var tempCompare = new byte[buff.Length];
                Buffer.BlockCopy(compare, 0, tempCompare, 0, tempCompare.Length);
                return buff.SequenceEqual(tempCompare);
            }

            return false;
        }

        public static bool StartsWith(this byte[] buff, byte[] value)
        {
            if (buff == null || value == null || value.Length > buff.Length)
                return false;

            for (int i = 0; i < value.Length; i++)
            {
                if (buff[i] != value[i])
                    return false;
            }

            return true;
        }

        public static bool StartsWith(this byte[] buff, byte value)
        {
            if (buff == null || buff.Length == 0)
                return false;
            
            return buff[0] == value;
        }

        /// <summary>
        /// Ends-with check that walks both arrays backwards from their last element for
        /// value.Length steps. Example: buff {5,6,7} and value {6,7} compare 7 with 7, then 6 with
        /// 6, and return true.
        /// </summary>
        public static bool StartsEnd(this byte[] buff, byte[] value)
        {
            if (buff == null || value == null || value.Length > buff.Length)
                return false;

            var valueIndex = value.Length - 1;
            var buffIndex = buff.Length - 1;
            while (valueIndex >= 0)
            {
                if (value[valueIndex] != buff[buffIndex])
                    return false;
                valueIndex -= 1;
                buffIndex -= 1;
            }

            return true;
        }

        public static bool StartsEnd(this byte[] buff, byte value)
        {
            if (buff == null || buff.Length == 0)
                return false;

            return buff[buff.Length - 1] == value;
        }
    }
}
