using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс переменной decimal.
    /// </summary>
    public class SlaveVarDecimal : ASlaveVariable, IVariableValue<decimal>, INotifyVariableChanged
    {
        #region Value

        /// <summary>
        /// Size is in bits: 256 bits is 32 bytes of capacity.
        /// </summary>
        public static readonly uint Size = 256;

        /// <summary>
        /// Возвращает значение переменной.
        /// </summary>
        public decimal Value => GetValueOrDefault(VariableValue.Decimal0, 0);

        private readonly BytesOrder _bytesOrder;
        #endregion

        public SlaveVarDecimal(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(initOptions: initOptions, capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr)
        {
            // The byte order is derived once from the bit count and the options; changing the
            // options later has no effect.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        /// <summary>
        /// Переменная представлена как Двоично-десятичная 
        /// </summary>
        public bool IsBCD { get; set; }

        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            var oldValue = Value;
            Reset();

            if (buff.Length < DataSize) return IsLoaded;

            var tmpBuf = new byte[DataSize];
            System.Buffer.BlockCopy(buff, 0, tmpBuf, 0, tmpBuf.Length);

            if (IsBCD)
                BCDConverter.BCDToByteArray(tmpBuf);

            // This path applies BCD, as LoadDataFromBuffer does.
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

                if (IsBCD)
                    BCDConverter.BCDToByteArray(dataBytes);

                // The bytes are read with the configured order; the copy starts at 0 because
                // dataOffset was already applied when copying.
                VariableValue.LoadBytes16(dataBytes, 0, _bytesOrder);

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

        #region IVariableValue

        /// <summary>
        /// Изменилась переменная.
        /// </summary>
        public event EventHandler VariableChangedEvent;

        /// <summary>
        /// Вывызывает событие Переменная изменилась.
        /// </summary>
        private void ValueChangedEventOn()
        {
            // Hides the base method of the same name, so loads in this class raise this class's
            // own event.
            VariableChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion



    }
}
