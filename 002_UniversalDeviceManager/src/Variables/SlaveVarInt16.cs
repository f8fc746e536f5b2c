using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс переменной Int16.
    /// Signed Integer at offset 0
    /// </summary>   
    public sealed class SlaveVarInt16 : ASlaveVariable, IVariableValue<short>, INotifyVariableChanged
    {
        /// <summary>
        /// Размер переменной.
        /// </summary>
        public static readonly uint Size = 16;

        /// <summary>
        /// Fixed at construction from the bit count and options.
        /// </summary>
        private readonly BytesOrder _bytesOrder;

        /// <summary>
        /// Создает экземпляр SlaveVarInt16 с маской и параметрами конвертации
        /// </summary>        
        public SlaveVarInt16(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(initOptions: initOptions, capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        /// <summary>
        /// Создает экземпляр SlaveVarInt16 с параметрами конвертации
        /// </summary>        
        public SlaveVarInt16(VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(initOptions: initOptions, capcity: Size, name: name, measUnitStr: measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        /// <summary>
        /// Возвращает значение переменной        /// </summary>
        public short Value => GetValueOrDefault(VariableValue.SignedWord0);

        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            var oldValue = Value;
            Reset();

            if (buff.Length < DataSize) return IsLoaded;

            var tmpBuf = new byte[DataSize];
            System.Buffer.BlockCopy(buff, 0, tmpBuf, 0, tmpBuf.Length);

            IsLoaded = VariableValue.LoadBytes(tmpBuf, 0, DataSize);

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

        /// <summary>
        /// Загрузить значение в переменную из массива byte.
        /// </summary>
        /// <param name="buff">Массив byte содержащий необходимое для переменной кол-во байт начиная с dataOffset в нулевой позиции.</param>
        /// <param name="dataOffset">Смещение в массиве на данные.</param>
        /// <param name="dataBlockSize">Размер блока данных используемый для построения переменной.</param>
        /// <returns>Значения изменилось.</returns>
        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            var oldValue = Value;
            Reset();

            // Checks against DataSize (2 bytes), not dataBlockSize.
            if (dataOffset + DataSize <= buff.Length)
            {
                var dataBytes = new byte[DataSize];
                System.Buffer.BlockCopy(buff, dataOffset, dataBytes, 0, dataBytes.Length);            

                // Applies the configured byte order; LoadBytesFromBuffer ignores it.
                VariableValue.LoadBytes2(dataBytes, 0, _bytesOrder);

                IsLoaded = true;
            }

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

        public override string GetMathValueToString()
        {
            if (IsLoaded && MathActionWithVariable != null)
            {                
                // The math action gets the signed value, so 0xFFFF arrives as -1.
                var result = MathActionWithVariable(Value, MathСoefficient);
                if (result != null)
                    return result.ToString();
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
