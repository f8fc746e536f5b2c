using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс переменной Int32.
    /// Signed Integer at offset 0
    /// </summary>
    public sealed class SlaveVarInt32 : ASlaveVariable, IVariableValue<int>, INotifyVariableChanged
    {
        /// <summary>
        /// Размер переменной.
        /// </summary>
        public static readonly uint Size = 32;

        /// <summary>
        /// Fixed at construction; the options cannot be swapped later.
        /// </summary>
        private readonly BytesOrder _bytesOrder;

        /// <summary>
        /// Создает экземпляр SlaveVarInt32 с маской и параметрами конвертации
        /// </summary>        
        public SlaveVarInt32(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null) : base(
             initOptions: initOptions, capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        /// <summary>
        /// Создает экземпляр SlaveVarInt32 с параметрами конвертации
        /// </summary>        
        public SlaveVarInt32(VariableInitOptions init, string nameAlias = null, string measureUnit = null) 
            : base(initOptions: init, capcity: Size, name: nameAlias, measUnitStr: measureUnit)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, init.ByteOrder);
        }
        
        /// <summary>
        /// Возвращает значение переменной        /// </summary>
        public int Value => GetValueOrDefault(VariableValue.SignedDWord0);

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

            // Requires DataSize (4 bytes) after dataOffset; dataBlockSize is ignored.
            if (dataOffset + DataSize <= buff.Length)
            {
                var dataBytes = new byte[DataSize];
                System.Buffer.BlockCopy(buff, dataOffset, dataBytes, 0, dataBytes.Length);            

                // The configured byte order is applied only on this path.
                VariableValue.LoadBytes4(dataBytes, 0, _bytesOrder);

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
