namespace UniversalDeviceManager.Protocol
{
	/// <summary>
	/// table 12 "Types (TA)" Document “OMS-Vol2-Primary_v302_Annex_F.pdf”
	/// </summary>
	public enum TimePointMagnitudes : byte
	{
		/// <summary>
		/// Selects whether the time point carries only a date or a time and a date.
		/// </summary>
		Date = 0x00,
		TimeDate = 0x01
	}
}
