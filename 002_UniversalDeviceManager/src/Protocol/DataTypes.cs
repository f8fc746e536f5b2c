namespace UniversalDeviceManager.Protocol
{
	/// <summary>
	/// Raw data types
	/// </summary>
	public enum DataTypes : byte
	{
		/// <summary>
		/// В ответе данные отсутствуют.
		/// Признак успешного выполнения
		/// </summary>
		NoData = 0x00,

		/// <summary>
		/// These byte codes are raw data types in protocol frames. The BCD entries name the digit
		/// count, so DigitBCD8 is four bytes.
		/// </summary>
		BitInteger8 = 0x01,
		BitInteger16 = 0x02,
		BitInteger24 = 0x03,
		BitInteger32 = 0x04,
		BitReal32 = 0x05,
		BitInteger48 = 0x06,
		BitInteger64 = 0x07,
		SelectionForReadout = 0X08,
		DigitBCD2 = 0x09,
		DigitBCD4 = 0x0A,
		DigitBCD6 = 0x0B,
		DigitBCD8 = 0x0C,
		VariableLength = 0x0D,
		DigitBCD12 = 0x0E,
		SpecialFunctions = 0x0F,
	}
}
