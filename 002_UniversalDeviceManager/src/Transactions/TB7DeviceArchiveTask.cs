/*
 * Reads a TB7 archive for a date interval into the archive argument's data block. The number of
 * records is fixed at construction by GetRecordsCount. Record i takes two steps: step 2i writes
 * the request block filled for that record's date, and step 2i+1 reads the record. Each stored
 * record is stamped with the interval date computed by GetRecordDateTime, not a date taken from
 * the answer. It holds cloned copies of the archive group's variables, because that group is read
 * again for every record.
 */
using System;
using System.Linq;
using UniversalDeviceManager.Devices;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// Чтение архива ТВ7. Для каждой записи два обращения: чётный шаг записывает блок запроса
    /// архива (G_CurrentArchiveBlock), нечётный шаг читает архивную запись (G_VariableArchive).
    /// Запись i получает дату i-го периода интервала.
    /// </summary>
    public class TB7DeviceArchiveTask : HighPriorityTask<TB7Device>
    {
        private readonly ArchiveArgForTask _archiveModel;

        /// <summary>
        /// Количество записей интервала
        /// </summary>
        private readonly int _recordsCount;

        /// <summary>
        /// Инициализация задачи чтения архива ТВ7
        /// </summary>
        /// <param name="taskSource">Устройство, осуществляющее выполнение задачи</param>
        /// <param name="archiveModel">Описание архива для опроса</param>
        /// <param name="taskProgress">Процесс выполнения задачи для канала обратного вызова</param>
        public TB7DeviceArchiveTask(TB7Device taskSource, ArchiveArgForTask archiveModel, TaskProgress taskProgress = null)
            : base(taskSource, taskProgress)
        {
            _archiveModel = archiveModel;
            // An inverted interval gives 0 records, and then the first call to
            // WriteCommandToSndBuf ends the exchange at once.
            _recordsCount = GetRecordsCount(_archiveModel.PeriodType, _archiveModel.DateStart, _archiveModel.DateEnd);
            TaskProgress?.Inizialization(_recordsCount);
        }

        protected internal override int WriteCommandToSndBuf(ref int trNumber, byte[] sndBuf, ref int maxWaitAnswerMS, out int firstAnswerBlockSize)
        {
            firstAnswerBlockSize = ProtocolData.GetPositionPackageSize();

            IsTaskCancel();

            // Two steps per record, so step 2 * count is past the last record. Returning 0 bytes
            // sends nothing.
            if (trNumber / 2 >= _recordsCount)
            {
                trNumber = 0;
                return 0;
            }

            if (trNumber % 2 == 0)
            {
                // The request block is given the record's date and the archive period type before
                // it is checked and sent.
                DeviceSource.SetValueCurrentVariableGroup(GetRecordDateTime(trNumber / 2), _archiveModel.PeriodType);

                // As in Variable.WriteGroup: a block that is not fully loaded is not sent.
                if (DeviceSource.G_CurrentArchiveBlock.Any(r => !r.IsLoaded))
                {
                    // The error is kept in LastTransactionResult, and the step is reset with
                    // nothing sent.
                    LastTransactionResult = TransactionResult.ParamMissingError;
                    trNumber = 0;
                    return 0;
                }

                return ProtocolData.MakePacetMultiWrite(DeviceSource, DeviceSource.G_CurrentArchiveBlock, sndBuf);
            }

            // Odd steps read the record for the block just written.
            return ProtocolData.MakePacketMultiRead(DeviceSource, DeviceSource.G_VariableArchive, sndBuf);
        }

        protected internal override TransactionResult ProcessAnswer(ref int newTrNumber, byte[] sndBuf, int sendedBytes, byte[] rcvBuf, int receivedBytes)
        {
            if (receivedBytes == 0)
                return TransactionResult.NoAnswer;

            IsTaskCancel();

            // An even-step answer only confirms the block write. On success the next step reads
            // the record.
            if (newTrNumber % 2 == 0)
            {
                TransactionResult writeResult = ProtocolData.ParsePacketMulti(DeviceSource.G_CurrentArchiveBlock, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
                if (writeResult != TransactionResult.Done)
                    return Return(writeResult, ref newTrNumber);

                newTrNumber++;
                return TransactionResult.Done;
            }

            TransactionResult readResult = ProtocolData.ParsePacketMulti(DeviceSource.G_VariableArchive, ref newTrNumber, sndBuf, sendedBytes, rcvBuf, receivedBytes);
            if (readResult != TransactionResult.Done)
                return Return(readResult, ref newTrNumber);

            // For example, step 5 is the read half of record 2.
            int recordIndex = newTrNumber / 2;

            // A record whose date is all zeros is absent in the device and is skipped.
            SlaveVarDateTime recordDate = DeviceSource.G_VariableArchive.OfType<SlaveVarDateTime>().FirstOrDefault();
            // The record is kept when the group has no date variable at all. When it does, an
            // all-zero date (default DateTime) drops the record.
            if (recordDate == null || recordDate.Value != default(DateTime))
            {
                ArchiveDataModel archiveData = new ArchiveDataModel();
                archiveData.DateTime = GetRecordDateTime(recordIndex);
                foreach (ASlaveVariable variable in DeviceSource.G_VariableArchive)
                {
                    // The archive group is read again for the next record, so each stored record
                    // needs its own copies of the values.
                    archiveData.Variables.Add(CloneVariable(variable));
                }

                _archiveModel.ArchiveDataBlock.Add(archiveData);

                // Every 16th stored record raises an intermediate event with the last 16.
                if (_archiveModel.ArchiveDataBlock.Count % 16 == 0)
                    _archiveModel.OnIntermediateResultEvent(this, _archiveModel.ArchiveDataBlock.GetRange(_archiveModel.ArchiveDataBlock.Count - 16, 16));
            }

            // Progress counts records processed, including those dropped for an empty date.
            TaskProgress?.Progress(recordIndex + 1);

            // After the last record, the result is Done if anything was stored, and
            // ArchiveRecordNotPresented otherwise.
            if (recordIndex + 1 >= _recordsCount)
                return Return(_archiveModel.ArchiveDataBlock.Any() ? TransactionResult.Done : TransactionResult.ArchiveRecordNotPresented, ref newTrNumber);

            newTrNumber++;
            return TransactionResult.Done;
        }

        internal override void TaskOnCompleted()
        {
            _archiveModel.OnCompletedEvent(this);
        }

        /// <summary>
        /// Дата записи по её номеру с учётом порядка чтения интервала
        /// </summary>
        private DateTime GetRecordDateTime(int recordIndex)
        {
            // When reading from end to beginning, record 0 is DateEnd and each later index is one
            // period earlier. With hourly periods and a DateEnd of 10:00, record 2 is 08:00.
            if (_archiveModel.RangeReadingOrder == ArchiveRangeReadingOrder.EndToBeginning)
                return AddPeriods(_archiveModel.PeriodType, _archiveModel.DateEnd, -recordIndex);

            return AddPeriods(_archiveModel.PeriodType, _archiveModel.DateStart, recordIndex);
        }

        private static DateTime AddPeriods(VariablePeriodType periodType, DateTime dateTime, int count)
        {
            switch (periodType)
            {
                case VariablePeriodType.HalfAnHour:
                    return dateTime.AddMinutes(30.0 * count);
                case VariablePeriodType.Hour:
                    return dateTime.AddHours(count);
                case VariablePeriodType.Day:
                    return dateTime.AddDays(count);
                case VariablePeriodType.Monthly:
                    return dateTime.AddMonths(count);
                case VariablePeriodType.Year:
                    return dateTime.AddYears(count);
                // An unknown period type adds nothing, so every record gets the base date.
                default:
                    return dateTime;
            }
        }

        /// <summary>
        /// Число периодов в интервале, включая обе границы. Для типов без шага - одна запись.
        /// </summary>
        private static int GetRecordsCount(VariablePeriodType periodType, DateTime dateStart, DateTime dateEnd)
        {
            if (dateStart > dateEnd)
                return 0;

            switch (periodType)
            {
                case VariablePeriodType.HalfAnHour:
                    // The count truncates to whole periods. From 10:00 to 11:45 it is 105 / 30 =
                    // 3.5, giving 3, plus 1 makes 4 records: 10:00, 10:30, 11:00 and 11:30.
                    return (int)((dateEnd - dateStart).TotalMinutes / 30.0) + 1;
                case VariablePeriodType.Hour:
                    return (int)(dateEnd - dateStart).TotalHours + 1;
                case VariablePeriodType.Day:
                    return (int)(dateEnd - dateStart).TotalDays + 1;
                case VariablePeriodType.Monthly:
                    // Only year and month count, not the day. November to February of the next
                    // year gives 12 + 2 - 11 + 1 = 4.
                    return (dateEnd.Year - dateStart.Year) * 12 + dateEnd.Month - dateStart.Month + 1;
                case VariablePeriodType.Year:
                    return dateEnd.Year - dateStart.Year + 1;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Копия значения для записи архива. Clone поверхностный, поэтому элементы массива
        /// копируются отдельно, иначе все записи делили бы один список элементов.
        /// </summary>
        private static ASlaveVariable CloneVariable(ASlaveVariable variable)
        {
            // Non-array variables use their own Clone.
            SlaveVarArray array = variable as SlaveVarArray;
            if (array == null)
                return variable.Clone() as ASlaveVariable;

            // The elements are cloned through this same method, so nested arrays are copied to any
            // depth. A null mask becomes 0.
            SlaveVarArray copy = new SlaveVarArray(array.Mask.GetValueOrDefault(), array.InitOptions, array.Name, array.MeasUnitStr,
                array.Select(CloneVariable).ToArray());
            // These properties are not constructor arguments, so they are copied one by one.
            copy.NameKey = array.NameKey;
            copy.UnitKey = array.UnitKey;
            copy.FunctionCodeRead = array.FunctionCodeRead;
            copy.IsLoaded = array.IsLoaded;
            return copy;
        }
    }
}
