namespace UniversalDeviceManager.Protocol
{
	/// <summary>
	/// Функции KM5 protocol layer.
	/// </summary>
	public enum FunctionCodeKM5Protocol : byte
	{
		/// <summary>
		/// Чтение содержимого экраного буффера LCD дисплея
		/// </summary>
		ReadDisplayContents = 0x04,

		/// <summary>
		/// Чтение количества колибровочных пар
		/// </summary>
		ReadCountCalibrationPairs = 0x07,

		/// <summary>
		/// Чтение байт и бит состояний
		/// </summary>
		ReadStatusBytesBits = 0x08,

		/// <summary>
		/// Чтение заводского номера и версии ОС
		/// </summary>
		ReadVersionOS = 0x09,

		/// <summary>
		/// Чтение значения вывода мгновенной величины
		/// </summary>
		ReadInstantaneousValueOutput = 0x2C,

		/// <summary>
		/// Чтение значений для всех потоков
		/// </summary>
		ReadCurrentValuesForAllThreads = 0x7B,

		/// <summary>
		/// Чтение накопленных величин
		/// </summary>
		ReadCumulativeValues = 0x7E,

		/// <summary>
		/// Чтение текущих значений
		/// </summary>
		ReadCurrentValues = 0x5E,

		/// <summary>
		/// Чтение данных о записях архива
		/// </summary>
		ReadInfoArchiveRecords = 0x33,
	}
}
