/*
 * Extension overloads that set a SlaveVarFloat from a number. Each converts the number with
 * BitConverter.GetBytes in the machine's byte order and passes the bytes to LoadBytesFromBuffer,
 * returning its success flag. The byte count follows the source type: 2 for byte, short and
 * ushort; 4 for int, uint and float; 8 for long, ulong and double. The bytes are the source type's
 * raw layout, not a converted float.
 */
using System;

namespace UniversalDeviceManager.Variables
{
    public static class SlaveVariableExtensions
    {
        #region SlaveVarFloats

        public static bool SetValue(this SlaveVarFloat variable, byte value)
        {
            // BitConverter.GetBytes has no byte overload, so the value is widened to short; for
            // example, 5 becomes {5, 0} on little-endian.
            byte[] tb = BitConverter.GetBytes((short)value);
            return variable.LoadBytesFromBuffer(tb);
        }

        public static bool SetValue(this SlaveVarFloat variable, short value)
        {
            byte[] tb = BitConverter.GetBytes(value);
            return variable.LoadBytesFromBuffer(tb);
        }

        public static bool SetValue(this SlaveVarFloat variable, int value)
        {
            byte[] tb = BitConverter.GetBytes(value);
            // For example, 1 becomes {1, 0, 0, 0} on little-endian.
            return variable.LoadBytesFromBuffer(tb);
        }

        public static bool SetValue(this SlaveVarFloat variable, long value)
        {
            byte[] tb = BitConverter.GetBytes(value);
            return variable.LoadBytesFromBuffer(tb);
        }

        public static bool SetValue(this SlaveVarFloat variable, ushort value)
        {
            byte[] tb = BitConverter.GetBytes(value);
            return variable.LoadBytesFromBuffer(tb);
        }

        public static bool SetValue(this SlaveVarFloat variable, uint value)
        {
            byte[] tb = BitConverter.GetBytes(value);
            return variable.LoadBytesFromBuffer(tb);
        }

        public static bool SetValue(this SlaveVarFloat variable, ulong value)
        {
            byte[] tb = BitConverter.GetBytes(value);
            return variable.LoadBytesFromBuffer(tb);
        }

        public static bool SetValue(this SlaveVarFloat variable, float value)
        {
            byte[] tb = BitConverter.GetBytes(value);
            return variable.LoadBytesFromBuffer(tb);
        }

        public static bool SetValue(this SlaveVarFloat variable, double value)
        {
            byte[] tb = BitConverter.GetBytes(value);
            return variable.LoadBytesFromBuffer(tb);
        }

        #endregion
    }
}
