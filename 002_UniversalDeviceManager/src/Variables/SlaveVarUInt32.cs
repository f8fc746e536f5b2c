/*
 * Unsigned 32-bit device variable, also the base of SlaveVarResetsErros. A byte order chosen at
 * construction is used by the block loader, which copies the bytes at an offset. The whole-buffer
 * loader takes the leading DataSize bytes. Value reads the stored double word, optionally
 * BCD-decoded, through GetValueOrDefault. Each loader compares Value before and after and raises
 * the change event only on a difference.
 */
using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public class SlaveVarUInt32 : ASlaveVariable, IVariableValue<uint>, INotifyVariableChanged
    {
        public static readonly uint Size = 32;
        private readonly BytesOrder _bytesOrder;

        public SlaveVarUInt32(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(initOptions, Size, mask, name, measUnitStr)
        {
            // This has to follow the base constructor because it reads QuantityOfBits.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        public SlaveVarUInt32(VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(initOptions, Size, 0, name, measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        //если код bcd, то нужно сначала значение разложить на байты и потом преобразовывать
        public bool IsBCD { get; set; }

        public uint Value
        {
            get
            {
                // BCD is decoded at read time, so the stored double word stays as the raw device
                // bytes.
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
            // The old value is recorded before Reset wipes the state, for the change comparison
            // below.
            var oldVal = Value;
            Reset();

            // With too few bytes the variable stays reset, returns false, and fires no event.
            if (buff.Length < DataSize) return IsLoaded;
            var data = new byte[DataSize];
            Buffer.BlockCopy(buff, 0, data, 0, data.Length);
            // IsLoaded is whatever LoadBytes reports; no byte order is supplied on this path.
            IsLoaded = VariableValue.LoadBytes(data, 0, DataSize);
            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        //IMPORTANT, данные для данного типа: блок и смещение в блоке
        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            var oldVal = Value;
            Reset();
            // Only the total buffer length limits the read at dataOffset; dataBlockSize is
            // ignored.
            if (dataOffset + DataSize <= buff.Length)
            {
                var data = new byte[DataSize];
                Buffer.BlockCopy(buff, dataOffset, data, 0, data.Length);
                VariableValue.LoadBytes4(data, 0, _bytesOrder);
                // Success here rests on the range check alone.
                IsLoaded = true;
            }


            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        public override string GetMathValueToString()
        {
            if (IsLoaded && MathActionWithVariable != null)
            {
                // The math action works on Value after decoding. A null result drops back to the
                // plain text.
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
