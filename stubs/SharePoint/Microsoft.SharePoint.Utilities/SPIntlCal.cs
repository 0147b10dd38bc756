// Stand-in for Microsoft.SharePoint.Utilities.SPIntlCal, which no registry serves: conversions between Julian day
// numbers and dates of SharePoint's calendar types, done with .NET's calendars.
using System;
using System.Globalization;

namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPIntlCal
    {
        const int JulianDayOfDateTimeMin = 1721426;

        /// <summary>The .NET calendar of a SharePoint calendar type (its number); Gregorian for types .NET lacks.</summary>
        internal static Calendar CalendarOf(int calendarType)
        {
            switch (calendarType)
            {
                case 3: return new JapaneseCalendar();
                case 4: return new TaiwanCalendar();
                case 5: return new KoreanCalendar();
                case 6: return new HijriCalendar();
                case 7: return new ThaiBuddhistCalendar();
                case 8: return new HebrewCalendar();
                case 9: return new GregorianCalendar(GregorianCalendarTypes.MiddleEastFrench);
                case 10: return new GregorianCalendar(GregorianCalendarTypes.Arabic);
                case 11: return new GregorianCalendar(GregorianCalendarTypes.TransliteratedEnglish);
                case 12: return new GregorianCalendar(GregorianCalendarTypes.TransliteratedFrench);
                case 14: return new KoreanLunisolarCalendar();
                case 15: return new ChineseLunisolarCalendar();
                case 23: return new UmAlQuraCalendar();
                default: return new GregorianCalendar();
            }
        }

        static Calendar CalendarOf(SPCalendarType calendarType, int hijriAdjustment)
        {
            Calendar calendar = CalendarOf((int)calendarType);
            HijriCalendar hijri = calendar as HijriCalendar;
            if (hijri != null && hijriAdjustment >= -2 && hijriAdjustment <= 2) hijri.HijriAdjustment = hijriAdjustment;
            return calendar;
        }

        static DateTime ToDateTime(Calendar calendar, SimpleDate date)
        {
            int era = date.Era > 0 ? date.Era : Calendar.CurrentEra;
            return calendar.ToDateTime(date.Year, date.Month, date.Day, 0, 0, 0, 0, era);
        }

        static int JulianDay(DateTime date) { return (int)(date.Date - DateTime.MinValue).TotalDays + JulianDayOfDateTimeMin; }

        static DateTime FromJulianDay(int julianDay) { return DateTime.MinValue.AddDays(julianDay - JulianDayOfDateTimeMin); }

        public static int LocalToJulianDay(SPCalendarType calendarType, ref SimpleDate date)
        {
            return JulianDay(ToDateTime(CalendarOf(calendarType, 0), date));
        }

        public static void JulianDayToLocal(SPCalendarType calendarType, int julianDay, ref SimpleDate date)
        {
            JulianDayToLocal(calendarType, julianDay, ref date, 0);
        }

        public static void JulianDayToLocal(SPCalendarType calendarType, int julianDay, ref SimpleDate date, int hijriAdjustment)
        {
            Calendar calendar = CalendarOf(calendarType, hijriAdjustment);
            DateTime day = FromJulianDay(julianDay);
            date = new SimpleDate(calendar.GetYear(day), calendar.GetMonth(day), calendar.GetDayOfMonth(day), calendar.GetEra(day));
        }

        /// <summary>As the four-argument form; the reference day is the day the conversion is made for (the same day here).</summary>
        public static void JulianDayToLocal(SPCalendarType calendarType, int julianDay, ref SimpleDate date, int hijriAdjustment, int referenceJulianDay)
        {
            JulianDayToLocal(calendarType, julianDay, ref date, hijriAdjustment);
        }

        public static bool IsSupportedLocalJulianDay(SPCalendarType calendarType, int julianDay)
        {
            Calendar calendar = CalendarOf((int)calendarType);
            return julianDay >= JulianDay(calendar.MinSupportedDateTime) && julianDay <= JulianDay(calendar.MaxSupportedDateTime);
        }

        public static bool IsLocalDateValid(SPCalendarType calendarType, ref SimpleDate date, int hijriAdjustment)
        {
            try
            {
                ToDateTime(CalendarOf(calendarType, hijriAdjustment), date);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public static int DaysInLocalMonth(SPCalendarType calendarType, ref SimpleDate date)
        {
            return DaysInLocalMonth(calendarType, ref date, 0);
        }

        public static int DaysInLocalMonth(SPCalendarType calendarType, ref SimpleDate date, int hijriAdjustment)
        {
            Calendar calendar = CalendarOf(calendarType, hijriAdjustment);
            return calendar.GetDaysInMonth(date.Year, date.Month, date.Era > 0 ? date.Era : Calendar.CurrentEra);
        }

        public static int MonthsInLocalYear(SPCalendarType calendarType, ref SimpleDate date)
        {
            Calendar calendar = CalendarOf((int)calendarType);
            return calendar.GetMonthsInYear(date.Year, date.Era > 0 ? date.Era : Calendar.CurrentEra);
        }

        /// <summary>The week of the year; firstWeekOfYear is 0 (week of Jan 1), 1 (first full week) or 2 (first four-day week).</summary>
        public static int GetWeekNumber(SPCalendarType calendarType, DateTime date, int firstDayOfWeek, short firstWeekOfYear)
        {
            Calendar calendar = CalendarOf((int)calendarType);
            CalendarWeekRule rule = firstWeekOfYear == 1 ? CalendarWeekRule.FirstFullWeek : firstWeekOfYear == 2 ? CalendarWeekRule.FirstFourDayWeek : CalendarWeekRule.FirstDay;
            return calendar.GetWeekOfYear(date, rule, (DayOfWeek)(firstDayOfWeek % 7));
        }

        public static int GetWeekNumber(SPCalendarType calendarType, SimpleDate date, int firstDayOfWeek, short firstWeekOfYear)
        {
            return GetWeekNumber(calendarType, ToDateTime(CalendarOf((int)calendarType), date), firstDayOfWeek, firstWeekOfYear);
        }
    }
}
