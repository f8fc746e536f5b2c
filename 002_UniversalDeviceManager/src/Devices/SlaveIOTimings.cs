using UniversalDeviceManager.Transactions;

namespace UniversalDeviceManager.Devices
{
    /// <summary>
    /// Per-device bus timings in milliseconds, read by the transmission layer.
    /// </summary>
    public class SlaveIOTimings //Время ввода-вывода на уровне шины адресов
    {
        /// <summary>
        /// Минимальное время между отправкой и получением камбэка от устройства.
        /// </summary>
        public int MinDataTransferDelayMS = 0;

        /// <summary>
        /// Максимальное время ожидания камбэка от устройства.
        /// </summary>
        public int MaxWaitAnswerMS = 2000;

        /// <summary>
        /// Общее время до начала очередной трансмиссии в шину.
        /// </summary>
        /// Время от конца выдачи посылки и до начала новой (для ведомого) (статья 3.5.1.1 спецификации протокола Модбас);
        public int PacketToPacketIntervalMS = 100;


        /// <summary>
        /// Минимальное время ведомого на обработку запроса
        /// </summary>
        public int MinimumTimeToProcessRequestMS = 50;

        /// <summary>
        /// Таймаут при ожидании ответа (грубо говоря, в тот момент, когда не приходит ответ)
        /// </summary>
        public int ReadCharToCharTimeoutMS = 250;
    }
}
