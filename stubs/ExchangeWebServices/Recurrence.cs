// Stand-in for the Exchange Web Services managed API: a series' recurrence (part 009, Calendar Rollup), with the
// dates it falls on, which the store uses to expand a series into its occurrences.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Patterns that, besides holding their settings, list the dates they fall on: CandidateDays
    /// yields every day a pattern picks from its start, and Days cuts that list at the start date,
    /// end date, occurrence count and a last day. The store uses this to expand series itself,
    /// where the library leaves that to the server.
    /// </summary>
    public abstract class Recurrence
    {
        private DateTime startDate;

        protected Recurrence(DateTime startDate)
        {
            this.startDate = startDate;
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        public DateTime? EndDate { get; set; }

        public int? NumberOfOccurrences { get; set; }

        public bool HasEnd
        {
            get { return EndDate.HasValue || NumberOfOccurrences.HasValue; }
        }

        internal abstract string PatternName { get; }

        /// <summary>The days (in order, from the start date on) that the pattern picks, without the series' end.</summary>
        internal abstract IEnumerable<DateTime> CandidateDays();

        /// <summary>The days of the series' occurrences up to the series' end and to the last day asked for.</summary>
        internal IEnumerable<DateTime> Days(DateTime lastDay)
        {
            // Example: a daily series from 3 March with NumberOfOccurrences 2 and a lastDay of 10
            // March gives 3 and 4 March.
            int count = 0;
            foreach (DateTime day in CandidateDays())
            {
                if (day < StartDate.Date)
                    continue;
                if (day > lastDay || (EndDate.HasValue && day > EndDate.Value.Date))
                    yield break;
                if (NumberOfOccurrences.HasValue && count >= NumberOfOccurrences.Value)
                    yield break;
                count++;
                yield return day;
            }
        }

        public override string ToString()
        {
            return PatternName;
        }

        private static bool Matches(DayOfTheWeek dayOfTheWeek, DateTime day)
        {
            switch (dayOfTheWeek)
            {
                case DayOfTheWeek.Day:
                    return true;
                case DayOfTheWeek.Weekday:
                    return day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday;
                case DayOfTheWeek.WeekendDay:
                    return day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday;
                default:
                    return (int)dayOfTheWeek == (int)day.DayOfWeek;
            }
        }

        private static DateTime? RelativeDay(int year, int month, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex index)
        {
            var days = Enumerable.Range(1, DateTime.DaysInMonth(year, month)).Select(d => new DateTime(year, month, d))
                .Where(d => Matches(dayOfTheWeek, d)).ToList();
            if (days.Count == 0)
                return null;
            if (index == DayOfTheWeekIndex.Last)
                return days[days.Count - 1];
            // An index past the matching days skips that month; Last takes the final match.
            return (int)index < days.Count ? days[(int)index] : (DateTime?)null;
        }

        private static DateTime? MonthDay(int year, int month, int dayOfMonth)
        {
            return dayOfMonth <= DateTime.DaysInMonth(year, month) ? new DateTime(year, month, dayOfMonth) : (DateTime?)null;
        }

        public abstract class IntervalPattern : Recurrence
        {
            protected IntervalPattern(DateTime startDate, int interval) : base(startDate)
            {
                // Intervals below 1 become 1 here, and the setter takes any value, where the
                // library throws on an interval below 1.
                Interval = Math.Max(1, interval);
            }

            public int Interval { get; set; }
        }

        public sealed class DailyPattern : IntervalPattern
        {
            public DailyPattern(DateTime startDate, int interval) : base(startDate, interval) { }

            internal override string PatternName { get { return "Daily"; } }

            internal override IEnumerable<DateTime> CandidateDays()
            {
                for (DateTime day = StartDate.Date; ; day = day.AddDays(Interval))
                    yield return day;
            }
        }

        public sealed class WeeklyPattern : IntervalPattern
        {
            private readonly DayOfTheWeekCollection daysOfTheWeek = new DayOfTheWeekCollection();

            public WeeklyPattern(DateTime startDate, int interval, params DayOfTheWeek[] daysOfTheWeek) : base(startDate, interval)
            {
                foreach (DayOfTheWeek day in daysOfTheWeek)
                    this.daysOfTheWeek.Add(day);
            }

            public DayOfTheWeekCollection DaysOfTheWeek { get { return daysOfTheWeek; } }

            internal override string PatternName { get { return "Weekly"; } }

            internal override IEnumerable<DateTime> CandidateDays()
            {
                // Weeks run Sunday to Saturday from the start's week; days before the start are
                // dropped later in Days.
                for (DateTime week = StartDate.Date.AddDays(-(int)StartDate.DayOfWeek); ; week = week.AddDays(7 * Interval))
                    for (int d = 0; d < 7; d++)
                        if (daysOfTheWeek.Any(w => Matches(w, week.AddDays(d))))
                            yield return week.AddDays(d);
            }
        }

        public sealed class MonthlyPattern : IntervalPattern
        {
            public MonthlyPattern(DateTime startDate, int interval, int dayOfMonth) : base(startDate, interval)
            {
                DayOfMonth = dayOfMonth;
            }

            public int DayOfMonth { get; set; }

            internal override string PatternName { get { return "Monthly"; } }

            internal override IEnumerable<DateTime> CandidateDays()
            {
                for (DateTime month = new DateTime(StartDate.Year, StartDate.Month, 1); ; month = month.AddMonths(Interval))
                {
                    DateTime? day = MonthDay(month.Year, month.Month, DayOfMonth);
                    if (day.HasValue)
                        yield return day.Value;
                }
            }
        }

        public sealed class RelativeMonthlyPattern : IntervalPattern
        {
            public RelativeMonthlyPattern(DateTime startDate, int interval, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex dayOfTheWeekIndex)
                : base(startDate, interval)
            {
                DayOfTheWeek = dayOfTheWeek;
                DayOfTheWeekIndex = dayOfTheWeekIndex;
            }

            public DayOfTheWeek DayOfTheWeek { get; set; }

            public DayOfTheWeekIndex DayOfTheWeekIndex { get; set; }

            internal override string PatternName { get { return "RelativeMonthly"; } }

            internal override IEnumerable<DateTime> CandidateDays()
            {
                for (DateTime month = new DateTime(StartDate.Year, StartDate.Month, 1); ; month = month.AddMonths(Interval))
                {
                    DateTime? day = RelativeDay(month.Year, month.Month, DayOfTheWeek, DayOfTheWeekIndex);
                    if (day.HasValue)
                        yield return day.Value;
                }
            }
        }

        public sealed class YearlyPattern : Recurrence
        {
            public YearlyPattern(DateTime startDate, Month month, int dayOfMonth) : base(startDate)
            {
                Month = month;
                DayOfMonth = dayOfMonth;
            }

            public Month Month { get; set; }

            public int DayOfMonth { get; set; }

            internal override string PatternName { get { return "Yearly"; } }

            internal override IEnumerable<DateTime> CandidateDays()
            {
                for (int year = StartDate.Year; year <= 9998; year++)
                {
                    DateTime? day = MonthDay(year, (int)Month, DayOfMonth);
                    if (day.HasValue)
                        yield return day.Value;
                }
            }
        }

        public sealed class RelativeYearlyPattern : Recurrence
        {
            public RelativeYearlyPattern(DateTime startDate, Month month, DayOfTheWeek dayOfTheWeek, DayOfTheWeekIndex dayOfTheWeekIndex)
                : base(startDate)
            {
                Month = month;
                DayOfTheWeek = dayOfTheWeek;
                DayOfTheWeekIndex = dayOfTheWeekIndex;
            }

            public Month Month { get; set; }

            public DayOfTheWeek DayOfTheWeek { get; set; }

            public DayOfTheWeekIndex DayOfTheWeekIndex { get; set; }

            internal override string PatternName { get { return "RelativeYearly"; } }

            internal override IEnumerable<DateTime> CandidateDays()
            {
                for (int year = StartDate.Year; year <= 9998; year++)
                {
                    DateTime? day = RelativeDay(year, (int)Month, DayOfTheWeek, DayOfTheWeekIndex);
                    if (day.HasValue)
                        yield return day.Value;
                }
            }
        }
    }

    public sealed class DayOfTheWeekCollection : IEnumerable<DayOfTheWeek>
    {
        private readonly List<DayOfTheWeek> days = new List<DayOfTheWeek>();

        public int Count { get { return days.Count; } }

        public DayOfTheWeek this[int index] { get { return days[index]; } }

        public void Add(DayOfTheWeek day)
        {
            if (!days.Contains(day))
                days.Add(day);
        }

        public bool Contains(DayOfTheWeek day)
        {
            return days.Contains(day);
        }

        public IEnumerator<DayOfTheWeek> GetEnumerator() { return days.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
