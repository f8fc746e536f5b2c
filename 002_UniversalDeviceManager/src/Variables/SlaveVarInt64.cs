using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс переменной Int64.
    /// Signed Integer at offset 0
    /// </summary>
    public sealed class SlaveVarInt64 : ASlaveVariable, IVariableValue<long>, INotifyVariableChanged
    {
        /// <summary>
        /// Размер переменной.
        /// </summary>
        public static readonly uint Size = 64;

        /// <summary>
        /// Fixed at construction; only the constructor taking options exists.
        /// </summary>
        private readonly BytesOrder _bytesOrder;

        /// <summary>
        /// Создает экземпляр SlaveVarInt64 с маской и параметрами конвертации
        /// </summary>        
        public SlaveVarInt64(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(
             initOptions: initOptions, capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }        

        /// <summary>
        /// Возвращает значение переменной        /// </summary>
        public long Value => GetValueOrDefault(VariableValue.SignedQWord0);

        /// <summary>
        /// Переменная представлена как Двоично-десятичная 
        /// </summary>
        public bool IsBCD { get; set; }
        
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            var oldValue = Value;
            Reset();

            if (buff.Length < DataSize) return IsLoaded;
          
            byte[] tmpBuf = new byte[DataSize];
            System.Buffer.BlockCopy(buff, 0, tmpBuf, 0, tmpBuf.Length);

            // BCD is applied only here; LoadDataFromBuffer skips it even when IsBCD is set.
            if (IsBCD)
                BCDConverter.BCDToByteArray(tmpBuf);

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

            if (dataOffset + DataSize <= buff.Length)
            {
                var dataBytes = new byte[DataSize];
                System.Buffer.BlockCopy(buff, dataOffset, dataBytes, 0, dataBytes.Length);

                // Byte order without BCD conversion.
                VariableValue.LoadBytes8(dataBytes, 0, _bytesOrder);

                IsLoaded = true;
            }

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

        /// <summary>
        /// Возвращает строку представляющуу переменную с математическим выражением
        /// </summary>
        /// <returns></returns>
        public override string GetMathValueToString()
        {
            if (IsLoaded && MathActionWithVariable != null)
            {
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
