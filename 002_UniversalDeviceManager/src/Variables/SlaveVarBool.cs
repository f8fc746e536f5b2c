/*
 * A boolean variable read from the first byte of its value block; BitConverter.ToBoolean makes any
 * nonzero byte true. Both load methods note the old value and load DataSize bytes, one by default,
 * before comparing. LoadDataFromBuffer resets first and checks bounds. LoadBytesFromBuffer only
 * rejects a null buffer and loads directly.
 */
using System;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.VariableIdentification;

namespace UniversalDeviceManager.Variables
{
    public sealed class SlaveVarBool : ASlaveVariable, IVariableValue<bool>
    {
        /// <summary>
        /// GetValue and Value compute the same result.
        /// </summary>
        public bool GetValue => BitConverter.ToBoolean(new byte[] { VariableValue.Byte0 }, 0);

        public bool Value => BitConverter.ToBoolean(new byte[] { VariableValue.Byte0 }, 0);

        public SlaveVarBool(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(mask, initOptions, name, measUnitStr)
        {
        }

        public SlaveVarBool(string name = null, string measUnitStr = null)
            : base(0, null, name, measUnitStr)
        {
        }

        /// <summary>
        /// Reads from dataOffset of body. The change event fires only when
        /// a successful load flips the value.
        /// </summary>
        public override bool LoadDataFromBuffer(byte[] body, int dataOffset, int dataBlockSize)
        {
            // Captured before Reset, because Reset clears the stored bytes this reads.
            bool oldValue = Value;
            // Also sets IsLoaded false, so an out-of-range or failed load leaves the variable
            // unloaded.
            Reset();
            if ((dataOffset + dataBlockSize) <= body.Length)
            {
                try
                {
                    // An exception from LoadBytes becomes an unloaded result rather than
                    // propagating.
                    IsLoaded = VariableValue.LoadBytes(body, dataOffset, DataSize);
                }
                catch
                {
                    IsLoaded = false;
                }
            }

            if (IsLoaded && (oldValue != Value))
            {
                ValueChangedEventOn();
            }
            return IsLoaded;
        }

        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            bool oldValue = Value;

            // Returns false on null, leaving the stored bytes and IsLoaded as they were.
            if (buff == null)
            {
                return false;
            }

            // Here IsLoaded follows the result of the load, whatever the value.
            IsLoaded = VariableValue.LoadBytes(buff, 0, DataSize);

            if (IsLoaded && (oldValue != Value))
            {
                ValueChangedEventOn();
            }
            return IsLoaded;
        }

        public override string GetValueToString()
        {
            return GetValue.ToString();
        }
    }
}
