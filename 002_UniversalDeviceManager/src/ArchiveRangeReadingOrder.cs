namespace UniversalDeviceManager
{
	/// <summary>
	/// Определяет порядок чтения интервала архива
	/// </summary>
	public enum ArchiveRangeReadingOrder
	{
		/// <summary>
		/// Sets the direction in which an archive interval is walked.
		/// </summary>
		BeginningToEnd,
		EndToBeginning,
	}
}
