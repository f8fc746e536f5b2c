namespace UniversalDeviceManager.Protocol
{
	/// <summary>
	/// Type of transaction to modules of the electricity meter Mercury 230 / 233.
	/// </summary>
	public enum FunctionMercuryThree : byte
	{
		/// <summary>
		/// This is the request code byte sent to the meter. ArchiveEnergyRead = 0x18 breaks the
		/// sequence.
		/// </summary>
		ChannelTesting = 0x00,
		OpenChannel = 0x01,
		ClosedChannel = 0x02,
		ParamWrite = 0x03,
		DataRead = 0x04,
		ArraysEnergyRead = 0x05,
		InfoPhysicalAddressesRead = 0x06,
		PhysicalMemoryWrite = 0x07,
		ParamRead = 0x08,
		ArchiveEnergyRead = 0x18
	}

	/// <summary>
	/// Type of transaction to modules of the electricity meter Mercury 230 / 233.
	/// </summary>
	public enum Functions : byte
	{
		Instantaneous = 0x00,
		Maximum = 0x01,
		Minimum = 0x02,
		ValueDuringError = 0x03,
	}
}
