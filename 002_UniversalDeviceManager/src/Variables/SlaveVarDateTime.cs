/*
 * Decodes a date-and-time variable from a slice of device data into a DateTime, and encodes a
 * DateTime back into bytes. SetFormat fixes the bit length, seven bytes by default or the byte
 * count of the format string, while the load methods size their copies by DataSize from the base
 * class. LoadDataFromBuffer copies the slice, optionally undoes BCD, reads the six fields from a
 * fixed layout or through the format string, and raises the change event when the new DateTime
 * differs. LoadValue goes the other way, through ConvertDateTimeToBytes and LoadBytesFromBuffer.
 */
using System;
using System.Linq;
using UniversalDeviceManager.ByteConvert;
using UniversalDeviceManager.Utilites;
using static UniversalDeviceManager.Utilites.ParseVariableDateTime;

namespace UniversalDeviceManager.Variables
{
    /// <summary>
    /// Класс переменной для переменных определения даты и времени.    
    /// </summary>
    public class SlaveVarDateTime : ASlaveVariable, IVariableValue<DateTime>, INotifyVariableChanged
    {
        /// <summary>
        /// Формат переменной
        /// </summary>
        public string FormatByte { get; private set; }

        /// <summary>
        /// Способ обработки момента времени.
        /// </summary>
        public ValueTypes ValueType { get; set; }

        /// <summary>
        /// Перемення представлена как Двоично-десятичная 
        /// </summary>
        public bool IsBCD { get; set; }

        /// <summary>
        /// Полученная дата, время.
        /// </summary>
        private DateTime _getDateTime;

        /// <summary>
        /// Returns the last decoded DateTime even when IsLoaded is false; only LoadDataFromBuffer
        /// and LoadValue assign it, and before either runs it is default(DateTime).
        /// </summary>
        public DateTime Value => _getDateTime;  

        public enum ValueTypes : byte
    {
            Normal,
            Date,
            Enable,
            BigEndian,
            LE_543210,
            OnlyDateSeconds
    }

    /// <summary>
    /// Создает экземпляр SlaveVarDateTime с маской, форматом и способом обработки момента времени 
    /// </summary>    
    public SlaveVarDateTime(uint mask, string name = null, string formatByte = null,
            ValueTypes valueType = ValueTypes.Normal, string measUnitStr = null) : base(mask, null, name, measUnitStr)        
    {
        ValueType = valueType;
        // Runs in the constructor so QuantityOfBits already matches the format before the first
        // load.
        SetFormat(formatByte);
    }          
       
    /// <summary>
    /// Создает экземпляр SlaveVarDateTime без маски
    /// Установить длину переменной возможно при помощи свойства FormatByte.
    /// </summary>    
    public SlaveVarDateTime(string name = null, string formatByte = null,
            ValueTypes valueType = ValueTypes.Normal, string measUnitStr = null) : base(0, null, name, measUnitStr)
        {
            ValueType = valueType;
            SetFormat(formatByte);
        }

        /// <summary>
        /// Public, so the format can be changed later; FormatByte drives the length, the decoding
        /// and the string output together. A null or empty format gives 7 * 8 = 56 bits; a format
        /// that CountBytes reports as 6 bytes gives 48.
        /// </summary>
        public void SetFormat(string formatByte)
        {
            FormatByte = formatByte;

            if (string.IsNullOrEmpty(formatByte))
                QuantityOfBits = 7 * 8; //7 байт по умолчанию.
            else
                QuantityOfBits = (uint)(ParseVariableDateTime.CountBytes(formatByte) * 8);
        }

        public override string GetValueToString()
        {
            // An unloaded variable is still formatted, as default(DateTime), instead of returning
            // an empty string as the numeric variables do.
            var tmpDT = default(DateTime);

            if (IsLoaded)
                tmpDT = Value;

            return ParseVariableDateTime.GetString(tmpDT, FormatByte);
        }

        public override bool LoadDataFromBuffer(byte[] body, int dataOffset, int dataBlockSize)
        {
            var oldValue = Value;
            // Cleared before the length check so a short buffer or a thrown exception leaves the
            // variable unloaded; _getDateTime keeps its previous value in that case.
            IsLoaded = false;

            // With a DataSize of 7 and dataOffset 10, body must hold at least 17 bytes.
            if (dataOffset + DataSize <= body.Length)
            {
                try
                {
                    var dataBytes = new byte[DataSize];
                    System.Buffer.BlockCopy(body, dataOffset, dataBytes, 0, dataBytes.Length);

                    //Тест чтения ПУ при неправильной настройке интерфейса.
                    //если все нули значит не стоит адаптер
                    if (dataBytes.All(r => r == 0))
                    {
                        // This early return skips the change event, even when the previous value
                        // was a real date.
                        _getDateTime = default(DateTime);
                        IsLoaded = true;
                        return IsLoaded;
                    }

                    int year;
                    int month;
                    int day;
                    int hour;
                    int minute;
                    int second;

                    // BCD decoding is applied to the copy before either decoding path below reads
                    // it.
                    if (IsBCD)
                        BCDConverter.BCDToByteArray(dataBytes);

                    VariableValue.LoadBytes(dataBytes, 0, dataBytes.Length);

                    // The fixed layout fills exactly the seven bytes that SetFormat reserves when
                    // no format is given.
                    if (string.IsNullOrEmpty(FormatByte))
                    {
                        //2 байта год.
                        year = VariableValue.SignedWord0;
                        month = VariableValue.Byte2; //1 байт Месяц. 
                        day = VariableValue.Byte3; //1 байт День.
                        hour = VariableValue.Byte4; //1 байт Часы.
                        minute = VariableValue.Byte5; //1 байт Минуты.
                        second = VariableValue.Byte6; //1 байт Секунды.
                    }
                    else
                    {
                        // These lookups read dataBytes directly, not VariableValue.
                        year = ParseVariableDateTime.GetDateTimeElement(DateElement.Year, FormatByte, dataBytes);
                        month = ParseVariableDateTime.GetDateTimeElement(DateElement.Month, FormatByte, dataBytes);
                        day = ParseVariableDateTime.GetDateTimeElement(DateElement.Day, FormatByte, dataBytes);
                        hour = ParseVariableDateTime.GetDateTimeElement(DateElement.Hour, FormatByte, dataBytes);
                        minute = ParseVariableDateTime.GetDateTimeElement(DateElement.Minute, FormatByte, dataBytes);
                        second = ParseVariableDateTime.GetDateTimeElement(DateElement.Second, FormatByte, dataBytes);
                    }

                    // The DateTime constructor throws for an out-of-range field, such as month 0
                    // or 13 or day 32; the catch below turns that into IsLoaded = false.
                    _getDateTime = new DateTime(
                        year,
                        month,
                        day,
                        hour,
                        minute,
                        second
                        );

                    IsLoaded = true;
                }
                catch
                {
                    IsLoaded = false;
                }
            }

            // DateTime equality compares the full value, so reloading the same time raises no
            // event.
            if (IsLoaded && oldValue != Value)
                ValueChangedEventOn();

            return IsLoaded;
        }

        /// <summary>
        /// Requires exactly DataSize bytes; it fills VariableValue only, leaving _getDateTime
        /// unchanged and raising no event.
        /// </summary>
        public override bool LoadBytesFromBuffer(byte[] buff)
        {
            if (buff == null || buff.Length != DataSize)
                return false;
            VariableValue.LoadBytes(buff, 0, buff.Length);
            IsLoaded = true;
            return true;
        }

        /// <summary>
        /// When the encoded bytes are accepted, Value is set straight from the argument rather than
        /// decoded again from the bytes.
        /// </summary>
        public bool LoadValue(DateTime value)
        {
            byte[] buff = ParseVariableDateTime.ConvertDateTimeToBytes(value, FormatByte);

            if (LoadBytesFromBuffer(buff))
            {
                _getDateTime = value;
                return true;
            }

            return false;
        }

    }
}
