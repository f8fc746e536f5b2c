/*
 * Reads the meter's averaged power profile backwards through its memory, one record per exchange,
 * into the archive argument's data block. WriteCommandToSndBuf and ProcessAnswer are called in
 * pairs for the same step number. Step 0 asks for the last-record information; ProcessHeaderInfo
 * then sets the fields `_address` and `_recordsLeft`, which every later step reads and moves one
 * record back. The task ends on the first record older than the interval start, an empty record,
 * or when no records remain. Collected records are handed out in batches of 16, and the full set
 * goes out through the completed event.
 */
using System;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Задача на считывание профиля мощности (усредненных показаний) меркурия М3.
    /// Шаг 0 читает информацию о последней записи, далее по одной записи из памяти счетчика,
    /// от конца интервала к началу.
    /// </summary>
    public class MercuryThreePhasePowerArchiveTask : HighPriorityTask<MercuryThreePhaseDevice>
    {
        /// <summary>
        /// Шаг записей профиля мощности в памяти счетчика, байт
        /// </summary>
        private const int RECORD_STRIDE = 0x10;
        /// <summary>
        /// Байт состояния, время и дата записи (5 байт BCD), время интегрирования
        /// </summary>
        private const int RECORD_HEADER_SIZE = 7;
        /// <summary>
        /// Записей в 64 КБ памяти профиля мощности
        /// </summary>
        private const int MAX_RECORDS_COUNT = 0x10000 / RECORD_STRIDE;

        /// <summary>
        /// This task fills the archive argument's data block, and it may move the argument's end
        /// date.
        /// </summary>
        private readonly ArchiveArgForTask _archiveModel;
        /// <summary>
        /// Information about the meter's last record, as parsed at step 0.
        /// </summary>
        private ProtocolMercuryThreePhaseUtilits.HeaderInfoLast _headerInfo;
        /// <summary>
        /// Адрес читаемой записи в памяти счетчика
        /// </summary>
        private int _address;
        /// <summary>
        /// Сколько записей осталось в памяти от текущего адреса к началу
        /// </summary>
        private int _recordsLeft;

        /// <summary>
        /// Инициализация задачи
        /// </summary>
        /// <param name="taskSource">Устройство, осуществляющее выполнение задачи</param>
        /// <param name="archiveModel">Аргументы для выполнения задачи</param>
        /// <param name="taskProgress">Процесс выполнения задачи для канала обратного вызова</param>
        public MercuryThreePhasePowerArchiveTask(MercuryThreePhaseDevice taskSource, ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
            : base(taskSource, taskProgress)
        {
            _archiveModel = archiveModel;
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS,
            out int firstAnswerBlockSize)
        {
            // The size of the first answer block comes from the protocol, the same for both kinds
            // of request.
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();

            IsTaskCancel();

            // Step 0 is the only step that uses the generic protocol read, here of the last-record
            // information variable.
            if (trNumber == 0)
            {
                var readArg = new MakeCmdReadArg()
                {
                    Device = DeviceSource,
                    Variable = DeviceSource.M_InfoLastAveragePowerRecord,
                    Param = null
                };

                return ProtocolData.MakePacketRead(readArg, sndBuf);
            }

            // Any later step reads one record at `_address`. The function code and mask come from
            // the power group, and the record size is sent as one byte.
            GroupOfVariables powerGroup = DeviceSource.G_ArchiveEnergyPowerValue;
            var profileArg = new MakePacetPowerProfileArg()
            {
                DeviceAddress = ProtocolMercuryThreePhaseUtilits.GetDeviceAddres(DeviceSource),
                FunctionCode = (byte) powerGroup.FunctionCodeRead,
                Mask = (byte) powerGroup.Mask,
                AddressInMemory = (ushort) _address,
                CountBytes = (byte) GetRecordSize()
            };

            // The Mercury helper builds the whole packet, and it is copied into the send buffer.
            // Its length is the number of bytes to send.
            var packetData = ProtocolMercuryThreePhaseUtilits.MakePacetPowerProfile(profileArg);
            Buffer.BlockCopy(packetData, 0, sndBuf, 0, packetData.Length);

            return packetData.Length;
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf,
            int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            // An empty answer is returned directly, without Return.
            if (receivedBytes == 0)
                return TransactionResult.NoAnswer;

            IsTaskCancel();

            // Step 0 answers are the last-record information, which positions the reads.
            if (newTrNumber == 0)
                return ProcessHeaderInfo(ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);

            var ansBuf = new byte[receivedBytes];
            Buffer.BlockCopy(rcvBuf, 0, ansBuf, 0, ansBuf.Length);

            if (ansBuf.Length < 2)
                return Return(TransactionResult.ProtocolError, ref newTrNumber);

            // A CRC mismatch is returned directly as DataError, leaving the step number unchanged.
            if (!CRCHash.CheckCrc16Package(ansBuf))
                return TransactionResult.DataError;

            // Ответ другой длины - байт состояния вместо записи.
            if (ansBuf.Length != GetRecordSize() + 3)
            {
                // A short answer carries a status byte at index 1. If that status decodes as Done,
                // it is still no record, so it is reported as ProtocolError.
                var statReceived = ProtocolMercuryThreePhaseUtilits.GetErrorCode(ansBuf[1]);
                return Return(statReceived == TransactionResult.Done ? TransactionResult.ProtocolError : statReceived, ref newTrNumber);
            }

            // The records parsed from the answer are the second item of the returned pair.
            var modelDatas = ProtocolMercuryThreePhaseUtilits.ParsePacetPowerProfile(ansBuf, DeviceSource.G_ArchiveEnergyPowerValue, 1).Item2;
            // Each record read uses up one of the remaining records, whether or not it falls
            // inside the interval.
            _recordsLeft--;

            // Пустая запись - память до этого адреса не заполнялась.
            var modelData = modelDatas.FirstOrDefault();
            // Reading goes backwards in time, so once a record is older than DateStart, every
            // record further back is older too.
            if (modelData == null || modelData.DateTime < _archiveModel.DateStart)
                return Return(GetCompletedResult(), ref newTrNumber);

            // Records later than DateEnd are skipped but still counted.
            if (modelData.DateTime <= _archiveModel.DateEnd)
            {
                _archiveModel.ArchiveDataBlock.Add(modelData);
                // Every 16th stored record raises an intermediate event with the last 16. At a
                // count of 32, for example, the event carries items 16 to 31.
                if (_archiveModel.ArchiveDataBlock.Count % 16 == 0)
                    _archiveModel.OnIntermediateResultEvent(this, _archiveModel.ArchiveDataBlock.GetRange(_archiveModel.ArchiveDataBlock.Count - 16, 16));

                TaskProgress?.Progress(_archiveModel.ArchiveDataBlock.Count);
            }

            // The ending result is Done when anything was collected, and ArchiveRecordNotPresented
            // when nothing was.
            if (_recordsLeft <= 0)
                return Return(GetCompletedResult(), ref newTrNumber);

            // The address wraps within the 64 KB memory, so 0x0000 steps back to 0xFFF0.
            _address = (_address - RECORD_STRIDE) & 0xFFFF;

            // Any non-zero step number selects a record read in WriteCommandToSndBuf.
            newTrNumber++;
            return TransactionResult.Done;
        }

        /// <summary>
        /// Разбор информации о последней записи и позиционирование на запись конца интервала
        /// </summary>
        private TransactionResult ProcessHeaderInfo(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            var infoLastRecord = DeviceSource.M_InfoLastAveragePowerRecord;
            var result = ProtocolData.ParsePacket(infoLastRecord, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
            if (result != TransactionResult.Done)
                return Return(result, ref newTrNumber);

            _headerInfo = ProtocolMercuryThreePhaseUtilits.GetHeaderInfoLast(infoLastRecord);
            // A zero integration period would divide by zero in the skip count below.
            if (_headerInfo == null || _headerInfo.IntegrationPeriod == 0)
                return Return(TransactionResult.ProtocolException, ref newTrNumber);

            if (_headerInfo.IsMemoryInitInProgress)
                return Return(TransactionResult.MemoryError, ref newTrNumber);

            // An interval that starts after the last record has nothing to read.
            if (_archiveModel.DateStart > _headerInfo.DateTime)
                return Return(TransactionResult.ArchiveRecordNotPresented, ref newTrNumber);

            // An end date later than the last record is clamped to it, and listeners get the
            // corrected range.
            if (_archiveModel.DateEnd > _headerInfo.DateTime)
            {
                _archiveModel.DateEnd = _headerInfo.DateTime;
                _archiveModel.OnCorrectionRangeEvent(this, _archiveModel.DateStart, _archiveModel.DateEnd);
            }

            // Записи идут подряд через период интегрирования: от последней отступаем
            // на число периодов до конца интервала.
            int skipRecords = (int) ((_headerInfo.DateTime - _archiveModel.DateEnd).TotalMinutes / _headerInfo.IntegrationPeriod);

            // When the memory has wrapped, all 4096 records (0x10000 / 0x10) exist. Otherwise
            // records run from address 0 to the last entry. For example, a last entry at 0x40 with
            // 2 skipped gives 0x40 / 16 + 1 - 2 = 3.
            if (_headerInfo.IsOverflowFlagForSliceArray)
                _recordsLeft = MAX_RECORDS_COUNT - skipRecords;
            else
                _recordsLeft = _headerInfo.AddressOfLastEntry / RECORD_STRIDE + 1 - skipRecords;

            if (_recordsLeft <= 0)
                return Return(TransactionResult.ArchiveRecordNotPresented, ref newTrNumber);

            // With those numbers the first read is at 0x40 - 2 * 0x10 = 0x20. A negative result
            // wraps into the top of memory.
            _address = (_headerInfo.AddressOfLastEntry - skipRecords * RECORD_STRIDE) & 0xFFFF;

            // The progress total is the number of periods in the interval, both ends included. Two
            // hours at 30 minutes gives 5.
            TaskProgress?.Inizialization((int) ((_archiveModel.DateEnd - _archiveModel.DateStart).TotalMinutes / _headerInfo.IntegrationPeriod) + 1);

            // Step 1 switches WriteCommandToSndBuf to record reads.
            newTrNumber = 1;
            return TransactionResult.Done;
        }

        /// <summary>
        /// Размер записи профиля мощности: заголовок записи и значения группы
        /// </summary>
        private int GetRecordSize()
        {
            // The record size is the 7-byte header plus the data sizes of the power group's
            // values. It also sets the expected answer length, which is this size plus 3.
            return RECORD_HEADER_SIZE + DeviceSource.G_ArchiveEnergyPowerValue.Sum(r => r.DataSize);
        }

        private TransactionResult GetCompletedResult()
        {
            return _archiveModel.ArchiveDataBlock.Any() ? TransactionResult.Done : TransactionResult.ArchiveRecordNotPresented;
        }

        internal override void TaskOnCompleted()
        {
            _archiveModel.OnCompletedEvent(this);
        }

        /// <summary>
        /// The task takes only a Mercury three-phase device with a non-null argument, for
        /// half-hour, hourly or unset periods.
        /// </summary>
        public static bool IsTaskSupported(SlaveDevice taskSource, ArchiveArgForTask archiveModel)
        {
            return archiveModel != null &&
                   taskSource is MercuryThreePhaseDevice &&
                   (archiveModel.PeriodType == VariablePeriodType.HalfAnHour ||
                    archiveModel.PeriodType == VariablePeriodType.Hour ||
                    archiveModel.PeriodType == VariablePeriodType.None);
        }
    }
}
