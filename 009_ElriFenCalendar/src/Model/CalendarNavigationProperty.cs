using System;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.Model
{
    /// <summary>
    /// Builds the header text and the previous and next dates for the day, week and month views,
    /// using the site's regional settings.
    /// </summary>
    internal class CalendarNavigationProperty
    {
        public CalendarNavigationProperty(SPRegionalSettings regionalSettings, DateOptions dateOptions, DateOptions alternateDateOptions, SPCalendarType calendarType, SPCalendarType alternateCalendarType, string direction, CalendarViewType viewType, string selectedDate)
        {
            this.regionalSettings = regionalSettings;
            this.dateOptions = dateOptions;
            this.alternateDateOptions = alternateDateOptions;
            this.alternateCalendarType = alternateCalendarType;
            this.calendarType = calendarType;
            this.direction = direction;
            this.viewType = viewType;
            // The selected date is turned into the primary calendar's SimpleDate once here; every
            // getter works from that value.
            this.SelectedDate = CalendarUtility.ConvertToSimpleDate(selectedDate, dateOptions);
        }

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

        private SimpleDate SelectedDate
        {
            get;
            set;
        }

        public string HeaderDate
        {
            get
            {

                string strFormatLeft, strFormatRight;
                DateOptions dateOptions = this.getDateOptions();
                DateOptions alternateDateOptions = this.getAlternateDateOptions();
                // flag says whether a second, alternate-calendar date should follow in brackets;
                // it becomes false when converting to that calendar fails.
                bool flag = this.AlternateCalendarType != 0;
                bool flag2 = CalendarUtility.IsEastAsiaCalendar(dateOptions.CalendarType, (int)this.regionalSettings.LocaleId);
                bool flag3 = flag && CalendarUtility.IsEastAsiaCalendar(alternateDateOptions.CalendarType, (int)this.regionalSettings.LocaleId);
                SimpleDate sTM = SelectedDate;
                // An empty direction gets the rtl span around the alternate date; any other value
                // gets no span.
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
                // calendar. If the alternate type is the same as the primary type, sTM stays as
                // the selected date.
                if ((this.AlternateCalendarType != 0) && (this.AlternateCalendarType != this.CalendarType))
                {
                    int num;
                    try
                    {
                        num = SPIntlCal.LocalToJulianDay(dateOptions.CalendarType, ref sTM, dateOptions.HijriAdjustment);
                        SPIntlCal.JulianDayToLocal(this.AlternateCalendarType, num, ref sTM, dateOptions.HijriAdjustment, num);
                    }
                    catch (ArgumentException)
                    {
                        flag = false;
                    }
                }
                switch (this.ViewType)
                {
                    case CalendarViewType.Day:
                    case CalendarViewType.AgendaDay:
                        return SPHttpUtility.NoEncode(dateOptions.GetDowLongDateString(SelectedDate) + (flag ? (" " + strFormatLeft + "(" + alternateDateOptions.GetDowLongDateString(sTM) + ")" + strFormatRight) : ""));
                    case CalendarViewType.Week:
                    case CalendarViewType.AgendaWeek:
                        {
                            string format, formatAlternate;
                            SimpleDate sTD = SelectedDate;
                            SimpleDate sTM2 = SelectedDate;
                            int num2 = SPIntlCal.LocalToJulianDay(dateOptions.CalendarType, ref sTD, dateOptions.HijriAdjustment);
                            // Turns the Julian day into a 0 to 6 weekday number to compare with
                            // FirstDayOfWeek. For example, with num3 = 3 and first day 1, the week
                            // start moves back 2 days.
                            int num3 = (num2 + 1) % 7;
                            int firstDayOfWeek = dateOptions.FirstDayOfWeek;
                            int num4 = 0;
                            int num5 = num2;
                            if (num3 != firstDayOfWeek)
                            {
                                num4 = (((num3 - firstDayOfWeek) + 7) % 7);
                                num5 -= num4;
                            }
                            try
                            {
                                // If this conversion fails, sTD keeps the selected date, so the
                                // header shows that date as the week start.
                                SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, num5, ref sTD, dateOptions.HijriAdjustment);
                            }
                            catch { }
                            // The last day of the week is six days after its first day.
                            int j = (num5 + 7) - 1;
                            SimpleDate st = SelectedDate;
                            SimpleDate sTM4 = SelectedDate;
                            try
                            {
                                SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, j, ref st, dateOptions.HijriAdjustment);
                            }
                            catch { }
                            if (flag)
                            {
                                try
                                {
                                    SPIntlCal.JulianDayToLocal(this.AlternateCalendarType, num5, ref sTM2, dateOptions.HijriAdjustment);
                                    SPIntlCal.JulianDayToLocal(this.AlternateCalendarType, j, ref sTM4, dateOptions.HijriAdjustment);
                                }
                                catch (ArgumentException)
                                {
                                    flag = false;
                                }
                            }
                            // When the week crosses a new year, both years are shown; otherwise
                            // the year appears once.
                            bool flag4 = !(sTD.Year == st.Year);
                            // East Asian calendars put the year before the month and day.
                            if (flag2)
                            {
                                format = flag4 ? "{2} {0} - {3} {1}" : "{3} {0} - {1}";
                            }
                            else
                            {
                                format = flag4 ? "{0} {2} - {1} {3}" : "{0} - {1} {3}";
                            }
                            if (flag3)
                            {
                                formatAlternate = flag4 ? "{2} {0} - {3} {1}" : "{3} {0} - {1}";
                            }
                            else
                            {
                                formatAlternate = flag4 ? "{0} {2} - {1} {3}" : "{0} - {1} {3}";
                            }
                            return SPHttpUtility.NoEncode(string.Format(System.Globalization.CultureInfo.InvariantCulture, format, dateOptions.GetMonthDayDateString(sTD), dateOptions.GetMonthDayDateString(st), dateOptions.GetYearString(sTD), dateOptions.GetYearString(st)) + (flag ? (" " + strFormatLeft + "(" + string.Format(System.Globalization.CultureInfo.InvariantCulture, formatAlternate, alternateDateOptions.GetMonthDayDateString(sTM2), alternateDateOptions.GetMonthDayDateString(sTM4), alternateDateOptions.GetYearString(sTM2), alternateDateOptions.GetYearString(sTM4)) + ")" + strFormatRight) : ""));
                        }
                    // Month views and any other view type show the month and year.
                    default:
                        return SPHttpUtility.NoEncode(dateOptions.GetMonthYearString(SelectedDate) + (flag ? (" " + strFormatLeft + "(" + alternateDateOptions.GetMonthYearString(sTM) + ")" + strFormatRight) : ""));
                }
            }
        }

        /// <summary>
        /// The direction decides which way "next" moves: with an empty direction it moves forward,
        /// and with any other value it moves back.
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
        /// A failed date calculation returns an empty string, so callers must handle "".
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
                        // Direction is applied a second time here, so with a non-empty direction
                        // the two flips cancel and NextDate still moves forward in time.
                        dateStr = dateOptions.GetShortDateString(dateOptions.AddDays(SelectedDate, (string.IsNullOrEmpty(Direction) ? factor : (0 - factor))));
                    }
                    catch { }
                    return dateStr;
                case CalendarViewType.Week:
                    try
                    {
                        dateStr = dateOptions.GetShortDateString(dateOptions.AddDays(SelectedDate, (string.IsNullOrEmpty(Direction) ? (factor * 7) : ((0 - factor) * 7))));
                    }
                    catch { }
                    return dateStr;
                // Month and agenda views step by a whole month.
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
