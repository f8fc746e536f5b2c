/*
 * Reads daily or monthly energy records from a single-phase Mercury meter, newest first. Each
 * request carries the archive model's mask, a block number chosen by PeriodType, and the date to
 * read, starting at DateEnd. Each CRC-checked answer becomes one record in ArchiveDataBlock. The
 * date of the next request is set one day or one month before that record's date. The task
 * finishes once that next date falls before DateStart.
 */
using System;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Protocol;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Задача для чтения накопления энергии в однофазных счетчиках Меркурий (дневные, месячные)
    /// </summary>
    public class MercuryOnePhaseEnergyArchiveTask : HighPriorityTask
    {
        /// <summary>
        /// Shared with the caller; parsed records are added to its ArchiveDataBlock.
        /// </summary>
        private ArchiveArgForTask _archiveModel;
        /// <summary>
        /// Date of the record to request next. It starts at DateEnd and is then derived from each
        /// answer's record date, not from the previous request.
        /// </summary>
        private DateTime _dateTimeOffset;
        private readonly byte _blockNumberN48 = 0x00;

        public MercuryOnePhaseEnergyArchiveTask(MercuryOnePhaseDevice taskSource, ArchiveArgForTask archiveModel,
            TaskProgress taskProgress = null)
            : base(taskSource, taskProgress, default)
        {
            _archiveModel = archiveModel;
            _dateTimeOffset = _archiveModel.DateEnd;
            // Day selects block 0x00 and Monthly selects 0x01. Any other PeriodType keeps 0x00,
            // and ProcessAnswer then returns ProtocolError after the first record is stored.
            if (_archiveModel.PeriodType == VariablePeriodType.Day)
            {
                _blockNumberN48 = 0x00;
            }
            else if (_archiveModel.PeriodType == VariablePeriodType.Monthly)
            {
                _blockNumberN48 = 0x01;
            }
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS,
            out int firstAnswerBlockSize)
        {
            trNumber = 1;
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();
            var packetData = ProtocolMercuryOnePhaseUtilits.MakePacetArchive(uint.Parse(DeviceSource.SerialNumber),
                (byte) _archiveModel.Mask, _blockNumberN48, _dateTimeOffset);
            Buffer.BlockCopy(packetData, 0, sndBuf, 0,packetData.Length);
            return packetData.Length;
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf,
            int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            if (receivedBytes == 0)
                return TransactionResult.NoAnswer;
            // An answer shorter than 7 bytes cannot hold the 5-byte header and the 2-byte CRC that
            // are stripped below.
            if (receivedBytes < 7)
                return TransactionResult.ProtocolException;

            var ansBuf = new byte[receivedBytes];
            Buffer.BlockCopy(rcvBuf, 0, ansBuf, 0, ansBuf.Length);
            // The CRC is checked over the whole answer, including its last two bytes.
            if (!CRCHash.CheckCrc16Package(ansBuf))
                return TransactionResult.DataError;
            // The payload lies between the 5-byte header and the CRC. Example: a 20-byte answer
            // gives 13 bytes, taken from offsets 5 to 17.
            var ansPacet = new byte[receivedBytes - 7];
            Buffer.BlockCopy(rcvBuf, 5, ansPacet, 0, ansPacet.Length);
            var modelData = ProtocolMercuryOnePhaseUtilits.ParsePacetEnergy(ansPacet, _archiveModel.Variables);
            // A payload that does not parse is reported as a missing archive record rather than as
            // a protocol fault.
            if (modelData == null)
                return TransactionResult.ArchiveRecordNotPresented;

            _archiveModel.ArchiveDataBlock.Add(modelData);
            // At every 16th record, the last 16 records go to intermediate-result subscribers.
            if (_archiveModel.ArchiveDataBlock.Count % 16 == 0)
                _archiveModel.OnIntermediateResultEvent(this, _archiveModel.ArchiveDataBlock.GetRange(_archiveModel.ArchiveDataBlock.Count - 16, 16));

            if (_archiveModel.PeriodType == VariablePeriodType.Day)
                _dateTimeOffset = modelData.DateTime.AddDays(-1);
            else if (_archiveModel.PeriodType == VariablePeriodType.Monthly)
                _dateTimeOffset = modelData.DateTime.AddMonths(-1);
            else
                return TransactionResult.ProtocolError;

            // Example for Day with DateStart at 00:00 on day 10: a record from day 11 gives a next
            // date of day 10, which is not earlier, so reading continues. A record from day 10
            // gives day 9, so newTrNumber is set to 0.
            if (_archiveModel.DateStart > _dateTimeOffset)
            {
                newTrNumber = 0;
                return TransactionResult.Done;
            }

            return TransactionResult.Done;
        }


        internal override void TaskOnCompleted()
        {
            _archiveModel.OnCompletedEvent(this);
        }

        public static bool IsTaskSupported(SlaveDevice taskSource, ArchiveArgForTask archiveModel)
        {
            // Accepts every device and archive model.
            return true;
        }
    }
}
