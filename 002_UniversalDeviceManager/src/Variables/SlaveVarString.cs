/*
 * Variable holding device data as text. It decodes the received bytes in a chosen form: hex digits
 * of the whole buffer or of its first 4, 8 or 16 bytes, or ASCII or UTF-8 text. GetBytes works the
 * other way, turning a string into bytes for the same form. Loading from a whole buffer is routed
 * through the block loader with offset 0.
 */
using System;
using System.Text;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public class SlaveVarString : ASlaveVariable, IVariableValue<string>, INotifyVariableChanged
    {
        /// <summary>
        /// Selects both the decoding used in LoadDataFromBuffer and the encoding used in GetBytes.
        /// </summary>
        public enum ValueTypes : uint
        {
            HEX = 0,
            HEX4 = 1,
            HEX8 = 2,
            HEX16 = 3,
            ASCII = 4,
            UTF8 = 5
        }

        private string val;

        public ValueTypes ValueType { get; private set; }

        public string Value => val;

        public SlaveVarString(uint mask, ValueTypes valueType, string name = null, string measUnitStr = null) : base(mask, null, name, measUnitStr)
        {
            ValueType = valueType;
        }

        public SlaveVarString(ValueTypes valueType, string name = null, string measUnitStr = null) : base(0, null, name, measUnitStr)
        {
            ValueType = valueType;
        }


        public override string GetValueToString()
        {
            if (!IsLoaded)
                return string.Empty;
            return val;
        }

        public override bool LoadDataFromBuffer(byte[] body, int dataOffset, int dataBlockSize)
        {
            // State is cleared first, so a skipped or failed decode leaves the variable unloaded
            // with a null value.
            IsLoaded = false;
            val = null;
            var oldVal = Value;
            // The offset only decides whether decoding happens at all. Each form then reads from
            // the start of body, not from dataOffset.
            if (dataOffset + DataSize <= body.Length)
                try
                {
                    if (body.Length == 0) return IsLoaded;
                    switch (ValueType)
                    {
                        case ValueTypes.HEX:
                            // Each byte becomes two uppercase hex digits, with the dashes from
                            // BitConverter removed. Example: {0x0A,0xFF} becomes "0AFF".
                            val = BitConverter.ToString(body).Replace("-", "");
                            break;
                        case ValueTypes.HEX4:
                            // A body shorter than the fixed width returns unloaded. A longer body
                            // is cut to its first 4 bytes; the 8- and 16-byte forms below follow
                            // the same rule.
                            if (body.Length < 4) return IsLoaded;
                            var data4 = new byte[4];
                            Buffer.BlockCopy(body, 0, data4, 0, data4.Length);
                            val = BitConverter.ToString(data4).Replace("-", "");
                            break;
                        case ValueTypes.HEX8:
                            if (body.Length < 8) return IsLoaded;
                            var data8 = new byte[8];
                            Buffer.BlockCopy(body, 0, data8, 0, data8.Length);
                            val = BitConverter.ToString(data8).Replace("-", "");
                            break;
                        case ValueTypes.HEX16:
                            if (body.Length < 16) return IsLoaded;
                            var data16 = new byte[16];
                            Buffer.BlockCopy(body, 0, data16, 0, data16.Length);
                            val = BitConverter.ToString(data16).Replace("-", "");
                            break;
                        case ValueTypes.ASCII:
                            val = Encoding.ASCII.GetString(body);
                            break;
                        case ValueTypes.UTF8:
                            val = Encoding.UTF8.GetString(body);
                            break;
                    }

                    IsLoaded = true;
                }
                catch
                {
                    IsLoaded = false;
                }

            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            return LoadDataFromBuffer(buff, 0, buff.Length);
        }

        /// <summary>
        /// Encoding depends on the form. All hex forms go through ConvertToBytes.StringToByteArray
        /// with no trimming to a fixed width, and a form outside the listed cases yields an empty
        /// array.
        /// </summary>
        public byte[] GetBytes(string value)
        {
            var buff = new byte[0];
            switch (ValueType)
            {
                case ValueTypes.ASCII:
                    buff = Encoding.ASCII.GetBytes(value);
                    break;
                case ValueTypes.UTF8:
                    buff = Encoding.UTF8.GetBytes(value);
                    break;
                case ValueTypes.HEX:
                case ValueTypes.HEX4:
                case ValueTypes.HEX8:
                case ValueTypes.HEX16:
                    buff = ConvertToBytes.StringToByteArray(value);
                    break;
            }

            return buff;
        }
    }
}
