namespace UniversalDeviceManager.Devices
{
	using System;

	/// <summary>
	/// Типы физической адресации
	/// </summary>
	[Serializable]
	public enum TypeOfNetworkAddressing
	{
		/// <summary>
		/// Адрес будет определен автоматически,
		/// для протоколов там где это возможно.
		/// Для всех других случаев <see cref="Primary"/>
		/// </summary>
		Auto,

		/// <summary>
		/// Идентификация ведомых устройств осуществится с помощью первичных кодов
		/// </summary>
		Primary,

		/// <summary>
		/// Идентификация ведомых устройств осуществится с помощью вторичных кодов
		/// </summary>
		Secondary,
	}
}
