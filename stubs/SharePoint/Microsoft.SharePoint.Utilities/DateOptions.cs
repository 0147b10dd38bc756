// Stand-in for Microsoft.SharePoint.Utilities.DateOptions, which no registry serves: the regional date settings
// of a calendar view (locale, calendar type, work days, first day of week, Hijri adjustment, time zone offset,
// selected date) and the date texts and date arithmetic it needs, done with .NET's cultures and calendars.
using System;
using System.Globalization;
using System.Linq;

namespace Microsoft.SharePoint.Utilities
{
    public partial class DateOptions
    {
        readonly CultureInfo culture;
        readonly string workDays;
        readonly TimeSpan utcOffset;

        public DateOptions(string localeId, SPCalendarType calendarType, string workDays, string firstDayOfWeek, string hijriAdjustment)
            : this(localeId, calendarType, workDays, firstDayOfWeek, hijriAdjustment, null, null) { }

        /// <param name="workDays">Seven '0'/'1' characters, Sunday first ("0111110" when null).</param>
        /// <param name="timeZone">The offset from UTC as a TimeSpan text; the machine's when null.</param>
        /// <param name="selectedDate">A date in the invariant culture; today when null.</param>
        public DateOptions(string localeId, SPCalendarType calendarType, string workDays, string firstDayOfWeek, string hijriAdjustment, string timeZone, string selectedDate)
        {
            int lcid;
            culture = int.TryParse(localeId, NumberStyles.Integer, CultureInfo.InvariantCulture, out lcid) ? new CultureInfo(lcid, false) : (CultureInfo)CultureInfo.CurrentCulture.Clone();
            CalendarType = calendarType == SPCalendarType.None ? SPCalendarType.Gregorian : calendarType;
            this.workDays = string.IsNullOrEmpty(workDays) || workDays.Length < 7 ? "0111110" : workDays;
            int day;
            FirstDayOfWeek = int.TryParse(firstDayOfWeek, NumberStyles.Integer, CultureInfo.InvariantCulture, out day) ? day % 7 : (int)culture.DateTimeFormat.FirstDayOfWeek;
            int adjust;
            HijriAdjustment = int.TryParse(hijriAdjustment, NumberStyles.Integer, CultureInfo.InvariantCulture, out adjust) ? adjust : 0;
            TimeSpan offset;
            utcOffset = TimeSpan.TryParse(timeZone ?? string.Empty, CultureInfo.InvariantCulture, out offset) ? offset : TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            Calendar = SPIntlCal.CalendarOf((int)CalendarType);
            HijriCalendar hijri = Calendar as HijriCalendar;
            if (hijri != null && HijriAdjustment >= -2 && HijriAdjustment <= 2) hijri.HijriAdjustment = HijriAdjustment;
            DateTimeFormat = (DateTimeFormatInfo)culture.DateTimeFormat.Clone();
            if (culture.OptionalCalendars.Any(c => c.GetType() == Calendar.GetType())) DateTimeFormat.Calendar = Calendar;
            DateTime selected;
            DateTime now = DateTime.UtcNow + utcOffset;
            SelectedDate = ToSimpleDate(DateTime.TryParse(selectedDate ?? string.Empty, CultureInfo.InvariantCulture, DateTimeStyles.None, out selected) ? selected : now);
            Today = ToSimpleDate(now);
        }

        public SPCalendarType CalendarType { get; }

        public int HijriAdjustment { get; }

        /// <summary>The first day of the week, 0 for Sunday.</summary>
        public int FirstDayOfWeek { get; }

        public Calendar Calendar { get; }

        public DateTimeFormatInfo DateTimeFormat { get; }

        public SimpleDate Today { get; }

        public SimpleDate SelectedDate { get; }

        public string[] DayNames { get { return DateTimeFormat.DayNames; } }

        public string AMDesignator { get { return DateTimeFormat.AMDesignator; } }

        public string PMDesignator { get { return DateTimeFormat.PMDesignator; } }

        /// <summary>The culture's short time pattern when it is a 12-hour one, else null.</summary>
        public string TimePattern12Hour
        {
            get { return DateTimeFormat.ShortTimePattern.Contains("h") ? DateTimeFormat.ShortTimePattern : null; }
        }

        SimpleDate ToSimpleDate(DateTime date)
        {
            return new SimpleDate(Calendar.GetYear(date), Calendar.GetMonth(date), Calendar.GetDayOfMonth(date), Calendar.GetEra(date));
        }

        DateTime ToDateTime(SimpleDate date)
        {
            return Calendar.ToDateTime(date.Year, date.Month, date.Day, 0, 0, 0, 0, date.Era > 0 ? date.Era : Calendar.CurrentEra);
        }

        public SimpleDate AddDays(SimpleDate date, int days) { return ToSimpleDate(Calendar.AddDays(ToDateTime(date), days)); }

        public SimpleDate AddMonths(SimpleDate date, int months) { return ToSimpleDate(Calendar.AddMonths(ToDateTime(date), months)); }

        public SimpleDate AddYears(SimpleDate date, int years) { return ToSimpleDate(Calendar.AddYears(ToDateTime(date), years)); }

        /// <summary>The date moved into the calendar's supported years.</summary>
        public SimpleDate fixYear(SimpleDate date)
        {
            int min = Calendar.GetYear(Calendar.MinSupportedDateTime);
            int max = Calendar.GetYear(Calendar.MaxSupportedDateTime);
            if (date.Year < min) date.Year = min;
            if (date.Year > max) date.Year = max;
            return date;
        }

        /// <summary>True when the day of the week (0 for Sunday) is a work day.</summary>
        public bool IsWorkDay(int dayOfWeek) { return workDays[((dayOfWeek % 7) + 7) % 7] == '1'; }

        public string GetShortDateString(SimpleDate date) { return ToDateTime(date).ToString("d", DateTimeFormat); }

        public string GetYearString(SimpleDate date) { return ToDateTime(date).ToString("yyyy", DateTimeFormat); }

        public string GetMonthYearString(SimpleDate date) { return ToDateTime(date).ToString(DateTimeFormat.YearMonthPattern, DateTimeFormat); }

        public string GetMonthDayDateString(SimpleDate date) { return ToDateTime(date).ToString(DateTimeFormat.MonthDayPattern, DateTimeFormat); }

        public string GetDowLongDateString(SimpleDate date) { return ToDateTime(date).ToString("D", DateTimeFormat); }

        public string GetDateString(SimpleDate date, string format) { return ToDateTime(date).ToString(format, DateTimeFormat); }

        public string GetTimeStringFromPattern(DateTime time, bool time24)
        {
            return time.ToString(time24 ? "HH:mm" : (TimePattern12Hour ?? "h:mm tt"), DateTimeFormat);
        }

        /// <summary>The month names of the date's year (13 for a leap year of a lunisolar calendar).</summary>
        public string[] GetMonthNames(SimpleDate date)
        {
            int months = Calendar.GetMonthsInYear(date.Year, date.Era > 0 ? date.Era : Calendar.CurrentEra);
            return DateTimeFormat.MonthNames.Take(months).ToArray();
        }

        public string[] GetMonthNamesAbbreviation(SimpleDate date)
        {
            int months = Calendar.GetMonthsInYear(date.Year, date.Era > 0 ? date.Era : Calendar.CurrentEra);
            return DateTimeFormat.AbbreviatedMonthNames.Take(months).ToArray();
        }

        public string[] GetDaysSuperShortAbbreviation() { return DateTimeFormat.ShortestDayNames; }

        /// <summary>The hour names of the 24 hours in the 12-hour clock ("12", "1", ... "11", "12", "1", ...).</summary>
        public string[] Get12Hours()
        {
            return Enumerable.Range(0, 24).Select(h => (h % 12 == 0 ? 12 : h % 12).ToString(DateTimeFormat)).ToArray();
        }

        public string GetDayChar(int day) { return day.ToString(culture); }

        public string GetDayChar(int day, SPCalendarType calendarType) { return day.ToString(culture); }
    }
}
