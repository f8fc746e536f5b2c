namespace UniversalDeviceManager.Protocol
{
	/// <summary>
	/// Типы событий журнала событий.
	/// </summary>
	public enum TypesOfEventLog : short
	{
		/// <summary>
		/// <0> Включение / выключение питания
		/// </summary>
		PowerOnOff = 0,

		/// <summary>
		/// <1> Изменение текущего времени и даты
		/// </summary>
		ChangeOfTimeAndDate = 1,

		/// <summary>
		/// <560> Коррекция времени
		/// </summary>
		TimeCorrection = 0x230,

		/// <summary>
		/// <3> Смена тарифного расписания
		/// </summary>
		TariffScheduleChange = 3,

		/// <summary>
		/// <4> Операции записи
		/// </summary>
		WriteCommands = 4,

		/// <summary>
		/// <5> Событие вскрытия крышек
		/// </summary>
		CaseOpening = 5,

		/// <summary>
		/// <6> Событие вскрытие клеммной колодки
		/// </summary>
		TerminalBlockOpening = 6,

		/// <summary>
		/// <7> Событие Превышение рекорда акт. мощности
		/// </summary>
		ExcessPower = 7,

		/// <summary>
		/// <8> Включение / выключение реле нагрузки
		/// </summary>
		TurningOnOffLoadRelay = 8,

		/// <summary>
		/// <9> Событие провала напряжения
		/// </summary>
		VoltageDip = 9,

		/// <summary>
		/// <10> Событие выброса напряжения
		/// </summary>
		Overvoltage = 10,

		/// <summary>
		/// <11> Событие превышение значения отклонения частоты
		/// </summary>
		FrequencyDeviation = 11,

		/// <summary>
		/// <12> Событие превышение значения отклонения напряжения
		/// </summary>
		VoltageDeviation = 12,

		/// <summary>
		/// <3424> Предельные растройки напряжений
		/// </summary>
		PeakVoltages = 0xD60,

		/// <summary>
		/// <32> Нажатие кнопки и выполнение доступа к порту
		/// </summary>
		RecordPortAccessButton = 32,

		/// <summary>
		/// <33> Превышение суммарной активной мощности
		/// </summary>
		ExcessActiveTotalPower = 33,

		/// <summary>
		/// <34> Предельные растройки мощности
		/// </summary>
		PeakPower = 34,
	}
}
