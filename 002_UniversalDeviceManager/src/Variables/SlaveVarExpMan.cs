/*
 * Decodes a float packed into two bytes of device data. LoadDataFromBuffer copies the slice,
 * reorders it into a scratch Convert8BytesBlock, passes the two bytes to AssistantMath.CreateFloat
 * in an order set by _bytesOrder, and stores the resulting float's four bytes in VariableValue,
 * where Value reads them as Float0. The byte order comes from the init options or, without them,
 * from LE_12345678. Both load methods raise the change event only when the float changes.
 */
using System;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Utilites;

namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс переменной float, упакованной в 2 байта.
    /// </summary>
    public class SlaveVarExpMan : ASlaveVariable, IVariableValue<float>, INotifyVariableChanged
    {
        public static readonly uint Size = 16;

        private readonly BytesOrder _bytesOrder;

        public SlaveVarExpMan(uint mask, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
           : base(initOptions: initOptions, capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr)
        {
            // Computed after the base constructor has set QuantityOfBits, which GetMaskBytesOrder
            // takes as input.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        public SlaveVarExpMan(VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(initOptions: initOptions, capcity: Size, name: name, measUnitStr: measUnitStr)
        {
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, initOptions.ByteOrder);
        }

        /// <summary>
        /// Создает экземпляр SlaveVarExpMan с маской
        /// </summary>        
        
        public SlaveVarExpMan(uint mask, string name = null, string measUnitStr = null)
            : base(capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr)
        {
            // Without init options the byte order type defaults to LE_12345678.
            _bytesOrder = VariableInitOptions.GetMaskBytesOrder(QuantityOfBits, ByteOrderType.LE_12345678);
        }

        /// <summary>
        /// IsLoaded is not checked, so before any load this prints whatever Float0 holds.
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
            // Only the flag is cleared, so VariableValue keeps the previous float until a
            // successful load overwrites it.
            IsLoaded = false;

            if (dataOffset + DataSize <= body.Length)
            {
                byte[] tmpBuf = new byte[DataSize];
                System.Buffer.BlockCopy(body, dataOffset, tmpBuf, 0, tmpBuf.Length);                
         
                // The reordering is done in a separate block because VariableValue must end up
                // holding the unpacked four-byte float, not the two packed bytes.
                var var8 = new Convert8BytesBlock();
                var8.LoadBytes2(tmpBuf, 0, _bytesOrder);

                // With LE2_12, Byte0 then Byte1 go to CreateFloat; any other order swaps the two
                // arguments.
                if (_bytesOrder == BytesOrder.LE2_12)
                {
                    var newByte = BitConverter.GetBytes(
                        AssistantMath.CreateFloat(var8.Byte0, var8.Byte1));

                    // BitConverter.GetBytes returns the platform's native byte order, so LE4_1234
                    // is used on little-endian machines and BE4_4321 on big-endian ones, so that
                    // LoadBytes4 reads the float unchanged.
                    if (BitConverter.IsLittleEndian)
                        VariableValue.LoadBytes4(newByte, 0, BytesOrder.LE4_1234);
                    else
                        VariableValue.LoadBytes4(newByte, 0, BytesOrder.BE4_4321);

                }
                else
                {
                    var newByte = BitConverter.GetBytes(
                        AssistantMath.CreateFloat(var8.Byte1, var8.Byte0));


                    if (BitConverter.IsLittleEndian)
                        VariableValue.LoadBytes4(newByte, 0, BytesOrder.LE4_1234);
                    else
                        VariableValue.LoadBytes4(newByte, 0, BytesOrder.BE4_4321);
                }

                IsLoaded = true;
            }

            // NaN never equals itself, so a NaN result raises the event on every load.
            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

        /// <summary>
        /// Ignores _bytesOrder and always treats buff[0] and buff[1] as the two packed bytes.
        /// </summary>
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            var oldValue = Value;
            Reset();

            // A short buffer returns IsLoaded as Reset left it.
            if (buff.Length < DataSize) return IsLoaded;

            var tmpBuf = new byte[DataSize];
            Buffer.BlockCopy(buff, 0, tmpBuf, 0, tmpBuf.Length);

            // The two packed bytes, low first, are unpacked as LoadDataFromBuffer does for LE2_12.
            IsLoaded = VariableValue.LoadBytes(BitConverter.GetBytes(AssistantMath.CreateFloat(tmpBuf[0], tmpBuf[1])), 0, 4);

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }
    }
}
