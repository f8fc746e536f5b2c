namespace UniversalDeviceManager
{
	using Devices;
	using Groups;
	using Transactions;

	/// <summary>
	/// Sends transaction outcomes to subscribers. Reporting can be started and stopped
	/// independently of execution.
	/// </summary>
	internal interface IReportManager
	{
		bool IsReporterEnabeled { get; }

		/// <summary>
		/// Запускает процесс уведомлений, если первостепенные задачи выполнены
		/// </summary>
		void StartReporter();

		/// <summary>
		/// Останавливает процесс уведомлений
		/// </summary>
		void StopReporter();

		void ReportTransactionUpdateGroup(
			SlaveDevice target, TransactionResult trResult, AutoUpdatingGroup trObj);

		void ReportTransaction(TransactionResult trResult, HighPriorityTask trObj);

		void ReportSequentialTransactionsCompleted(TransactionResult transaction, SequentialTransactions transactions);
	}
}
