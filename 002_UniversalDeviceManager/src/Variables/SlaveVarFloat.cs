/*
 * Holds a 32-bit float read from device data. Each constructor fixes _bytesOrder once, from the
 * init options or from LE_12345678 when none are given. LoadDataFromBuffer reorders the copied
 * bytes through LoadBytes4, while LoadBytesFromBuffer stores them as they stand. Value reads
 * Float0 whether or not anything is loaded, and both load methods raise the change event when it
 * differs.
 */
using System;
using UniversalDeviceManager.ByteConvert;

namespace UniversalDeviceManager.Variables
{
    public sealed class SlaveVarFloat : ASlaveVariable, IVariableValue<float>, INotifyVariableChanged
    {
        /// <summary>
        /// Количество бит
        /// </summary>
        public static readonly uint Size = 32;

        /// <summary>
        /// Readonly, so the order chosen at construction applies to every later LoadDataFromBuffer
        /// call.
        /// </summary>
        private readonly BytesOrder _bytesOrder;

        /// <summary>
        /// Создает экземпляр SlaveVarFloat с маской и параметрами
        /// </summary>        
        public SlaveVarFloat(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(initOptions: initOptions, capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr) 
        {
            // Computed after the base constructor has set QuantityOfBits, which GetMaskBytesOrder
            // takes as input.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        /// <summary>
        /// Создает экземпляр SlaveVarFloat с параметрами
        /// </summary>        
        public SlaveVarFloat(VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(initOptions: initOptions, capcity: Size, name: name, measUnitStr: measUnitStr) 
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        /// <summary>
        /// Создает экземпляр SlaveVarFloat с маской
        /// </summary>        
        public SlaveVarFloat(uint mask, string name = null, string measUnitStr = null)
            : base(capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr) 
        {
            // Without init options the byte order type defaults to LE_12345678, here and in the
            // next constructor.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, ByteOrderType.LE_12345678);
        }

        /// <summary>
        /// Создает экземпляр SlaveVarFloat без маски и параметров
        /// </summary>        
        public SlaveVarFloat(string name = null, string measUnitStr = null)
            : base(capcity: Size, name: name, measUnitStr: measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, ByteOrderType.LE_12345678);
        }

        /// <summary>
        /// IsLoaded is not checked, so an unloaded variable still prints Float0 as VariableValue
        /// holds it.
        /// </summary>
        public override string GetValueToString()
        {
            return Value.ToString();
        }

        public override string GetMathValueToString()
        {
            // Falls back to the plain string when the action is missing, the variable is unloaded,
            // or the action returns null.
            if (MathActionWithVariable != null)
            {
                object result = null;

                if (IsLoaded)
                    result = MathActionWithVariable(Value, MathСoefficient);

                if (result != null)
                    return result.ToString();

                return GetValueToString();
            }
            return GetValueToString();
        }

        /// <summary>
        /// Unlike SlaveVarDouble, there is no NaN for the unloaded state; the stored Float0 is
        /// returned as is.
        /// </summary>
        public float Value
        {
            get
            {
                return VariableValue.Float0;
            }
        }

        /// <summary>
        /// Загрузить значение в переменную из массива byte.
        /// </summary>
        /// <param name="body">Массив byte содержащий необходимое для переменной кол-во байт начиная с dataOffset в нулевой позиции.</param>
        /// <param name="dataOffset">Смещение в массиве на данные.</param>
        /// <param name="dataBlockSize">Размер блока данных используемый для построения переменной.</param>
        /// <returns>Значения изменилось.</returns>
        public override bool LoadDataFromBuffer(byte[] body, int dataOffset, int dataBlockSize)
        {
            var oldValue = Value;
            // Only the flag is cleared, without Reset, so a failed length check leaves the
            // previous float in VariableValue.
            IsLoaded = false;

            // With a DataSize of 4 and dataOffset 6, body must hold at least 10 bytes.
            if (dataOffset + DataSize <= body.Length)
            {
                byte[] tmpBuf = new byte[DataSize];
                System.Buffer.BlockCopy(body, dataOffset, tmpBuf, 0, tmpBuf.Length);     

                // _bytesOrder tells LoadBytes4 how to arrange the four device bytes into the
                // float.
                VariableValue.LoadBytes4(tmpBuf, 0, _bytesOrder);

                IsLoaded = true;
            }

            // NaN never equals itself, so a NaN result raises the event on every load.
            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }
               
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            var oldValue = Value;
            // Reset runs before the length check, so a buffer shorter than DataSize returns
            // IsLoaded as Reset left it.
            Reset();

            if (buff.Length < DataSize) return IsLoaded;

            var tmpBuf = new byte[DataSize];
            Buffer.BlockCopy(buff, 0, tmpBuf, 0, tmpBuf.Length);

            // The bytes are stored in the order given, with no _bytesOrder reordering.
            IsLoaded = VariableValue.LoadBytes(tmpBuf, 0, DataSize);

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }
    }
}
