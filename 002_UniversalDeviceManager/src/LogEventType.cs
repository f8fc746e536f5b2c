namespace UniversalDeviceManager
{
	/// <summary>
	/// Тип события обмена сообщениями
	/// </summary>
	public enum LogEventType
	{
		/// <summary>
		/// Старт транзакции
		/// </summary>
		StartTransaction,

		/// <summary>
		/// Отправка пакета
		/// </summary>
		PacketSent,

		/// <summary>
		/// Получение пакета
		/// </summary>
		PacketReceived,

		/// <summary>
		/// Окончание транзакции
		/// </summary>
		EndTransaction,
	}
}
