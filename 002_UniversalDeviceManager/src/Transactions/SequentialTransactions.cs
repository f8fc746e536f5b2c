using System;
using System.Collections.Generic;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.TransactionReport;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Цепочка транзакций одного устройства, выполняемая планировщиком канала одна за другой
    /// </summary>
    public class SequentialTransactions
    {
        /// <summary> Целевое устройство </summary>
        public readonly SlaveDevice DeviceSource;

        /// <summary> Задачи цепочки в порядке выполнения </summary>
        public readonly List<HighPriorityTask> Tasks;

        /// <summary>
        /// Вызывается после каждой задачи; true прерывает цепочку
        /// </summary>
        public Func<List<HighPriorityTask>, HighPriorityTask, bool> IntermediateResult;

        /// <summary>
        /// Raised on the reporter thread once the chain has run, with the result of the last task
        /// that ran.
        /// </summary>
        public event EventHandler<SequentialTransactionsArgs> CompletedEvent;

        public SequentialTransactions(SlaveDevice device, params HighPriorityTask[] tasks)
        {
            DeviceSource = device;
            Tasks = new List<HighPriorityTask>(tasks);
        }

        /// <summary>
        /// Ставит цепочку в очередь канала устройства
        /// </summary>
        public int Start()
        {
            return DeviceSource.AddTransactionTask(this);
        }

        internal void OnCompletedEvent(TransactionResult result)
        {
            CompletedEvent?.Invoke(this, new SequentialTransactionsArgs(DeviceSource, Tasks, result, result == TransactionResult.Done));
        }
    }
}
