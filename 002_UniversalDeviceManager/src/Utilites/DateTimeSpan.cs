/*
 * Holds a calendar difference between two dates as whole years, months and days plus a remainder
 * from hours down to milliseconds. CompareDates computes it by stepping forward from the earlier
 * date, not by dividing a TimeSpan.
 */
using System;

namespace UniversalDeviceManager.Utilites
{
    public struct DateTimeSpan
    {
        private readonly int _years;
        private readonly int _months;
        private readonly int _days;
        private readonly int _hours;
        private readonly int _minutes;
        private readonly int _seconds;
        private readonly int _milliseconds;

        public DateTimeSpan(int years, int months, int days, int hours, int minutes, int seconds, int milliseconds)
        {
            _years = years;
            _months = months;
            _days = days;
            _hours = hours;
            _minutes = minutes;
            _seconds = seconds;
            _milliseconds = milliseconds;
        }
        public int Years { get { return _years; } }
        public int Months { get { return _months; } }
        public int Days { get { return _days; } }
        public int Hours { get { return _hours; } }
        public int Minutes { get { return _minutes; } }
        public int Seconds { get { return _seconds; } }
        public int Milliseconds { get { return _milliseconds; } }

        /// <summary>
        /// Years folded into months, so 1 year and 3 months gives 15; days and smaller parts are
        /// left out.
        /// </summary>
        public int TootalMonths
        {
            get { return _months + Years * 12; }
        }

        enum Phase { Years, Months, Days, Done }


        /// <summary>
        /// The arguments may come in either order. Whole years are counted first, then whole
        /// months, then whole days, each time adding one more unit until the next would pass date2,
        /// so months and days follow real month lengths.
        /// </summary>
        public static DateTimeSpan CompareDates(DateTime date1, DateTime date2)
        {
            if (date2 < date1)
            {
                var sub = date1;
                date1 = date2;
                date2 = sub;
            }

            DateTime current = date1;
            int years = 0;
            int months = 0;
            int days = 0;

            Phase phase = Phase.Years;
            DateTimeSpan span = new DateTimeSpan();
            // The start day is kept because AddYears and AddMonths clamp to a month's last day,
            // and the later steps start from that clamped date.
            int officialDay = current.Day;

            while (phase != Phase.Done)
            {
                switch (phase)
                {
                    case Phase.Years:
                        if (current.AddYears(years + 1) > date2)
                        {
                            phase = Phase.Months;
                            current = current.AddYears(years);
                        }
                        else
                        {
                            years++;
                        }
                        break;
                    case Phase.Months:
                        if (current.AddMonths(months + 1) > date2)
                        {
                            phase = Phase.Days;
                            current = current.AddMonths(months);
                            // Puts back the start day lost to clamping when it fits. From 29 Feb
                            // 2024 to 10 Apr 2025, one year lands on 28 Feb 2025 and one month on
                            // 28 Mar, which is restored to 29 Mar; 12 days remain, giving 1 year,
                            // 1 month and 12 days.
                            if (current.Day < officialDay && officialDay <= DateTime.DaysInMonth(current.Year, current.Month)
                                && current.AddDays(officialDay - current.Day) <= date2)
                                current = current.AddDays(officialDay - current.Day);
                        }
                        else
                        {
                            months++;
                        }
                        break;
                    case Phase.Days:
                        if (current.AddDays(days + 1) > date2)
                        {
                            current = current.AddDays(days);
                            // The remainder is under one day, so its hour, minute, second and
                            // millisecond parts hold all of it.
                            var timespan = date2 - current;
                            span = new DateTimeSpan(years, months, days, timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
                            phase = Phase.Done;
                        }
                        else
                        {
                            days++;
                        }
                        break;
                }
            }

            return span;
        }
    }
}
