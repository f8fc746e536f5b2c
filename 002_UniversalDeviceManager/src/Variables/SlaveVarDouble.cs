/*
 * Holds a 64-bit double read from device data, with the byte order fixed once at construction from
 * the init options and the bit count. LoadDataFromBuffer reorders the copied bytes through
 * LoadBytes8, while LoadBytesFromBuffer stores the leading bytes as they stand. Both raise the
 * change event when the decoded value differs, and Value reads NaN while nothing is loaded.
 */
using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс переменной double.
    /// </summary>
    public sealed class SlaveVarDouble : ASlaveVariable, IVariableValue<double>, INotifyVariableChanged
    {        
        public static readonly uint Size = 64;

        private readonly BytesOrder _bytesOrder;
        
        public SlaveVarDouble(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(initOptions: initOptions, capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr)
        {
            // Computed after the base constructor has set QuantityOfBits, which GetMaskBytesOrder
            // takes as input.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }      

        public override string GetValueToString()
        {
            if (IsLoaded)
               return Value.ToString();           
            
            return string.Empty;
        }

        public override string GetMathValueToString()
        {
            // Falls back to the plain string when the action is missing, the variable is unloaded,
            // or the action returns null.
            if (MathActionWithVariable != null)
            {
                object result =null;

                if (IsLoaded)
                    result = MathActionWithVariable(Value, MathСoefficient);

                if (result != null)
                    return result.ToString();

                return GetValueToString();
            }
            return GetValueToString();
        }

        /// <summary>
        /// Возвращает значение переменной или NaN если прочитать не удалось.
        /// </summary>
        public double Value
        {
            get
            {
                if (IsLoaded)
                    return VariableValue.Double0;

                return double.NaN;
            }
        }
        
        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            // An unloaded variable reads NaN here, and NaN != x is true for every x, so the first
            // successful load always raises the event; a decoded NaN also raises it on every
            // reload.
            var oldValue = Value;
            // Only the flag is cleared here, without Reset as LoadBytesFromBuffer does.
            IsLoaded = false;

            if (dataOffset + DataSize <= buff.Length)
            {
                var dataBytes = new byte[DataSize];
                // The copy starts at dataOffset of buff.
                System.Buffer.BlockCopy(buff, dataOffset, dataBytes, 0, dataBytes.Length);

                VariableValue.LoadBytes8(dataBytes, 0, _bytesOrder);

                IsLoaded = true;
            }

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            var oldValue = Value;
            Reset();

            // A short buffer returns IsLoaded as Reset left it.
            if (buff.Length < DataSize) return IsLoaded;

            var tmpBuf = new byte[DataSize];
            System.Buffer.BlockCopy(buff, 0, tmpBuf, 0, tmpBuf.Length);

            // No _bytesOrder reordering is applied on this path.
            IsLoaded = VariableValue.LoadBytes(tmpBuf, 0, DataSize);

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

       
    }
}
