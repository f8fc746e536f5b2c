namespace UniversalDeviceManager
{
	/// <summary>
	/// Тип задания на выборку архивных значений в протоколе ModBus
	/// </summary>
	public enum NumberOfArchiveTasks : byte
	{
		/// <summary>
		/// The stored value is zero-based: NUMBER_ARCHIVE_1 is 0.
		/// </summary>
		NUMBER_ARCHIVE_1 = 0,
		NUMBER_ARCHIVE_2 = 1,
		NUMBER_ARCHIVE_3 = 2,
		NUMBER_ARCHIVE_4 = 3,
		NUMBER_ARCHIVE_5 = 4
	}
}
