/*
 * Reads monthly energy per tariff from a three-phase Mercury meter, from the month of DateEnd back
 * to DateStart. _tariff starts at its default zero value and moves through TARIFF_1 to TARIFF_4.
 * After TARIFF_4 it becomes TOTAL_TARIFF and the month steps back by one. Answers for the same
 * month are merged into one record in ArchiveDataBlock. The constructor limits the range to 12
 * months and sizes the progress indicator, and newTrNumber counts the exchanges until the range is
 * covered.
 */
using System;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Utilites;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Задача на чтения архива за месяца меркурция М3
    /// </summary>
    public class MercuryThreePhaseEnergyMonthArchiveTask : HighPriorityTask
    {
        private readonly ArchiveArgForTask _archiveModel;
        /// <summary>
        /// Month of the next request. It starts at DateEnd and keeps that day and time; only the
        /// month moves back.
        /// </summary>
        private DateTime _offfsetDateTime;
        /// <summary>
        /// Selects both the tariff in the request and, by its integer value, the entry of
        /// _archiveModel.Variables that the answer is parsed into.
        /// </summary>
        private NumberTariffEnum _tariff;
        /// <summary>
        /// Number of values in the tariff enum, used as the number of requests per month when
        /// sizing the progress indicator.
        /// </summary>
        private readonly int ALL_TARIFF_COUNT = Enum.GetValues(typeof(NumberTariffEnum)).Length;

        /// <summary>
        /// Инициализация задачи для опроса счетчика
        /// </summary>
        /// <param name="taskSource">Устройство, осуществляющее выполнение задачи</param>
        /// <param name="archiveModel">Описание архива для опроса</param>
        /// <param name="taskProgress">Процесс выполнения задачи для канала обратного вызова</param>
        public MercuryThreePhaseEnergyMonthArchiveTask(MercuryThreePhaseDevice taskSource,
            ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
            : base(taskSource, taskProgress, default)
        {
            _archiveModel = archiveModel;
            // По умолчанию протокол меркурий возвращает следующий блок от текущей даты и времяни
            // Этот параметр нужен для фомирования следующего запроса (позиционирования)
            _offfsetDateTime = _archiveModel.DateEnd;
            // Ranges longer than 12 months are shortened from the old end. Example: a span of 15
            // months moves DateStart forward by 3 months and raises the range-correction event.
            var diffDate = DateTimeSpan.CompareDates(_archiveModel.DateStart, _archiveModel.DateEnd);
            // Проверка ограничина для счетчиков - не более года, иначе корректируем
            if (diffDate.TootalMonths > 12)
            {
                _archiveModel.DateStart = _archiveModel.DateStart.AddMonths(diffDate.TootalMonths - 12);
                archiveModel.OnCorrectionRangeEvent(this, _archiveModel.DateStart, _archiveModel.DateEnd);
            }

            // Корректировка индикации процесса и отображении информации о периоде
            if (TaskProgress != null)
            {
                // Recomputed after any correction, so the step count matches the range that is
                // actually read.
                diffDate = DateTimeSpan.CompareDates(_archiveModel.DateStart, _archiveModel.DateEnd);
                TaskProgress.Inizialization(diffDate.Months * ALL_TARIFF_COUNT);
            }
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS,
            out int firstAnswerBlockSize)
        {
            trNumber = 1;
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            // BitMask is 0x30 combined with the month number in the low four bits; for example,
            // month 11 gives 0x3B.
            var energyArg = new MakePacetEnergyMonthArg
            {
                DeviceAddress = ProtocolMercuryThreePhaseUtilits.GetDeviceAddres(DeviceSource),
                FunctionCode = (byte) _archiveModel.GroupFunctionCode,
                Tariff = _tariff,
                BitMask = (byte) (0x30 | (byte) _offfsetDateTime.Month)
            };

            var packetData = ProtocolMercuryThreePhaseUtilits.MakePacetEnergyMonth(energyArg);
            Buffer.BlockCopy(packetData, 0, sndBuf, 0, packetData.Length);

            return packetData.Length;
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf,
            int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            if (receivedBytes == 0)
                return TransactionResult.NoAnswer;
            if (receivedBytes < 2)
                return TransactionResult.ProtocolError;
            // Byte 1 of the answer is mapped to a status. A 4-byte answer with a non-success
            // status is returned as that status; any other answer is parsed as data.
            var statReceived = ProtocolMercuryThreePhaseUtilits.GetErrorCode(rcvBuf[1]);
            if (receivedBytes == 4 && statReceived != TransactionResult.Done)
                return statReceived;
            var ansBuf = new byte[receivedBytes];
            Buffer.BlockCopy(rcvBuf, 0, ansBuf, 0, ansBuf.Length);
            // The tariff's entry must be a SlaveVarArray; the as cast gives null otherwise.
            var modelData = ProtocolMercuryThreePhaseUtilits.ParsePacetEnergy(
                _archiveModel.Variables[(int) _tariff] as SlaveVarArray, ansBuf, _offfsetDateTime);
            if (modelData == null)
                return TransactionResult.ProtocolException;

            //Отличать блоки по дате (и получать переменные последнего блока)
            var lastAchiveDataModel = _archiveModel.ArchiveDataBlock.LastOrDefault();
            // Every tariff answer for a month carries the same DateTime, so its variables are
            // appended to that month's record. A new month starts a new record, and the last 16
            // records go to intermediate-result subscribers at every 16th record. The very first
            // record is added without that check.
            if (lastAchiveDataModel != null)
            {
                if (lastAchiveDataModel.DateTime == modelData.DateTime)
                // Добавляем переменные из блока в текущие
                {
                    lastAchiveDataModel.Variables.AddRange(modelData.Variables);
                }
                else
                {
                    _archiveModel.ArchiveDataBlock.Add(modelData);
                    if (_archiveModel.ArchiveDataBlock.Count % 16 == 0)
                        _archiveModel.OnIntermediateResultEvent(this, _archiveModel.ArchiveDataBlock.GetRange(_archiveModel.ArchiveDataBlock.Count - 16, 16));
                }
            }
            else
            {
                _archiveModel.ArchiveDataBlock.Add(modelData);
            }

            // Переключаем тарифы
            if ((byte) _tariff == 0x00)
                _tariff = NumberTariffEnum.TARIFF_1;
            else if (_tariff == NumberTariffEnum.TARIFF_1)
                _tariff = NumberTariffEnum.TARIFF_2;
            else if (_tariff == NumberTariffEnum.TARIFF_2)
                _tariff = NumberTariffEnum.TARIFF_3;
            else if (_tariff == NumberTariffEnum.TARIFF_3)
                _tariff = NumberTariffEnum.TARIFF_4;
            else if (_tariff == NumberTariffEnum.TARIFF_4)
            {
                // After TARIFF_4 the tariff cycle restarts and the request month steps back.
                _tariff = NumberTariffEnum.TOTAL_TARIFF;
                _offfsetDateTime = _offfsetDateTime.AddMonths(-1);
            }

            // Reports the exchange count before it is incremented below.
            this.TaskProgress?.Progress(newTrNumber);

            // Example: with DateStart on day 1 of month 5 and DateEnd on day 15 of month 7, months
            // 7, 6 and 5 are read. After month 5 the date becomes day 15 of month 4, which is
            // earlier than DateStart, so newTrNumber is set to 0.
            if (_archiveModel.DateStart > _offfsetDateTime)
            {
                newTrNumber = 0;
                return TransactionResult.Done;
            }

            newTrNumber = newTrNumber + 1;
            return TransactionResult.Done;
        }

        internal override void TaskOnCompleted()
        {
            _archiveModel.OnCompletedEvent(this);
        }

        public static bool IsTaskSupported(SlaveDevice taskSource, ArchiveArgForTask archiveModel)
        {
            // Only Monthly archives on three-phase devices are accepted.
            return archiveModel != null &&
                   taskSource is MercuryThreePhaseDevice &&
                   archiveModel.PeriodType == VariablePeriodType.Monthly;
        }
    }
}
