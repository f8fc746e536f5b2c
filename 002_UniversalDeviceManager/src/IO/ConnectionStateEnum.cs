namespace UniversalDeviceManager.IO
{
	/// <summary>
	/// Состояние соединения
	/// </summary>
	public enum ConnectionStateEnum
	{
		/// <summary>
		/// Состояние не определено, это значит что
		/// не определило ни одну из возможных ситуаций
		/// </summary>
		Undefined,

		/// <summary>
		/// Не подключено, ожидание действий, проверок от вне
		/// </summary>
		NotConnected,

		/// <summary>
		/// Ожидается подключение
		/// </summary>
		WaitConnection,

		/// <summary>
		/// Идет подключение
		/// </summary>
		Connecting,

		/// <summary>
		/// Подключен
		/// </summary>
		Connected,

		/// <summary>
		/// Переподключение
		/// </summary>
		ReConnecting,

		/// <summary>
		/// Какое-то исключение
		/// </summary>
		Exception,

		/// <summary>
		/// Отказ канала ввода-вывода
		/// </summary>
		IOError,

		/// <summary>
		/// процесс отключения
		/// </summary>
		Disconnecting,
	}
}
