using System;
using System.Threading;
using System.Threading.Tasks;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager
{
    public static class DeviceTask
    {
        /// <summary>
        /// Создает задачу c поддержкой прогресса типа: ReadListOfVariablesTask.
        /// </summary>
        /// <param name="taskSource">Источник задачи.</param>
        /// <param name="archiveModel">Модель задачи.</param>
        /// <param name="taskProgress">Компонент управления баром прогресса (если конечно он понадобится 😊).</param>
        /// <returns>Задача.</returns>
        public static HighPriorityTask CreateTaskReadingArchives(SlaveDevice taskSource, ArchiveArgForTask archiveModel, TaskProgress? taskProgress = null)
        {
            return taskSource.GetReadArchive(archiveModel, taskProgress);
        }

        /// <summary>
        /// Создает задачу типа: ReadListOfVariablesTask.
        /// </summary>
        /// <param name="slaveDevice">Конечное устройство.</param>
        /// <param name="group">Группа однотипных переменных, у них одинаковые характристики массива данных.</param>
        /// <returns>Задача.</returns>
        public static HighPriorityTask CreateTaskReadListOfVariables(SlaveDevice slaveDevice, GroupOfVariables group)
        {
            return new ReadListOfVariablesTask(slaveDevice, group);
        }

        /// <summary>
        /// Создает задачу типа: ReadListOfVariablesTask.
        /// </summary>
        /// <param name="slaveDevice">Конечное устройство.</param>
        /// <param name="group">Группа однотипных переменных, у них одинаковые характристики массива данных.</param>
        /// <returns>Задача.</returns>
        public static HighPriorityTask CreateTaskReadListOfVariables(SlaveDevice slaveDevice, GroupOfVariables group, params VariableCommandParam[] commandParams)
        {
            return new ReadListOfVariablesTask(slaveDevice, group, commandParams);
        }

        /// <summary>
        /// Создает задачу типа: WriteListOfVariablesTask.
        /// </summary>
        /// <param name="slaveDevice">Конечное устройство.</param>
        /// <param name="group">Группа однотипных переменных, у них одинаковые характристики массива данных.</param>
        /// <returns>Задача.</returns>
        public static HighPriorityTask CreateTaskWriteListOfVariables(SlaveDevice slaveDevice, GroupOfVariables group)
        {
            return new WriteListHighPriorityTask(slaveDevice, group);
        }

        /// <summary>
        /// Метод спользуется для обновления внутренной памяти устройства.
        /// </summary>
        /// <param name="device">Устройство.</param>
        /// <param name="firmwareFile">Файл прошивки.</param>
        /// <param name="password">Пароль доступа к устройству.</param>
        /// <param name="cansel">Токен отмены.</param>
        /// <returns>Результат выполнения задачи.</returns>
        public static async Task<VariableResult> UpdateFremwareAsync(BasicDevice device, byte[] firmwareFile, string password,
            TaskProgress? taskProgress = null, CancellationToken cansel = default)
        {
            // Progress, when given, is reported through taskProgress; the result pairs the
            // transaction outcome with the task's message. The task holds the token too, so a
            // cancel stops its block writes, and comes back as Cancelled.
            ZendadexUpdatingFirmwareTask deviceTask = new ZendadexUpdatingFirmwareTask(device, firmwareFile, password, taskProgress, cansel);
            try
            {
                return new VariableResult((await deviceTask.StartAsync(cansel)).TrResult, deviceTask.Message);
            }
            catch (OperationCanceledException)
            {
                return new VariableResult(TransactionResult.Cancelled, deviceTask.Message);
            }
        }
    }
}
