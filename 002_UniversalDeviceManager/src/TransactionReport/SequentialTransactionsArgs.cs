using System;
using System.Collections.Generic;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager.TransactionReport
{
    /// <summary>
    /// Аргументы отчета о последовательности транзакций 
    /// </summary>
    public class SequentialTransactionsArgs : EventArgs
    {
        /// <summary> Целевое устройство </summary>
        public readonly SlaveDevice Target;
        /// <summary>
        /// The list of tasks that made up the sequence is passed by reference, not copied, so later
        /// changes to it show up here.
        /// </summary>
        public readonly List<HighPriorityTask> Tasks;
        /// <summary> Результат транзакции </summary>
        public readonly TransactionResult TrResult;
        /// <summary> Признак завершения транзакции без ошибок </summary>
        public readonly bool IsSuccessfully;

        /// <summary>
        /// Аргументы сообщения последовательности транзакций  
        /// </summary>
        /// <param name="target"> Целевое устройство </param>
        /// <param name="tasks"> Список ВП задач </param>
        /// <param name="trResult"> Результат транзакции </param>
        /// <param name="isSuccessfully">Признак завершения транзакции без ошибок</param>
        public SequentialTransactionsArgs(SlaveDevice target, List<HighPriorityTask> tasks, TransactionResult trResult, bool isSuccessfully)
        {
            Target = target;
            Tasks = tasks;
            TrResult = trResult;
            // Unlike the single-task arguments, success is passed in by the caller rather than
            // derived from TrResult, so the two can disagree.
            IsSuccessfully = isSuccessfully;
        }
    }
}
