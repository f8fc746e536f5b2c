/*
 * Unsigned 24-bit device variable held in the low part of a 32-bit word. The byte order comes from
 * the bit count and the configured order once the base is set up. The block loader copies the
 * bytes at an offset and decodes three of them with that order, and the whole-buffer loader reads
 * from the start. Value applies optional BCD decoding and GetValueOrDefault, and both loaders
 * signal a change only when Value differs afterwards.
 */
using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public sealed class SlaveVarUInt24 : ASlaveVariable, IVariableValue<uint>, INotifyVariableChanged
    {
        public static readonly uint Size = 24;
        private BytesOrder _bytesOrder;

        public SlaveVarUInt24(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(initOptions, Size, mask, name, measUnitStr)
        {
            // This needs QuantityOfBits, which the base constructor has already set by this point.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        public SlaveVarUInt24(VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(initOptions, Size, 0, name, measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        //если код bcd, то нужно сначала значение разложить на байты и потом преобразовывать
        public bool IsBCD { get; set; }

        public uint Value
        {
            get
            {
                // The BCD decode runs on read over the whole stored double word, so the raw device
                // bytes stay intact.
                if (IsBCD)
                {
                    var bcdVal = BCDConverter.BCDToUInt32(VariableValue.DWord0);
                    return GetValueOrDefault(bcdVal);
                }

                return GetValueOrDefault(VariableValue.DWord0);
            }
        }

        //IMPORTANT, данные для данного типа: весь Buff
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            // The value is captured before Reset so the change event can compare old and new.
            var oldVal = Value;
            Reset();

            // A short buffer leaves the variable unloaded with no event.
            if (buff.Length < DataSize) return IsLoaded;
            var data = new byte[DataSize];
            Buffer.BlockCopy(buff, 0, data, 0, data.Length);
            // Only DataSize bytes from offset 0 are used. No byte order is passed here, in
            // contrast to the block loader.
            IsLoaded = VariableValue.LoadBytes(data, 0, DataSize);
            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        //IMPORTANT, данные для данного типа: блок и смещение в блоке
        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            var oldVal = Value;
            Reset();
            // The read is bounded by the buffer length only, and dataBlockSize plays no part.
            if (dataOffset + DataSize <= buff.Length)
            {
                var data = new byte[DataSize];
                Buffer.BlockCopy(buff, dataOffset, data, 0, data.Length);
                VariableValue.LoadBytes3(data, 0, _bytesOrder);
                // IsLoaded follows the range check alone, not any result from LoadBytes3.
                IsLoaded = true;
            }

            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        public override string GetMathValueToString()
        {
            if (IsLoaded && MathActionWithVariable != null)
            {
                // The transform receives the decoded Value. If it returns null, the plain decimal
                // text is used instead.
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
