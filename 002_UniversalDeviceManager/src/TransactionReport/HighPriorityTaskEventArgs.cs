using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager.TransactionReport
{
    /// <summary>
    /// Аргументы отчета о высокоприоритетной задаче
    /// </summary>
    public class HighPriorityTaskEventArgs
    {
        /// <summary> Целевое устройство </summary>
        public readonly SlaveDevice Target;
        /// <summary> Результат транзакции </summary>
        public readonly TransactionResult TrResult;
        /// <summary> Признак завершения транзакции без ошибок </summary>
        public readonly bool IsSuccessfully;

        /// <summary>
        /// The task is kept private and exposed only through the typed accessors below.
        /// </summary>
        private readonly HighPriorityTask _priorityTask;

        /// <summary>
        /// Аргументы транзакции о высокоприоритетной задаче 
        /// </summary>
        /// <param name="target"> Целевое устройство </param>
        /// <param name="priorityTask"> ВП задача </param>
        /// <param name="trResult"> Результат транзакции </param>
        public HighPriorityTaskEventArgs(SlaveDevice target, HighPriorityTask priorityTask, TransactionResult trResult)
        {
            Target = target;
            TrResult = trResult;
            // Success means only TransactionResult.Done.
            IsSuccessfully = trResult == TransactionResult.Done;
            _priorityTask = priorityTask;
        }

        /// <summary>
        /// Высокоприоритетная задача заданного типа
        /// </summary>
        public TTask GetTask<TTask>() where TTask: HighPriorityTask
        {
            // Returns null when the task is not of the requested type, so callers should check
            // IsType first or test for null.
            return _priorityTask as TTask;
        }

        /// <summary>
        /// Является ли задача заданного типа
        /// </summary>
        public bool IsType<TTask>() where TTask : HighPriorityTask
        {
            return _priorityTask is TTask;
        }
    }
}
