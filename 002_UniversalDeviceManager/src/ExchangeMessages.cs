namespace UniversalDeviceManager
{
	using Protocol;
	using Transactions;

	/// <summary>
	/// Метод для обработки сообщения обмена
	/// </summary>
	/// <param name="task"> Задание </param>
	/// <param name="sheduler"> Обработчик потока </param>
	/// <param name="length"> Длинна данных </param>
	/// <param name="logEventType"> Тип события протоколирования   </param>
	internal delegate void ExchangeMessage(
		HighPriorityTask task, ShedulerArgument sheduler, int length, LogEventType logEventType);
}
