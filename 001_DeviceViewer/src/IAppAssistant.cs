using DeviceViewer.Models;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace DeviceViewer
{
    /// <summary>
    /// Shared application services: the current device, the message log, and the IoT password.
    /// </summary>
    public interface IAppAssistant
    {
        /// <summary>
        /// Устройство передаваемые по сати, мигут быть разные
        /// </summary>
        UniversalDeviceManager.Devices.SlaveDevice Device { get; }
        /// <summary>
        /// использую сообщения для передачи сообщений о процессе
        /// </summary>
        /// <param name="message"></param>
        /// <param name="status"></param>
        void SendMessageToLog(string message, DeviceFlashStatus status);
        /// <summary>
        /// Пароль для мобильных устройств и бэка
        /// </summary>
        [Reactive]
        string PasswordIot { get; set; }
    }
}
