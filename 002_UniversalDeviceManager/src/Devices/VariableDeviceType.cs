namespace UniversalDeviceManager.Devices
{
	/// <summary>
	/// Типы данных которые может обрабатывать устройство
	/// </summary>
	public enum VariableDeviceType
	{
		/// <summary>
		/// The order sets the numeric values, so insert new types only at the end.
		/// </summary>
		SBYTE,
		INT16,
		INT32,
		INT64,
		BYTE,
		UINT16,
		UINT24,
		UINT32,
		UINT48,
		UINT64,
		BOOL,
		FLOAT,
		DOUBLE,
		DATETIME,
		DATE,
		STRING_HEX,
		STRING_ANSII,
		STRING_UTF8
	}
}
