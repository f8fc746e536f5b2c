namespace UniversalDeviceManager.Devices
{
	using System.ComponentModel;

	/// <summary>
	/// Типы групп переменных <see cref="ISlaveVariableBehavior"/>
	/// </summary>
	public enum MainGroupsOfVariables : short
	{
		/// <summary>
		/// <see cref="Groups.TimeUpdatingGroup"/>
		/// </summary>
		[Description("Архивные данные")]
		ArchiveValue,

		/// <summary>
		/// <see cref="Groups.AutoUpdatingGroup"/>
		/// </summary>
		[Description("Текущие значения")]
		CurrentValue,

		/// <summary>
		/// Нет необходимости в обновлении,
		/// помещается в <see cref="Groups.ResultGroup"/>
		/// </summary>
		[Description("Параметры")]
		Parameters,
	}
}
