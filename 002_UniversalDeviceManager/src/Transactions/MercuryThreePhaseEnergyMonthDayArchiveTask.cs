/*
 * Reads daily or monthly energy per tariff from a three-phase Mercury meter, newest first from
 * DateEnd. Each request carries the group function code, the period type, the current date and the
 * tariff. _tariff cycles from its default zero value through TARIFF_4, and after TARIFF_4 the date
 * steps back one day or one month. Answers with the same date are merged into one record in
 * ArchiveDataBlock. Reading ends when the date falls before DateStart, and IsTaskSupported accepts
 * only group function code 0x18.
 */
using System;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Задача на чтения архива меркурция М3 за день или за месяц
    /// </summary>
    public class MercuryThreePhaseEnergyMonthDayArchiveTask : HighPriorityTask
    {
        private readonly ArchiveArgForTask _archiveModel;
        /// <summary>
        /// Date of the next request. It starts at DateEnd and moves back only after the last
        /// tariff, so all tariffs of one period share it.
        /// </summary>
        private DateTime _offfsetDateTime;
        /// <summary>
        /// Starts at its default zero value; its integer value also selects the entry of
        /// _archiveModel.Variables that the answer is parsed into.
        /// </summary>
        private NumberTariffEnum _tariff;

        /// <summary>
        /// Инициализация задачи для опроса счетчика
        /// </summary>
        /// <param name="taskSource">Устройство, осуществляющее выполнение задачи</param>
        /// <param name="archiveModel">Описание архива для опроса</param>
        /// <param name="taskProgress">Процесс выполнения задачи для канала обратного вызова</param>
        public MercuryThreePhaseEnergyMonthDayArchiveTask(MercuryThreePhaseDevice taskSource,
            ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
            : base(taskSource, taskProgress, default)
        {
            _archiveModel = archiveModel;
            // По умолчанию протокол меркурий возвращает следующий блок от текущей даты и времяни
            // Этот параметр нужен для фомирования следующего запроса (позиционирования)
            _offfsetDateTime = _archiveModel.DateEnd;
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswer_MS,
            out int firstAnswerBlockSize)
        {
            trNumber = 1;
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();

            // Unlike the month-only task, the full date and the period type are passed to the
            // packet builder.
            var energyArg = new MakePacetEnergyArg
            {
                DeviceAddress = ProtocolMercuryThreePhaseUtilits.GetDeviceAddres(DeviceSource),
                FunctionCode = (byte) _archiveModel.GroupFunctionCode,
                PeriodType = _archiveModel.PeriodType,
                Time = _offfsetDateTime,
                Tariff = _tariff
            };

            var packetData = ProtocolMercuryThreePhaseUtilits.MakePacetEnergy(energyArg);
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
            // A 4-byte answer (address, status, CRC) carries the meter's status instead of data;
            // anything other than success is returned as is.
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
            // Every tariff answer for a period carries the same DateTime, so its variables are
            // appended to that period's record. A new period starts a new record, and the last 16
            // records go to intermediate-result subscribers at every 16th record. The first record
            // is added without that check.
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
                _tariff = NumberTariffEnum.TOTAL_TARIFF;
                // Day steps back one day and Monthly one month. Any other PeriodType ends with
                // ProtocolException, although the answer has already been stored.
                if (_archiveModel.PeriodType == VariablePeriodType.Day)
                    _offfsetDateTime = _offfsetDateTime.AddDays(-1);
                else if (_archiveModel.PeriodType == VariablePeriodType.Monthly)
                    _offfsetDateTime = _offfsetDateTime.AddMonths(-1);
                else
                    return TransactionResult.ProtocolException;
            }

            // Reports the exchange count before it is incremented below.
            this.TaskProgress?.Progress(newTrNumber);

            // The comparison includes the time of day. Example: DateEnd is 06:00 on day 12 and
            // DateStart is 08:00 on day 10. Days 12 and 11 are read; the next step, 06:00 on day
            // 10, is already earlier than DateStart, so newTrNumber is set to 0.
            if (_archiveModel.DateStart > _offfsetDateTime)
            {
                newTrNumber = 0;
                return TransactionResult.Done;
            }

            newTrNumber = newTrNumber + 1;
            return TransactionResult.Done;
        }

        public static bool IsTaskSupported(SlaveDevice taskSource, ArchiveArgForTask archiveModel)
        {
            // Requires a non-null model, a three-phase device, Day or Monthly period, and group
            // function code 0x18.
            if (archiveModel != null && taskSource is MercuryThreePhaseDevice)
            {
                if (archiveModel.PeriodType == VariablePeriodType.Day ||
                    archiveModel.PeriodType == VariablePeriodType.Monthly)
                {
                    return archiveModel.GroupFunctionCode == 0x18;
                }
            }

            return false;
        }

        internal override void TaskOnCompleted()
        {
            // Raises the completed event on the shared archive model, with this task as the
            // sender.
            _archiveModel.OnCompletedEvent(this);
        }
    }
}
