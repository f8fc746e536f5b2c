using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Extensions;

namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс переменной byte.
    /// UInt8 at offset 0
    /// </summary>
    public sealed class SlaveVarByte : ASlaveVariable, IVariableValue<byte>, INotifyVariableChanged, IVariableAccompaniment
    {            
        /// <summary>
        /// Created lazily by GetAccompaniment; stays null until the first call.
        /// </summary>
        private VariableAccompaniment _accompaniment;               

        /// <summary>
        /// Переменная представлена как Двоично-десятичная 
        /// </summary>
        public bool IsBCD { get; set; }

        /// <summary>
        /// Size is in bits, so one byte; it is passed to the base as the capacity.
        /// </summary>
        public static readonly uint Size = 8;

        /// <summary>
        /// Создает экземпляр SlaveVarByte с маской
        /// </summary>        
        public SlaveVarByte(uint mask, string name = null, string measUnitStr = null)
 : base(capcity: Size, mask: mask, name: name, measUnitStr: measUnitStr) { }

        /// <summary>
        /// Создает экземпляр SlaveVarByte без маски
        /// </summary>        
        public SlaveVarByte(string name = null, string measUnitStr = null)
: base(capcity: Size, name: name, measUnitStr: measUnitStr) { }

        /// <summary>
        /// Возвращает значение переменной 
        /// </summary>
        public byte Value => GetValueOrDefault(VariableValue.Byte0);

        /// <summary>
        /// Loads raw bytes from the start of buff without BCD conversion, unlike
        /// LoadDataFromBuffer.
        /// </summary>
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            // The old value is captured before Reset so the change event fires only when the new
            // value differs.
            var oldValue = Value;
            Reset();

            // A buffer shorter than DataSize leaves the variable reset and returns the unloaded
            // state.
            if (buff.Length < DataSize) return IsLoaded;

            IsLoaded = VariableValue.LoadBytes(buff, 0, DataSize);

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

        /// <summary>
        /// Copies DataSize bytes starting at dataOffset; dataBlockSize is not used in the bounds
        /// check.
        /// </summary>
        public override bool LoadDataFromBuffer(byte[] buff, int dataOffset, int dataBlockSize)
        {
            var oldValue = Value;
            Reset();

            // Example: with DataSize 1 and dataOffset 4, buff needs at least 5 bytes.
            if (dataOffset + DataSize <= buff.Length)
            {
                var dataBytes = new byte[DataSize];
                System.Buffer.BlockCopy(buff, dataOffset, dataBytes, 0, dataBytes.Length);

                // BCD conversion runs on the copy in place, so the caller's buffer stays
                // unchanged.
                if (IsBCD)
                    BCDConverter.BCDToByteArray(dataBytes);

                // The copy starts at index 0, so 0 is passed as its offset.
                VariableValue.LoadByte(dataBytes, 0);

                IsLoaded = true;
            }

            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

        /// <summary>
        /// Applies the math action to the raw byte; when there is no action or it returns null, the
        /// plain value text is returned.
        /// </summary>
        public override string GetMathValueToString()
        {
            if (IsLoaded && MathActionWithVariable != null)
            {
                var value = VariableValue.Byte0;
                var result = MathActionWithVariable(value, MathСoefficient);
                if (result != null)
                    return result.ToString();
            }

            return GetValueToString();
        }

        public override string GetValueToString()
        {
            // An unloaded variable yields an empty string, not "0".
            if (!IsLoaded) return string.Empty;

            return Value.ToString();
        }

        /// <summary>
        /// Возвращает экземпляр VariableAccommpaniment для описывания росшифрованных значений
        /// </summary>
        /// <returns></returns>
        public VariableAccompaniment GetAccompaniment()
        {
            // Repeated calls return the same instance, so entries added through it persist.
            if (_accompaniment == null)
                _accompaniment = new VariableAccompaniment();

            return _accompaniment;
        }

    }

    /// <summary>
    /// Класс переменной массива байт.
    /// </summary>
    public class SlaveVarBytes : ASlaveVariable, IVariableValue<byte[]>, INotifyVariableChanged
    {
        /// <summary>
        /// Буфер
        /// </summary>
        private byte[] _buff;

        /// <summary>
        /// Создает экземпляр VarBytes для массива байт (постоянного размера) с маской и параметрами конвертации
        /// </summary>
        /// <param name="numberReserved">Количество байт</param>
        /// <param name="initOptions">Параметры конвертации. При создании экземпляра, способ преобразования определяется один раз. 
        /// Нельзя менять при последующей работе. Иначе не отработает маска.</param>
        public SlaveVarBytes(uint mask, uint numberReserved, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(mask, initOptions, name, measUnitStr)
        {
            // The length is given in bytes and stored as bits, so 4 bytes give 32.
            QuantityOfBits = numberReserved * 8;
        }        

         /// <summary>
        /// Создает экземпляр VarBytes для массива байт (постоянного размера) с параметрами конвертации
        /// </summary>
        /// <param name="numberReserved"></param>
        /// <param name="initOptions"></param>
        public SlaveVarBytes(uint numberReserved, VariableInitOptions initOptions, string name = null, string measUnitStr = null)
            : base(0, initOptions, name, measUnitStr)
        {
            QuantityOfBits = numberReserved * 8;
        }

         /// <summary>
        /// Создает экземпляр VarBytes для массива байт (постоянного размера) с маской 
        /// </summary>
        /// <param name="numberReserved">Количество байт</param>
        public SlaveVarBytes(uint mask, uint numberReserved, string name = null, string measUnitStr = null) 
            :base(mask, null, name, measUnitStr)
        {
            QuantityOfBits = numberReserved * 8;
        }

         /// <summary>
        /// Создает экземпляр VarBytes для массива байт без маски и начальных параметров. Длинна задается как свойство.
        /// </summary>        
        public SlaveVarBytes(string name = null, string measUnitStr = null) : base(0, null, name, measUnitStr)
        {
            // Length zero here; it must be set through the property before use.
            QuantityOfBits = 0;
        }        

         /// <summary>
        /// Возвращает значение переменной в виде массива байт
        /// </summary>
        public byte[] Value => _buff;        

        /// <summary>
        /// Allocates a new array of dataBlockSize bytes on every load, so Value never aliases body.
        /// </summary>
        public override bool LoadDataFromBuffer(byte[] body, int dataOffset, int dataBlockSize)
        {
            var oldValue = Value;
            IsLoaded = false;

            if (dataOffset + dataBlockSize <= body.Length)
            {
                try
                {
                    _buff = new byte[dataBlockSize];
                    System.Buffer.BlockCopy(body, dataOffset, _buff, 0, _buff.Length);
                    IsLoaded = true;
                }
                catch { }
            }

            // Change detection compares contents, not references.
            if (IsLoaded && !oldValue.CompareBuffers(Value))
                ValueChangedEventOn();

            return IsLoaded;
        }

        /// <summary>
        /// Stores the caller's array itself, so later changes to buf are seen through Value.
        /// </summary>
        public override bool LoadBytesFromBuffer(byte[] buf)
        {
            // Always reports loaded, even for a null or empty buf.
            IsLoaded = true;

            var oldValue = Value;
            _buff = buf;            

            if (IsLoaded && !oldValue.CompareBuffers(Value))
                ValueChangedEventOn();
            
            return IsLoaded;
        }
        
        /// <summary>
        /// Returns text only through the math action; without one the result is always empty.
        /// </summary>
        public override string GetValueToString()
        {           
            if (MathActionWithVariable != null && Value != null)
            {
                var result = MathActionWithVariable(Value, MathСoefficient);
                if (result != null)
                    return result.ToString();
            }
            return string.Empty;            
        }

        public override byte[] GetDataBuffer()
        {
            return _buff;
        }
        
    }
}
