/*
 * Builds the header label and the previous and next navigation dates for a calendar view from a
 * selected date string. The constructor stores the regional settings, the primary and alternate
 * DateOptions and calendar types, the direction string and the view type, and parses the selected
 * date once. HeaderDate formats a day, week or month label in the primary calendar. When an
 * alternate calendar type is set and conversion succeeds, it appends the same label in that
 * calendar in brackets. NextDate and PreviousDate shift the selected date by a day, a week or a
 * month and return a short date string.
 */
using System;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.Model
{
    internal class CalendarNavigationProperty
    {
        /// <summary>
        /// All state is set here and only read-only results are exposed, so another date, view or
        /// direction needs a new instance.
        /// </summary>
        public CalendarNavigationProperty(SPRegionalSettings regionalSettings, DateOptions dateOptions, DateOptions alternateDateOptions, SPCalendarType calendarType, SPCalendarType alternateCalendarType, string direction, CalendarViewType viewType, string selectedDate)
        {
            this.regionalSettings = regionalSettings;
            this.dateOptions = dateOptions;
            this.alternateDateOptions = alternateDateOptions;
            this.alternateCalendarType = alternateCalendarType;
            this.calendarType = calendarType;
            this.direction = direction;
            this.viewType = viewType;
            // Parsed once with the primary DateOptions; every later computation starts from this
            // SimpleDate.
            this.SelectedDate = CalendarUtility.ConvertToSimpleDate(selectedDate, dateOptions);
        }

        /// <summary>
        /// Stored as given; of the regional settings only LocaleId is read, to decide East Asian
        /// ordering.
        /// </summary>
        private SPRegionalSettings regionalSettings;
        private SPCalendarType alternateCalendarType;
        private DateOptions alternateDateOptions;
        private SPCalendarType calendarType;
        private DateOptions dateOptions;
        private string direction;
        private CalendarViewType viewType;


        private SPCalendarType AlternateCalendarType
        {
            get
            {
                return alternateCalendarType;
            }
        }

        private SPCalendarType CalendarType
        {
            get
            {
                return calendarType;
            }
        }

        private string Direction
        {
            get
            {
                return direction;
            }
        }

        /// <summary>
        /// Only the constructor sets this, so the header and both navigation dates derive from the
        /// same date.
        /// </summary>
        private SimpleDate SelectedDate
        {
            get;
            set;
        }

        /// <summary>
        /// Each branch returns the primary-calendar label. While showAlternate is still true, it
        /// appends a space, the optional direction span and the alternate label in brackets.
        /// </summary>
        public string HeaderDate
        {
            get
            {

                string strFormatLeft, strFormatRight;
                DateOptions dateOptions = this.getDateOptions();
                DateOptions alternateDateOptions = this.getAlternateDateOptions();
                // showAlternate says whether a second, alternate-calendar date should follow in brackets;
                // it becomes false when converting to that calendar fails.
                bool showAlternate = this.AlternateCalendarType != SPCalendarType.None;
                // East Asian ordering decides whether the year comes before the month-day parts in
                // the week formats below. The alternate flag is false whenever no alternate
                // calendar is set.
                bool isEastAsia = CalendarUtility.IsEastAsiaCalendar(dateOptions.CalendarType, (int)this.regionalSettings.LocaleId);
                bool isAlternateEastAsia = showAlternate && CalendarUtility.IsEastAsiaCalendar(alternateDateOptions.CalendarType, (int)this.regionalSettings.LocaleId);
                SimpleDate alternateDate = SelectedDate;
                // With no Direction, the bracketed alternate text is wrapped in a right-to-left
                // span; with any non-empty Direction it is added without a wrapper.
                if (string.IsNullOrEmpty(Direction))
                {
                    strFormatLeft = "<span dir=\"rtl\">";
                    strFormatRight = "</span>";
                }
                else
                {
                    strFormatLeft = string.Empty;
                    strFormatRight = string.Empty;
                }
                // Goes through a Julian day number to express the selected date in the alternate
                // calendar. If the alternate type is the same as the primary type, alternateDate stays as
                // the selected date.
                if ((this.AlternateCalendarType != SPCalendarType.None) && (this.AlternateCalendarType != this.CalendarType))
                {
                    int julianDay;
                    try
                    {
                        julianDay = SPIntlCal.LocalToJulianDay(dateOptions.CalendarType, ref alternateDate, dateOptions.HijriAdjustment);
                        SPIntlCal.JulianDayToLocal(this.AlternateCalendarType, julianDay, ref alternateDate, dateOptions.HijriAdjustment, julianDay);
                    }
                    catch (ArgumentException)
                    {
                        showAlternate = false;
                    }
                }
                // Day and AgendaDay show one long date with weekday, Week and AgendaWeek show a
                // start-to-end range, and every other view type shows month and year.
                switch (this.ViewType)
                {
                    case CalendarViewType.Day:
                    case CalendarViewType.AgendaDay:
                        return SPHttpUtility.NoEncode(dateOptions.GetDowLongDateString(SelectedDate) + (showAlternate ? (" " + strFormatLeft + "(" + alternateDateOptions.GetDowLongDateString(alternateDate) + ")" + strFormatRight) : ""));
                    case CalendarViewType.Week:
                    case CalendarViewType.AgendaWeek:
                        {
                            string format, formatAlternate;
                            SimpleDate weekStart = SelectedDate;
                            SimpleDate alternateWeekStart = SelectedDate;
                            int selectedJulianDay = SPIntlCal.LocalToJulianDay(dateOptions.CalendarType, ref weekStart, dateOptions.HijriAdjustment);
                            // Turns the Julian day into a 0 to 6 weekday number to compare with
                            // FirstDayOfWeek. For example, with weekDay = 3 and first day 1, the week
                            // start moves back 2 days.
                            int weekDay = (selectedJulianDay + 1) % 7;
                            int firstDayOfWeek = dateOptions.FirstDayOfWeek;
                            int daysBack = 0;
                            int weekStartJulianDay = selectedJulianDay;
                            if (weekDay != firstDayOfWeek)
                            {
                                // Counts days back to the first day of the week, wrapping through
                                // the previous week. With weekDay 0 and FirstDayOfWeek 1, (0 - 1 +
                                // 7) % 7 = 6, so the week starts six days earlier.
                                daysBack = (((weekDay - firstDayOfWeek) + 7) % 7);
                                weekStartJulianDay -= daysBack;
                            }
                            try
                            {
                                // If this conversion fails, weekStart keeps the selected date, so the
                                // header shows that date as the week start.
                                SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, weekStartJulianDay, ref weekStart, dateOptions.HijriAdjustment);
                            }
                            catch { }
                            // The week always spans seven days, so the end is the start plus 6. If
                            // converting the end fails, weekEnd keeps the selected date.
                            int weekEndJulianDay = (weekStartJulianDay + 7) - 1;
                            SimpleDate weekEnd = SelectedDate;
                            SimpleDate alternateWeekEnd = SelectedDate;
                            try
                            {
                                SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, weekEndJulianDay, ref weekEnd, dateOptions.HijriAdjustment);
                            }
                            catch { }
                            // Both ends are converted straight from the Julian days. A failure on
                            // either end turns off the alternate text for the whole header, even
                            // when the earlier single-date conversion succeeded.
                            if (showAlternate)
                            {
                                try
                                {
                                    SPIntlCal.JulianDayToLocal(this.AlternateCalendarType, weekStartJulianDay, ref alternateWeekStart, dateOptions.HijriAdjustment);
                                    SPIntlCal.JulianDayToLocal(this.AlternateCalendarType, weekEndJulianDay, ref alternateWeekEnd, dateOptions.HijriAdjustment);
                                }
                                catch (ArgumentException)
                                {
                                    showAlternate = false;
                                }
                            }
                            // Placeholders {0} and {1} are the start and end month-day, {2} and
                            // {3} the start and end year. Within one year only the end year is
                            // shown, as in "{0} - {1} {3}"; across years both years appear, and
                            // East Asian formats put each year first. crossesYear comes from the
                            // primary dates and is reused for the alternate format.
                            bool crossesYear = !(weekStart.Year == weekEnd.Year);
                            if (isEastAsia)
                            {
                                format = crossesYear ? "{2} {0} - {3} {1}" : "{3} {0} - {1}";
                            }
                            else
                            {
                                format = crossesYear ? "{0} {2} - {1} {3}" : "{0} - {1} {3}";
                            }
                            if (isAlternateEastAsia)
                            {
                                formatAlternate = crossesYear ? "{2} {0} - {3} {1}" : "{3} {0} - {1}";
                            }
                            else
                            {
                                formatAlternate = crossesYear ? "{0} {2} - {1} {3}" : "{0} - {1} {3}";
                            }
                            // The invariant culture only fills the placeholders with already
                            // formatted strings; the month, day and year text comes from each
                            // calendar's own DateOptions.
                            return SPHttpUtility.NoEncode(string.Format(System.Globalization.CultureInfo.InvariantCulture, format, dateOptions.GetMonthDayDateString(weekStart), dateOptions.GetMonthDayDateString(weekEnd), dateOptions.GetYearString(weekStart), dateOptions.GetYearString(weekEnd)) + (showAlternate ? (" " + strFormatLeft + "(" + string.Format(System.Globalization.CultureInfo.InvariantCulture, formatAlternate, alternateDateOptions.GetMonthDayDateString(alternateWeekStart), alternateDateOptions.GetMonthDayDateString(alternateWeekEnd), alternateDateOptions.GetYearString(alternateWeekStart), alternateDateOptions.GetYearString(alternateWeekEnd)) + ")" + strFormatRight) : ""));
                        }
                    default:
                        return SPHttpUtility.NoEncode(dateOptions.GetMonthYearString(SelectedDate) + (showAlternate ? (" " + strFormatLeft + "(" + alternateDateOptions.GetMonthYearString(alternateDate) + ")" + strFormatRight) : ""));
                }
            }
        }

        /// <summary>
        /// The two Direction tests cancel out. With an empty Direction this passes true and the
        /// offset is +1. With a non-empty Direction it passes false, factor becomes -1 and is
        /// negated back to +1, so NextDate always moves forward and PreviousDate always moves back.
        /// </summary>
        public string NextDate
        {
            get
            {
                return getNavigationDate(string.IsNullOrEmpty(Direction));
            }
        }

        public string PreviousDate
        {
            get
            {
                return getNavigationDate(!string.IsNullOrEmpty(Direction));
            }
        }

        private CalendarViewType ViewType
        {
            get
            {
                return viewType;
            }
        }

        private DateOptions getAlternateDateOptions()
        {
            return alternateDateOptions;
        }

        private DateOptions getDateOptions()
        {
            return this.dateOptions;
        }

        /// <summary>
        /// Day moves by 1 day, Week by 7 days, and every other view, including AgendaDay and
        /// AgendaWeek, by 1 month, using the primary DateOptions arithmetic. If adding or
        /// formatting throws, the exception is swallowed and an empty string is returned.
        /// </summary>
        private string getNavigationDate(bool bNext)
        {
            int factor = bNext ? 1 : -1;
            DateOptions dateOptions = this.getDateOptions();
            var dateStr = string.Empty;
            switch (this.ViewType)
            {
                case CalendarViewType.Day:
                    try
                    {
                        dateStr = dateOptions.GetShortDateString(dateOptions.AddDays(SelectedDate, (string.IsNullOrEmpty(Direction) ? factor : (0 - factor))));
                    }
                    catch { }
                    return dateStr;
                case CalendarViewType.Week:
                    try
                    {
                        // For example, PreviousDate in Week view with an empty Direction gets
                        // factor -1 and adds -7 days.
                        dateStr = dateOptions.GetShortDateString(dateOptions.AddDays(SelectedDate, (string.IsNullOrEmpty(Direction) ? (factor * 7) : ((0 - factor) * 7))));
                    }
                    catch { }
                    return dateStr;
                default:
                    try
                    {
                        dateStr = dateOptions.GetShortDateString(dateOptions.AddMonths(SelectedDate, (string.IsNullOrEmpty(Direction) ? factor : (0 - factor))));
                    }
                    catch { }
                    return dateStr;
            }
        }
    }
}
