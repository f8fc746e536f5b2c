using System.Collections.Generic;
using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager.TransactionReport
{
    /// <summary>
    /// Делегат для обработчика события получения задания от менеджера, обрабатывающего задание с наивысшим приоритетом
    /// </summary>
    /// <param name="args">Аргументы события</param>
    public delegate void HighPriorityTaskEventDLG(object sender, HighPriorityTaskEventArgs args);
    /// <summary>
    /// Делегат для обработчика события получения результатов промежуточного опроса
    /// </summary>
    /// <param name="list">Список опрошенных устройств</param>
    public delegate void ArchiveIntermediateResultDLG(object sender, List<ArchiveDataModel> list );

    /// <summary>
    /// Делегат для подсписчика, обрабатывающего прибытие ответов на запросы от подписчиков, объединённых определённым ID
    /// </summary>
    /// <param name="args">Аргументы события</param>
    public delegate void UpdatingGroupDLG(object sender, AutoUpdatingGroupEventArg args);
}
