namespace UniversalDeviceManager.Devices
{
	/// <summary>
	/// Тип упорядоченности байт в множестве,
	/// переменных этого типа
	/// </summary>
	public enum VariableBytesOrder
	{
		/// <summary>
		/// Порядок байт 1234
		/// </summary>
		LE_1234,

		/// <summary>
		/// Порядок байт 2143
		/// </summary>
		LE_2143,

		/// <summary>
		/// Порядок байт 4321
		/// </summary>
		BE_4321,

		/// <summary>
		/// Порядок байт 3412
		/// </summary>
		BE_3412,
	}
}
