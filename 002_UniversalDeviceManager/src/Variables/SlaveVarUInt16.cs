/*
 * Unsigned 16-bit device variable. Its byte order is fixed at construction from the bit count and
 * the configured order. The block loader copies bytes at an offset and decodes them with that
 * order, while the whole-buffer loader reads from the start of the buffer. Value reads the stored
 * word through GetValueOrDefault, decoding it from BCD first when IsBCD is set. Both loaders raise
 * the change event only when Value differs after loading.
 */
using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public sealed class SlaveVarUInt16 : ASlaveVariable, IVariableValue<ushort>, INotifyVariableChanged
    {
        public static readonly uint Size = 16;
        private BytesOrder _bytesOrder;

        public SlaveVarUInt16(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(initOptions, Size, mask, name, measUnitStr)
        {
            // This is computed after the base constructor has set QuantityOfBits, which it depends
            // on.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        public SlaveVarUInt16(VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(initOptions, Size, 0, name, measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        //если код bcd, то нужно сначала значение разложить на байты и потом преобразовывать
        public bool IsBCD { get; set; }

        public ushort Value
        {
            get
            {
                // BCD decoding happens on every read, so the stored word keeps the raw device
                // bytes, and toggling IsBCD changes Value without a reload.
                if (IsBCD)
                {
                    var bcdVal = BCDConverter.BCDToUInt16(VariableValue.Word0);
                    return GetValueOrDefault(bcdVal);
                }

                return GetValueOrDefault(VariableValue.Word0);
            }
        }


        //IMPORTANT, данные для данного типа: весь Buff
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            // The old value is read before Reset so that the change event compares before and
            // after.
            var oldVal = Value;
            Reset();

            // With a buffer that is too short, the variable stays reset and unloaded and no event
            // fires.
            if (buff.Length < DataSize) return IsLoaded;
            // This path passes no byte order, unlike LoadDataFromBuffer, and IsLoaded follows the
            // result of LoadBytes.
            IsLoaded = VariableValue.LoadBytes(buff, 0, DataSize);
            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        //IMPORTANT, данные для данного типа: блок и смещение в блоке
        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            var oldVal = Value;
            Reset();
            // The range is checked against dataOffset; the copy starts at dataOffset and is decoded
            // from the start of the copy.
            if (dataOffset + DataSize <= buff.Length)
            {
                var data = new byte[DataSize];
                Buffer.BlockCopy(buff, dataOffset, data, 0, data.Length);
                VariableValue.LoadBytes2(data, 0, _bytesOrder);
                // dataBlockSize is not used, and IsLoaded depends only on the range check above.
                IsLoaded = true;
            }

            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        public override string GetMathValueToString()
        {
            if (IsLoaded && MathActionWithVariable != null)
            {
                // The math action gets Value, that is, after BCD decoding and GetValueOrDefault. A
                // null result falls back to GetValueToString.
                var mathValue = MathActionWithVariable.Invoke(Value, MathСoefficient);
                if (mathValue != null)
                    return mathValue.ToString();
            }

            return GetValueToString();
        }

        public override string GetValueToString()
        {
            if (!IsLoaded) return string.Empty;
            return Value.ToString();
        }
    }
}
