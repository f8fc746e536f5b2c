namespace UniversalDeviceManager.Protocol
{
	/// <summary>
	/// transaction type in accordance with EN14343:2009
	/// </summary>
	public enum MeterBusEN14343Function : uint
	{
		/// <summary>
		/// The high byte is 0xFD and the low byte selects the function, so CURRENT_READ = 0xFD7B.
		/// </summary>
		CURRENT_READ = (0xFD << 8) | 0x7B,
		CHANNEL_CLEAR_CMD = (0xFD << 8) | 0x7C,
		CHANNEL_SELECTED = (0xFD << 8) | 0x7D,
	}
}
