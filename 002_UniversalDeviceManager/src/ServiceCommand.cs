namespace UniversalDeviceManager
{
	/// <summary>
	/// Служебные команды, применяется для передачи инструкций обработчику
	/// </summary>
	internal enum ServiceCommand
	{
		/// <summary>
		/// These are instructions passed to the handler; PerformPriorityTask carries a
		/// high-priority task.
		/// </summary>
		AddDevice,
		RemoveDevice,

		/// <summary>
		/// Цепочечные транзакции, когда первая возвращает false, выполнение останавливается
		/// </summary>
		SequentialTransactions,
		PerformPriorityTask,
	}
}
