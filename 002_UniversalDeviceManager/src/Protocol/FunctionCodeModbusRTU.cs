namespace UniversalDeviceManager.Protocol
{
	/// <summary>
	/// These are the standard Modbus function codes, sent as one byte in each request.
	/// </summary>
	public enum FunctionCodeModbusRTU : byte
	{
		/// <summary>
		/// Чтение состояния дискретных выходов
		/// </summary>
		READ_COIL_STATUS = 0x01,

		/// <summary>
		/// Чтение состояния дискретных входов
		/// </summary>
		READ_DISCRETE_INPUTS = 0x02,

		/// <summary>
		/// Чтение текущего значения выходных регистров
		/// </summary>
		READ_HOLDING_REGS = 0x03,

		/// <summary>
		/// Чтение текущего значения входных регистров
		/// </summary>
		READ_INPUT_REGS = 0x04,

		/// <summary>
		/// Запись состояния одного дискретного выхода
		/// </summary>
		FORCE_SINGLE_COIL = 0x05,

		/// <summary>
		/// Запись значения одного выходного регистра
		/// </summary>
		PRESET_SINGLE_REGISTER = 0x06,

		/// <summary>
		/// Запись состояния блока дискретных выходов
		/// </summary>
		FORCE_MULLTIPLE_COILS = 0x0F,

		/// <summary>
		/// Запись значения группы выходных регистров
		/// </summary>
		PRESET_MULTIPLE_REG = 0x10
	}
}
