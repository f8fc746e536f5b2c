/*
 * Holds the data shapes for archive reading and splits an archive time range into request-sized
 * blocks. ArchiveArgForTask rounds the requested range to the archive period and keeps the group's
 * variables, read function code and mask. It collects received blocks in ArchiveDataBlock and
 * raises intermediate, completion and range-correction events through its internal On methods.
 * ArchiveSplitPeriods cuts a rounded range into periods of at most 16 period units, moving each
 * later period's start forward one unit so neighbouring periods share no boundary point.
 * ResultEModel and CorrectionRangeEModel are the payloads of those events.
 */
using System;
using System.Collections.Generic;
using UniversalDeviceManager.Groups;
using UniversalDeviceManager.Variables;

namespace UniversalDeviceManager.Transactions
{
    /// <summary>
    /// A mutable start and end pair; ArchiveSplitPeriods moves DateStart on later periods after
    /// creating them.
    /// </summary>
    public class DateTimePeriodModel
    {
        public DateTime DateStart;
        public DateTime DateEnd;

        public DateTimePeriodModel(DateTime dateStart, DateTime dateEnd)
        {
            DateStart = dateStart;
            DateEnd = dateEnd;
        }
    }

    /// <summary>
    /// One archive record: its time, its period in seconds and the values read for it; the
    /// constructor starts Variables as an empty list.
    /// </summary>
    public class ArchiveDataModel
    {
        /// <summary>
        /// Время архива
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Период архива [Секунды]
        /// </summary>
        public uint Period { get; set; } // sec

        /// <summary>
        /// Значения
        /// </summary>
        public List<ASlaveVariable> Variables { get; set; }

        /// <summary>
        /// Модель архива 
        /// </summary>
        public ArchiveDataModel()
        {
            Variables = new List<ASlaveVariable>();
        }
    }

    /// <summary>
    /// Carries the list by reference, so handlers see the same list the sender holds.
    /// </summary>
    public class ResultEModel : EventArgs
    {
        public List<ArchiveDataModel> Archives;

        public ResultEModel(List<ArchiveDataModel> archives)
        {
            this.Archives = archives;
        }
    }

    /// <summary>
    /// Pairs the range as first requested with the range it was moved to.
    /// </summary>
    public class CorrectionRangeEModel
    {
        public DateTime StartTime, EndTime;
        public DateTime NewStartTime, NewEndTime;

        public CorrectionRangeEModel(DateTime startTime, DateTime endTime, DateTime newStartTime, DateTime newEndTime)
        {
            StartTime = startTime;
            EndTime = endTime;
            NewStartTime = newStartTime;
            NewEndTime = newEndTime;
        }
    }

    /// <summary>
    /// Модель аргументов задачи чтения архива для БКТ7
    /// </summary>
    public class ArchiveArgForTask
    {
        /// <summary>
        /// Тип архива
        /// </summary>
        public VariablePeriodType PeriodType;

        /// <summary>
        /// Временной интервал
        /// </summary>
        public DateTime DateStart, DateEnd;

        /// <summary>
        /// Группа параметров
        /// </summary>
        public readonly IList<ASlaveVariable> Variables;

        /// <summary>
        /// Функция чтения группы параметров
        /// </summary>
        public readonly uint GroupFunctionCode;

        /// <summary>
        /// Контрольная сумма группы параметров
        /// </summary>
        public readonly uint Mask;

        /// <summary>
        /// Номер считываемого архива
        /// </summary>
        public readonly NumberOfArchiveTasks ArchiveNumber;

        /// <summary>
        /// Полученные блоки архива
        /// </summary>
        public List<ArchiveDataModel> ArchiveDataBlock;

        /// <summary>
        /// Порядок считывания интервала. Строго на зоростание, строго на уменьшение, сперва порлвину
        /// </summary>
        public ArchiveRangeReadingOrder RangeReadingOrder;

        /// <summary>
        /// Максимальная размерность пакета архива в сутках
        /// </summary>
        internal const short ARCHIVE_PACET_SIZE = 16;
        public event EventHandler<ResultEModel> IntermediateResultEvent;
        public event EventHandler<ResultEModel> CompletedEvent;
        public event EventHandler<CorrectionRangeEModel> CorrectionRangeEvent;

        /// <summary>
        /// Начальный интервал чтения архива
        /// </summary>
        private readonly DateTime _dateStart;
        /// <summary>
        /// Конечный интервал чтения архива
        /// </summary>
        private readonly DateTime _dateEnd;

        /// <summary>
        /// Модель аргументов задачи чтения архива
        /// </summary>
        /// <param name="periodType">Тип архива</param>
        /// <param name="dateStart">Дата начала интервала</param>
        /// <param name="dateEnd">Дата конца интервала</param>
        /// <param name="groupVariable">Параметры</param>
        public ArchiveArgForTask(VariablePeriodType periodType,
            DateTime dateStart,
            DateTime dateEnd,
            GroupOfVariables groupVariable,
            NumberOfArchiveTasks archiveNumber = NumberOfArchiveTasks.NUMBER_ARCHIVE_1)
        {
            ArchiveDataBlock = new List<ArchiveDataModel>();
            PeriodType = periodType;

            // Both ends are rounded down to the archive period, e.g. 10:47 becomes 10:30 for a
            // half-hour archive.
            DateStart = RoundDateTime(periodType, dateStart);
            DateEnd = RoundDateTime(periodType, dateEnd);

            // Private copies of the rounded range, kept apart from the public DateStart and
            // DateEnd fields that callers can change; correction events report these.
            _dateStart = DateStart;
            _dateEnd = DateEnd;

            // The group is stored by reference, so later changes to the group show through
            // Variables.
            Variables = groupVariable;
            GroupFunctionCode = groupVariable.FunctionCodeRead;
            Mask = groupVariable.Mask;

            ArchiveNumber = archiveNumber;
        }

        public ArchiveArgForTask(VariablePeriodType periodType,
            DateTime dateStart,
            DateTime dateEnd,
            NumberOfArchiveTasks archiveNumber = NumberOfArchiveTasks.NUMBER_ARCHIVE_1)
        {
            ArchiveDataBlock = new List<ArchiveDataModel>();
            PeriodType = periodType;

            DateStart = RoundDateTime(periodType, dateStart);
            DateEnd = RoundDateTime(periodType, dateEnd);

            _dateStart = DateStart;
            _dateEnd = DateEnd;

            // Without a group, the variable list is empty and the function code and mask are 0.
            Variables = new List<ASlaveVariable>();
            GroupFunctionCode = 0;
            Mask = 0;

            ArchiveNumber = archiveNumber;
        }

        public List<DateTimePeriodModel> ArchiveSplitPeriods()
        {
            // Uses the current DateStart and DateEnd, which can differ from the constructor's
            // range if a caller has changed them.
            return ArchiveSplitPeriods(this.PeriodType, this.DateStart, this.DateEnd, ARCHIVE_PACET_SIZE);
        }

        public static List<DateTimePeriodModel> ArchiveSplitPeriods(VariablePeriodType periodType, DateTime dateStart,
            DateTime dateEnd,
            short blockSize = ARCHIVE_PACET_SIZE)
        {
            var periods = new List<DateTimePeriodModel>();

            // Rounding here lets the static overload accept raw dates too.
            dateStart = RoundDateTime(periodType, dateStart);
            dateEnd = RoundDateTime(periodType, dateEnd);

            DateTime tempDateStart = dateStart, tempDateEnd;
            // Checked after rounding, so a start and end inside the same period unit pass and give
            // one period.
            if (dateStart > dateEnd)
            {
                throw new ArgumentException(
                    $"Временной интервал снятия архива {dateStart} больше чем время оканчания {dateEnd}");
            }

            int tempSize = blockSize;

            // Half-hour blocks are 16 × 30 = 480 minutes. Example: 00:00 to 12:00 gives
            // 00:00–08:00 and 08:30–12:00, with the second start moved one half hour after it was
            // added.
            if (periodType == VariablePeriodType.HalfAnHour)
            {
                var minutesSize = checked(tempSize * 30);
                var time = dateEnd.Subtract(dateStart.AddMinutes(minutesSize));
                // A range no longer than one block comes back as a single period, including one
                // where start equals end.
                if (time.TotalMinutes <= 0)
                {
                    periods.Add(new DateTimePeriodModel(dateStart, dateEnd));
                    return periods;
                }

                while ((dateEnd - tempDateStart).TotalMinutes > 0)
                {
                    var diff = checked((int)(dateEnd - tempDateStart).TotalMinutes);
                    // Only the last block can be shorter; it is cut to end exactly at dateEnd,
                    // which ends the loop.
                    if (minutesSize > diff)
                        minutesSize = diff;
                    periods.Add(new DateTimePeriodModel(tempDateStart, tempDateStart.AddMinutes(minutesSize)));
                    tempDateStart = tempDateStart.AddMinutes(minutesSize);
                    // Every period after the first starts one unit after the previous period ends,
                    // so neighbouring periods do not share their boundary point.
                    if (periods.Count > 1)
                    {
                        var per = periods[checked(periods.Count - 1)];
                        per.DateStart = per.DateStart.AddMinutes(30);
                    }
                }
            }
            else if (periodType == VariablePeriodType.Hour)
            {
                // Hour archives use 16-hour blocks in the same way.
                var time = dateEnd.Subtract(dateStart.AddHours(tempSize));
                if (time.TotalHours <= 0)
                {
                    periods.Add(new DateTimePeriodModel(dateStart, dateEnd));
                    return periods;
                }

                while ((dateEnd - tempDateStart).TotalHours > 0)
                {
                    var diff = checked((int)(dateEnd - tempDateStart).TotalHours);
                    if (tempSize > diff)
                        tempSize = diff;
                    periods.Add(new DateTimePeriodModel(tempDateStart, tempDateStart.AddHours(tempSize)));
                    tempDateStart = tempDateStart.AddHours(tempSize);

                    if (periods.Count > 1)
                    {
                        var per = periods[checked(periods.Count - 1)];
                        per.DateStart = per.DateStart.AddHours(1);
                    }
                }
            }
            else if (periodType == VariablePeriodType.Day)
            {
                // Day archives use 16-day blocks; the day count is narrowed to short under
                // checked, so a range of more than 32767 days throws OverflowException.
                var time = dateEnd.Subtract(dateStart.AddDays(tempSize));
                if (time.TotalDays <= 0)
                {
                    periods.Add(new DateTimePeriodModel(dateStart, dateEnd));
                    return periods;
                }

                while ((dateEnd - tempDateStart).TotalDays > 0)
                {
                    var diff = checked((short)(dateEnd - tempDateStart).TotalDays);
                    if (tempSize > diff)
                        tempSize = diff;
                    periods.Add(new DateTimePeriodModel(tempDateStart, tempDateStart.AddDays(tempSize)));
                    tempDateStart = tempDateStart.AddDays(tempSize);

                    if (periods.Count > 1)
                    {
                        var per = periods[checked(periods.Count - 1)];
                        per.DateStart = per.DateStart.AddDays(1);
                    }
                }
            }
            else if (periodType == VariablePeriodType.Monthly)
            {
                // Month archives use 16-month blocks. Example: January 2020 to July 2021 gives
                // January 2020–May 2021 and June 2021–July 2021.
                var time = dateEnd.Subtract(dateStart.AddMonths(tempSize));
                if (time.TotalDays <= 0)
                {
                    periods.Add(new DateTimePeriodModel(dateStart, dateEnd));
                    return periods;
                }

                while ((dateEnd - tempDateStart).TotalDays > 0)
                {
                    // The month count comes from the calendar fields; both dates are rounded to
                    // the 1st, so it is exact.
                    var diff = checked((short)((dateEnd.Year - tempDateStart.Year) * 12
                                               + dateEnd.Month - tempDateStart.Month));
                    if (tempSize > diff)
                        tempSize = diff;
                    periods.Add(new DateTimePeriodModel(tempDateStart, tempDateStart.AddMonths(tempSize)));
                    tempDateStart = tempDateStart.AddMonths(tempSize);

                    if (periods.Count > 1)
                    {
                        var per = periods[checked(periods.Count - 1)];
                        per.DateStart = per.DateStart.AddMonths(1);
                    }
                }
            }

            // Any other period type, Year included, matches no branch and returns an empty list.
            return periods;
        }

        /// <summary>
        /// Rounds down to the start of the period; the new DateTime values drop seconds and
        /// sub-second parts and have Kind Unspecified. Example: 10:12 becomes 10:00 for a half-hour
        /// archive.
        /// </summary>
        public static DateTime RoundDateTime(VariablePeriodType archiveType, DateTime date)
        {
            if (archiveType == VariablePeriodType.HalfAnHour)
            {
                if (date.Minute >= 30)
                    return new DateTime(date.Year, date.Month, date.Day, date.Hour, 30, 0);
                return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
            }

            if (archiveType == VariablePeriodType.Hour)
            {
                return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
            }

            if (archiveType == VariablePeriodType.Day)
            {
                return new DateTime(date.Year, date.Month, date.Day);
            }

            if (archiveType == VariablePeriodType.Monthly)
            {
                return new DateTime(date.Year, date.Month, 1);
            }

            if (archiveType == VariablePeriodType.Year)
            {
                return new DateTime(date.Year, 1, 1);
            }

            // Other period types come back unchanged, seconds and Kind included.
            return date;
        }

        internal void OnIntermediateResultEvent(object sender, List<ArchiveDataModel> archiveDatas)
        {
            IntermediateResultEvent?.Invoke(sender, new ResultEModel(archiveDatas));
        }

        internal void OnCorrectionRangeEvent(object sender, DateTime newStartTime, DateTime newEndTime)
        {
            // Reports the rounded range from the constructor together with the new range, whatever
            // DateStart and DateEnd hold now.
            CorrectionRangeEvent?.Invoke(sender, new CorrectionRangeEModel(this._dateStart, this._dateEnd, newStartTime, newEndTime));
        }

        internal void OnCompletedEvent(object sender)
        {
            // Passes ArchiveDataBlock itself, so handlers receive the live list of collected
            // blocks.
            CompletedEvent?.Invoke(sender, new ResultEModel(ArchiveDataBlock));
        }
    }
}
