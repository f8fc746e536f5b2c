namespace UniversalDeviceManager.Devices
{
	using System.ComponentModel;

	/// <summary>
	/// Состояние устройства
	/// </summary>
	public enum SlaveDeviceState : byte
	{
		/// <summary>
		/// Статус не определен
		/// </summary>
		[Description("Не определен")]
		Undefined,

		/// <summary>
		/// Процесс подключения
		/// </summary>
		[Description("Подключаюсь")]
		Connecting,

		/// <summary>
		/// Ошибка была во время обработки
		/// чтения файла описания устройсва
		/// </summary>
		[Description("Ошибка обработки")]
		OnProcessingError,

		/// <summary>
		/// Для данного конфигурационного файла
		/// не найден необходимый класс
		/// </summary>
		[Description("Не удалось создать устройство")]
		ClassTypeError,

		/// <summary>
		/// Подключено
		/// </summary>
		[Description("Подключаюсь")]
		Connected,

		/// <summary>
		/// Не подключено
		/// </summary>
		[Description("Не подключен")]
		NotConnected,

		/// <summary>
		/// Тип устройства определен и происходит инициализация
		/// устройства, то есть опрос его на предмет заводского номера,
		/// типа устройства, коэффициентов трансформации
		/// </summary>
		[Description("Инициализация")]
		Initialization,

		/// <summary>
		/// Ошибка инициализации
		/// </summary>
		[Description("Ошибка инициализации")]
		InitializationError,

		/// <summary>
		/// Устрйоство готово и все команды выполнялись без
		/// ошибок.
		/// Вызывается при включении устройства
		/// в список опрашиваемых
		/// </summary>
		[Description("Обмен данными без ошибок")]
		ReadyAllOK,

		/// <summary>
		/// The device is still polled, but protocol-level exceptions have occurred.
		/// </summary>
		[Description("Были исключения на протокольном уровне")]
		ReadyWithProtoExcep,

		/// <summary>
		/// Устройство было помечено для удаления
		/// </summary>
		[Description("Удаляется")]
		Removed,

		/// <summary>
		/// Операция переподключения
		/// </summary>
		[Description("Переподключение")]
		ReConnecting,

		/// <summary>
		/// Подключено из состояния переподключения
		/// </summary>
		[Description("Подключаюсь")]
		Reconnected,
	}
}
