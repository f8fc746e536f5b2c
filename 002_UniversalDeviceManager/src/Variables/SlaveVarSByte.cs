/*
 * Signed single-byte device variable. Loading copies DataSize bytes, either from the start of a
 * buffer or from an offset in a block, and optionally runs a BCD conversion on that copy. It then
 * stores the result in VariableValue and raises the change event when the new value differs from
 * the one held before the load. Value and the string methods read the stored byte back.
 */
using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public sealed class SlaveVarSByte : ASlaveVariable, IVariableValue<sbyte>, INotifyVariableChanged
    {
        public static readonly uint Size = 8;

        public SlaveVarSByte(uint mask, string name = null, string measUnitStr = null) : base(null, Size, mask, name, measUnitStr) { }

        //если код bcd, то нужно сначала значение разложить на байты и потом преобразовывать
        public bool IsBCD { get; set; }

        public sbyte Value => GetValueOrDefault(VariableValue.SignedByte0);

        public override byte[] GetDataBuffer()
        {
            // When loaded, the stored signed byte is cast to one raw byte, so -1 becomes 0xFF.
            // Otherwise a zero-filled buffer of DataSize bytes is returned.
            if (IsLoaded)
                return new[] {(byte) VariableValue.SignedByte0};
            return new byte[DataSize];
        }

        //IMPORTANT, данные для данного типа: весь Buff
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            // The previous value is captured before Reset clears the state, so it can be compared
            // once the new data is in.
            var oldVal = Value;

            Reset();
            // A short buffer leaves the variable reset and unloaded, and no change event fires.
            if (buff.Length < DataSize) return IsLoaded;

            var data = new byte[DataSize];
            Buffer.BlockCopy(buff, 0, data, 0, data.Length);
            // The BCD conversion works on the private copy, so the caller's buffer is left
            // untouched.
            if (IsBCD)
                BCDConverter.BCDToByteArray(data);
            IsLoaded = VariableValue.LoadBytes(data, 0, DataSize);
            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        //IMPORTANT, данные для данного типа: блок и смещение в блоке
        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            var oldVal = Value;
            Reset();

            // dataBlockSize is not consulted; only the total buffer length bounds the read at
            // dataOffset.
            if (dataOffset + DataSize <= buff.Length)
            {
                var data = new byte[DataSize];
                Buffer.BlockCopy(buff, dataOffset, data, 0, data.Length);
                if (IsBCD)
                    BCDConverter.BCDToByteArray(data);
                VariableValue.LoadByte(data, 0);
                // IsLoaded here depends only on the range check, whereas the whole-buffer path
                // takes it from LoadBytes.
                IsLoaded = true;
            }


            if (IsLoaded && oldVal != Value) ValueChangedEventOn();
            return IsLoaded;
        }

        public override string GetMathValueToString()
        {
            if (IsLoaded && MathActionWithVariable != null)
            {
                // The math action receives the stored byte directly rather than Value. A null
                // result falls back to the plain text form.
                var variableValue = VariableValue.SignedByte0;
                var mathValue = MathActionWithVariable.Invoke(variableValue, MathСoefficient);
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
