/*
 * Unsigned 48-bit device variable stored in a 64-bit word. Unlike the other integer variables it
 * has only a constructor that takes a mask. The block loader copies six-byte data at an offset and
 * decodes it with the byte order fixed at construction, while the whole-buffer loader reads from
 * the start. Value applies optional BCD decoding and GetValueOrDefault, and loads raise the change
 * event only when Value changes.
 */
using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public sealed class SlaveVarUInt48 : ASlaveVariable, IVariableValue<ulong>, INotifyVariableChanged
    {
        public static readonly uint Size = 48;
        private readonly BytesOrder _bytesOrder;

        public SlaveVarUInt48(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(initOptions, Size, mask, name, measUnitStr)
        {
            // This runs after the base constructor, because QuantityOfBits is needed to choose the
            // order.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        //если код bcd, то нужно сначала значение разложить на байты и потом преобразовывать
        public bool IsBCD { get; set; }

        public ulong Value
        {
            get
            {
                // The BCD decode is applied on read across the full stored quad word.
                if (IsBCD)
                {
                    var bcdVal = BCDConverter.BCDToUInt64(VariableValue.QWord0);
                    return GetValueOrDefault(bcdVal);
                }

                return GetValueOrDefault(VariableValue.QWord0);
            }
        }

        //IMPORTANT, данные для данного типа: весь Buff
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            // The old value is kept from before Reset for the change check.
            var oldVal = Value;
            Reset();

            // A buffer shorter than DataSize leaves the variable unloaded and silent.
            if (buff.Length < DataSize) return IsLoaded;
            var data = new byte[DataSize];
            Buffer.BlockCopy(buff, 0, data, 0, data.Length);
            // No byte order is passed on this path, and the result of LoadBytes sets IsLoaded.
            IsLoaded = VariableValue.LoadBytes(data, 0, DataSize);
            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        //IMPORTANT, данные для данного типа: блок и смещение в блоке
        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            var oldVal = Value;
            Reset();
            // dataBlockSize is unused; the bound is the total buffer length from dataOffset.
            if (dataOffset + DataSize <= buff.Length)
            {
                var data = new byte[DataSize];
                Buffer.BlockCopy(buff, dataOffset, data, 0, data.Length);
                VariableValue.LoadBytes6(data, 0, _bytesOrder);
                IsLoaded = true;
            }


            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        public override string GetMathValueToString()
        {
            if (IsLoaded && MathActionWithVariable != null)
            {
                // The math action receives Value after decoding, falling back to the plain text on
                // null.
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
