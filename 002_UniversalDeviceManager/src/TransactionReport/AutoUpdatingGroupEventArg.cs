using System;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.TransactionReport
{
    /// <summary>
    /// Аргументы отчета о транзакции автообновляемой группы переменных
    /// </summary>
    public class AutoUpdatingGroupEventArg : EventArgs
    {
        /// <summary> Целевое устройство </summary>
        public readonly SlaveDevice Target;
        /// <summary> Результат транзакции </summary>
        public readonly TransactionResult TrResult;
        /// <summary> Обновляемая группа </summary>
        public readonly AutoUpdatingGroup UpdatingGroup;
        /// <summary> Признак завершения транзакции без ошибок </summary>
        public readonly bool IsSuccessfully;

        /// <summary>
        /// Аргументы транзакции
        /// </summary>
        /// <param name="target"> Целевое устройство </param>
        /// <param name="trResult"> Результат транзакции </param>
        /// <param name="updatingGroup"> Группа переменных, к которой относится транзакция </param>
        public AutoUpdatingGroupEventArg(SlaveDevice target, TransactionResult trResult, AutoUpdatingGroup updatingGroup)
        {
            // Group event arguments are read-only and filled once in the constructor.
            Target = target;
            TrResult = trResult;
            UpdatingGroup = updatingGroup;
            // Success means only TransactionResult.Done; every other result, including Undefined,
            // counts as a failure.
            IsSuccessfully = trResult == TransactionResult.Done;
        }

    }
}
