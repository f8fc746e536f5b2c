namespace UniversalDeviceManager
{
	using System.ComponentModel;

	/// <summary>
	/// Тип чтения архивных значений переменной
	/// </summary>
	/// Значения соответствуют серверу
	public enum VariablePeriodType : byte
	{
		/// <summary>
		/// Values correspond to the server, so do not renumber them. None = 0xFF lies outside the
		/// sequence.
		/// </summary>
		[Description("Полчаса")]
		HalfAnHour,

		[Description("Час")]
		Hour,

		[Description("День")]
		Day,

		[Description("Месяц")]
		Monthly,

		[Description("Год")]
		Year,

		[Description("За все время")]
		All,

		[Description("Произвольный")]
		None = 0xFF
	}
}
