/*
 * Defines the abstract date range behind a calendar view, plus factory methods that pick the range
 * type for a view. The base constructor stores only the date options and the selected date. Start
 * and end dates and their Julian day numbers keep their default values unless a derived range sets
 * them. The string overload of CreateRange gathers regional settings from the current SharePoint
 * context into DateOptions, converts the selected date with them and defers to the other overload.
 */
using System;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint;
using ElriFen.Calendar;

namespace ElriFen.Calendar
{
    internal abstract class CalendarRange
    {
        protected DateOptions dateOptions;
        protected SimpleDate startDate;
        protected SimpleDate endDate;
        protected int jdayStart;
        protected int jdayEnd;
        protected SimpleDate selectedDate;

        protected CalendarRange(DateOptions dateOptions, SimpleDate selectedDate)
        {
            this.dateOptions = dateOptions;
            this.selectedDate = selectedDate;
        }

        internal SimpleDate StartDate
        {
            get
            {
                return this.startDate;
            }
        }

        internal int StartJulianDay
        {
            get
            {
                return this.jdayStart;
            }
        }

        internal SimpleDate EndDate
        {
            get
            {
                return this.endDate;
            }
        }

        internal int EndJulianDay
        {
            get
            {
                return this.jdayEnd;
            }
        }

        internal DateOptions DateOptions
        {
            get
            {
                return this.dateOptions;
            }
        }

        internal SimpleDate SeletectedDate
        {
            get
            {
                return this.selectedDate;
            }
        }

        internal static CalendarRange CreateRange(CalendarViewType viewType, DateOptions dateOptions, SimpleDate selectedDate)
        {
            // Day and AgendaDay share DailyRange, Week and AgendaWeek share WeeklyRange, and
            // Agenda gets AgendaRange. Any other value falls to MonthlyRange.
            switch (viewType)
            {
                case CalendarViewType.Day:
                    return new DailyRange(dateOptions, selectedDate);
                case CalendarViewType.Week:
                    return new WeeklyRange(dateOptions, selectedDate);
                case CalendarViewType.Agenda:
                    return new AgendaRange(dateOptions, selectedDate);
                case CalendarViewType.AgendaWeek:
                    return new WeeklyRange(dateOptions, selectedDate);
                case CalendarViewType.AgendaDay:
                    return new DailyRange(dateOptions, selectedDate);
                default:
                    return new MonthlyRange(dateOptions, selectedDate);
            }
        }

        internal static CalendarRange CreateRange(CalendarViewType viewType, string selectedDate)
        {
            // Needs a SharePoint request context, since SPContext.Current is null outside one.
            SPRegionalSettings settings = SPContext.Current.RegionalSettings;
            SPCalendarType calendarType = (SPCalendarType)settings.CalendarType;
            // Numbers are formatted with the invariant culture, so DateOptions gets the same text
            // whatever the thread culture is.
            String localeId = settings.LocaleId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            String workDays = ElriFen.Calendar.CalendarUtility.BitsToString(settings.WorkDays, 7);
            String firstDayOfWeek = settings.FirstDayOfWeek.ToString(System.Globalization.CultureInfo.InvariantCulture);
            String hijriAdjustment = settings.AdjustHijriDays.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // The time zone is passed as the text form of its offset TimeSpan.
            String timeZone = SPUtility.GetTimeSpanFromTimeZone(settings.TimeZone).ToString();

            DateOptions dateOptions = new DateOptions(localeId, calendarType, workDays, firstDayOfWeek, hijriAdjustment, timeZone, selectedDate);
            SimpleDate simpleDate = ElriFen.Calendar.CalendarUtility.ConvertToSimpleDate(selectedDate, dateOptions);
            return CalendarRange.CreateRange(viewType, dateOptions, simpleDate);
        }
    }
}
