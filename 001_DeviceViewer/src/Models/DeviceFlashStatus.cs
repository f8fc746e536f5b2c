using System.ComponentModel;

namespace DeviceViewer.Models
{
    /// <summary>
    /// Log message levels; the Description text is what users see. Values are implicit from 0, so
    /// member order fixes each number.
    /// </summary>
    public enum DeviceFlashStatus
    {
        /// <summary>
        /// Информация
        /// </summary>
        [Description("Информация")]
        Info,
        /// <summary>
        /// Предупреждение
        /// </summary>
        [Description("Предупреждение")]
        Warring,
        /// <summary>
        /// Синхронизация
        /// </summary>
        [Description("Выполняется")]
        Synchronization,
        /// <summary>
        /// Успех
        /// </summary>
        [Description("Успешно")]
        Success,
        /// <summary>
        /// Ошибка
        /// </summary>
        [Description("Ошибка")]
        Error
    }
}
