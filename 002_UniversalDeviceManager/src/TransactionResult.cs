namespace UniversalDeviceManager
{
	using System.ComponentModel;

	/// <summary>
	/// Статус обмена
	/// </summary>
	public enum TransactionResult : byte
	{
		/// <summary>
		/// Не определена
		/// </summary>
		[Description("Не определён")]
		Undefined,

		/// <summary>
		/// Канал не готов
		/// </summary>
		[Description("Канал не готов")]
		ChannelNotReady,

		/// <summary>
		/// Успешно выполнена
		/// </summary>
		[Description("Завершена")]
		Done,

		/// <summary>
		/// Отправленна, но при вычислении CRC был получен сбой
		/// </summary>
		[Description("Ответ повреждён")]
		BadAnswer,

		/// <summary>
		/// Ответ не был получен
		/// </summary>
		[Description("Нет ответа")]
		NoAnswer,

		/// <summary>
		/// Отправленная задача была успешно выполнена, но был получен ответ об ошибке в протоколе
		/// </summary>
		[Description("Ошибка протокола")]
		ProtocolException,

		/// <summary>
		/// В протоколе отсутствуют возможные коды ошибок
		/// </summary>
		[Description("Неизвестный протокол")]
		ProtocolError,

		/// <summary>
		/// Задача не была выполнена
		/// </summary>
		[Description("Время жизни задания закончилось")]
		TaskLifeTimeout,

		/// <summary>
		/// Задача была отменена
		/// </summary>
		[Description("Задание отменено")]
		Cancelled,

		/// <summary>
		/// Архивная запись отсутствует
		/// </summary>
		[Description("Архивная запись отсутствует")]
		ArchiveRecordNotPresented,

		/// <summary>
		/// Время действия пароля истекло
		/// </summary>
		[Description("Время действия пароля истекло")]
		PasswordIsOutOfDate,

		/// <summary>
		/// Ведомое устройство находится в режиме загрузчика
		/// </summary>
		[Description("Ведомый в режиме загрузчика")]
		SlaveDeviceIsInBootMode,

		/// <summary>
		/// Попытка доступа с неправильным уровнем доступа
		/// </summary>
		[Description("Неверный пароль")]
		InvalidPassword,

		/////////////////////// +++ ДЕКАСТ +++ /////////////////////

		[Description("Неизвестный код функции")]
		UndefinedFcodeError,

		/// <summary>
		/// These values follow the protocol-specific error codes. The enum is byte-backed, so new
		/// values belong at the end to keep existing numbers.
		/// </summary>
		[Description("Ошибка в битовой маске запроса")]
		RequestBitmaskError,

		[Description("Ошибочная длинна запроса")]
		RequestLengthError,

		[Description("Отсутствует параметр")]
		ParamMissingError,

		[Description("Запись заблокирована, требуется авторизация")]
		WrProtectedError,

		[Description(
			"Запись заблокирована, уровень доступа не совпадает требуется авторизация")]
		WrProtectedLvlError,

		[Description(
			"Записываемое значение (параметр) находится вне заданного диапазона")]
		ParamIntervalError,

		[Description("Отсутствует запрашиваемый тип архива")]
		ArchTypeMissingError,

		[Description("Ошибка при чтении архива записи")]
		ArchiveException,

		[Description(
			"Превышение максимального количества архивных значений за один пакет")]
		TooManyDataError,

		[Description("Ошибка чтения памяти")]
		MemoryError,

		[Description(
			"Внутренние часы счетчика уже корректировались в течение текущих суток")]
		TimeAdjustmentError,

		[Description("Внутренняя ошибка счетчика")]
		InternalCounterError,

		/////////////////////// --- ДЕКАСТ --- /////////////////////

		/////////////////////// +++ PMA005 +++ /////////////////////

		/// <summary>
		/// Задача не реализована в протоколе
		/// </summary>
		[Description("Задача не реализована")]
		TaskNotImplementedException,

		/// <summary>
		/// The Description text is what is shown to users, so it must be kept in step with the
		/// meaning of each value.
		/// </summary>
		[Description("Временная занятость запрашиваемых ресурсов")]
		TemporaryEmploymentOfResources,

		[Description("Ошибка в данных (CRC)")]
		DataError,

		[Description("Недопустимые значения в поле данных запроса")]
		InvalidValues,

		/////////////////////// --- PMA005 --- /////////////////////

		/////////////////////// +++ МИРАН +++ /////////////////////
		[Description("Значение не стабильно")]
		ValueIsNotStable,

		[Description("Значение перегружено")]
		ValueIsOerload,

		/////////////////////// --- МИРАН --- /////////////////////
	}
}
