namespace UniversalDeviceManager.IO
{
	using System.ComponentModel;

	/// <summary>
	/// Values are not contiguous (3 and 4 are unused), so do not rely on iterating the range.
	/// </summary>
	public enum IOChannelType : byte
	{
		Undefined = 0,

		/// <summary>
		/// Интерфейс RS232
		/// </summary>
		[Description("Интерфейс RS232")]
		SerialPortRS232 = 1,

		/// <summary>
		/// Интерфейс RS422/RS485
		/// </summary>
		[Description("Интерфейс RS422/RS485")]
		SerialPortRS422 = 2,

		/// <summary>
		/// Канал ввода-вывода через интернет
		/// </summary>
		[Description("Интернет")]
		Internet = 5,

		/// <summary>
		/// Локальный канал ввода-вывода TCP
		/// </summary>
		[Description("Локальная сеть")]
		LAN = 6,
	}
}
