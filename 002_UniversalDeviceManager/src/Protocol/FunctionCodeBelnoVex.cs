namespace UniversalDeviceManager.Protocol
{
	public enum FunctionCodeBelnoVex : byte
	{
		/// <summary>
		/// These byte values go to the device unchanged. NONE = 0 is not a command.
		/// </summary>
		NONE = 0x0,

		/// <summary>
		/// Вызов
		/// </summary>
		CALL_CMD = 0x1,

		/// <summary>
		/// Зарезервировано
		/// </summary>
		START_CMD = 0x2,

		/// <summary>
		/// Переход в буферный режим
		/// </summary>
		STOP_CMD = 0x3,

		/// <summary>
		/// Зарезервировано
		/// </summary>
		END_CMD = 0x4,

		/// <summary>
		/// Номер прибора
		/// </summary>
		VDN_CMD = 0x5,

		/// <summary>
		/// Выбор следующего канала
		/// </summary>
		NEXT_CHANNEL_CMD = 0x6,

		/// <summary>
		/// Зарезервировано
		/// </summary>
		BACK_CHANNEL_CMD = 0x7,

		/// <summary>
		/// Установка указателя на архив по индексу
		/// </summary>
		ARCHIVE_SET_CMD = 0x8,

		/// <summary>
		/// Установка указателя на новый архив
		/// </summary>
		ARCHIVE_NEW_CMD = 0x9,

		/// <summary>
		/// Установка указателя на старый архив
		/// </summary>
		ARCHIVE_OLD_CMD = 0xA,

		/// <summary>
		/// Получение заголовка часового архива
		/// </summary>
		ARCHIVE_H = 0xB,

		/// <summary>
		/// Чтение суммарного архива
		/// </summary>
		ARCHIVE_CURRENT = 0xC,

		/// <summary>
		/// Текущая строка суммарного архива
		/// </summary>
		ARCHIVE_CURRENT_NEXT = 0xD,

		/// <summary>
		/// Следующая строка суммарного архива
		/// </summary>
		ARCHIVE_CURRENT_BACK = 0xE,

		/// <summary>
		/// Мгновенные данные
		/// </summary>
		MON_G = 0xF,

		/// <summary>
		/// Мгновенные данные с указанием тегов
		/// </summary>
		MON_TG = 0x10,

		/// <summary>
		/// Чтение заголовка суммарного архива
		/// </summary>
		VDC_READ = 0x11,

		/// <summary>
		/// Время
		/// </summary>
		TIME_READ = 0x12,

		/// <summary>
		/// Дата
		/// </summary>
		DATE_READ = 0x13,

		/// <summary>
		/// Версия прошивки
		/// </summary>
		VER_READ = 0x14,

		/// <summary>
		/// Значение канала
		/// </summary>
		MON_C = 0x15,

		/// <summary>
		/// Значение канала с тегами
		/// </summary>
		MON_TC = 0x16,
	}
}
