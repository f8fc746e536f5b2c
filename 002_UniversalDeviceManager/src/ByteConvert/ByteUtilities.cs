/*
 * Takes a value's low byte, falling back to the whole value when that byte is zero.
 */
using System;

namespace UniversalDeviceManager.ByteConvert
{
    public static class ByteUtilities
    {
        public static ushort GetLowByte(UInt32 fun)
        {
            UInt32 lowByte = fun & 0xFF;
            return (ushort)((lowByte != 0) ? lowByte : fun);
        }

    }
}
