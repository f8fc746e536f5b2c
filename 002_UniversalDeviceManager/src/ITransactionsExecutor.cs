/*
 * Declares the internal operations that run scheduled work with a scheduler argument: one command,
 * a chain of transactions, time-based and automatic group updates, and a default handler; only the
 * time-based update returns a value.
 */
namespace UniversalDeviceManager
{
	using System;
	using Devices;
	using Groups;
	using Protocol;
	using Transactions;

	/// <summary>
	/// Интерфейс описывает методы, необходимые для выполнения временных заданий
	/// </summary>
	internal interface ITransactionsExecutor
	{
		void RunCommand(MasterDeviceCommand masterDeviceCommand, ShedulerArgument sheduler);

		void SequentialTransactions(ShedulerArgument sheduler, SequentialTransactions transactions);

		TimeSpan ProcessTimeUpdateGroup(
			ShedulerArgument sheduler, SlaveDevice device, TimeUpdatingGroup updatingGroup);

		void ProcessAutoUpdateGroup(
			ShedulerArgument sheduler, SlaveDevice device, AutoUpdatingGroup updatingGroup);

		void DefaultCommadHandler(ShedulerArgument sheduler);
	}
}
