/*
 * Renders a month as an HTML table: a header row of weekday names, then two rows per week, one for
 * day numbers and one of empty item cells tagged with ISO dates. MonthlyRange works out the grid
 * before any rendering. It finds how many leading days from the previous month fill the first
 * week, rounds the total up to whole weeks, and finds the first and last grid dates. While
 * rendering, dates only advance by incrementing Day, so AdjustCurrentDate must be called with each
 * cell's week and day index to jump to the next month at the boundaries.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Publishing;
using Microsoft.SharePoint.Utilities;
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.Calendar
{
    /// <summary>
    /// Day and item cells get a weekday style class; cells outside the selected month get CssOutDay
    /// instead.
    /// </summary>
    class MonthlyCalendarRenderer : SummaryCalendarRenderer
    {
        private const string CssMonthTop = "ms-acal-month-top";
        private const string CssTableStyle = "ms-acal-month";
        private const string CssWeekSel = "ms-acal-month-weeksel";

        /// <summary>
        /// Built once in the constructor from the selected date and reused by every Render call.
        /// </summary>
        private MonthlyRange monthlyRange;
        internal MonthlyCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType)
            : base(dateOptions, alternateCalendarType)
        {
            monthlyRange = new MonthlyRange(DateOptions, DateOptions.SelectedDate);
        }

        /// <summary>
        /// The range is built from the SelectedDate property rather than DateOptions.SelectedDate,
        /// so it follows the date passed to this overload.
        /// </summary>
        internal MonthlyCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType, SimpleDate selectedDate)
            : base(dateOptions, alternateCalendarType, selectedDate)
        {
            monthlyRange = new MonthlyRange(DateOptions, SelectedDate);
        }

        internal override void Render(StringBuilder builder)
        {
            base.Render(builder);

            OpenTable(CssTableStyle, SPResource.GetString("CalendarMonthSummaryText"));

            RenderWeekDayNames();

            // startDate always holds the first date of the current week and is carried from one
            // iteration to the next.
            SimpleDate startDate = monthlyRange.StartDate;
            for (int iweek = 0; iweek < monthlyRange.WeekCount; ++iweek)
            {
                // Needed when a week begins exactly on the 1st of the selected month or of the
                // following month.
                monthlyRange.AdjustCurrentDate(ref startDate, iweek, 0);
                SimpleDate curdate = startDate;

                Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssSummaryDayRow);
                Writer.RenderBeginTag(HtmlTextWriterTag.Tr);

                // The week tab takes curdate before the inner loop adjusts it, so its date is the
                // week's first grid date.
                RenderMonthlyWeekTab(ref curdate);
                for (int iday = 0; iday < 7; ++iday)
                {
                    monthlyRange.AdjustCurrentDate(ref curdate, iweek, iday);
                    RenderDayCell(ref curdate, string.Empty, string.Empty, "day");

                    curdate.Day++;
                }
                Writer.RenderEndTag();

                // The item row restarts from the week's first date and repeats the same
                // adjustments, so its cells line up with the day row above.
                curdate = startDate;
                Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssSummaryItemRow);
                Writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                for (int iday = 0; iday < 7; ++iday)
                {
                    monthlyRange.AdjustCurrentDate(ref curdate, iweek, iday);
                    RenderItemCell(ref curdate);
                    curdate.Day++;
                }
                Writer.RenderEndTag();

                // After the item loop, curdate is one past the week's last date, which becomes the
                // next week's start.
                startDate = curdate;
            }

            CloseTable();
        }

        /// <summary>
        /// Writes an empty div whose date attribute carries the cell's Gregorian date in yyyy-MM-dd
        /// form with the invariant culture.
        /// </summary>
        private void RenderItemCell(ref SimpleDate currentDateInWeek)
        {
            Writer.RenderBeginTag(HtmlTextWriterTag.Td);
            string styleClass;
            DateTime currentDateTime = ToGregorianDateTime(ref currentDateInWeek);
            if (IsOutDay(ref currentDateInWeek))
            {
                styleClass = CssOutDay;
            }
            else
            {
                styleClass = GetDayStyle(currentDateTime.DayOfWeek);
            }
            SimpleDate today = currentDateInWeek;
            Writer.AddAttribute(HtmlTextWriterAttribute.Class, styleClass);
            Writer.AddAttribute("date", ToGregorianDateTime(ref today).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));
            Writer.RenderBeginTag(HtmlTextWriterTag.Div);
            Writer.RenderEndTag();
            Writer.RenderEndTag();
        }
        /// <summary>
        /// The header cell spans both rows of the week; its tooltip covers the start date through
        /// six days later, for example "start - start+6".
        /// </summary>
        private void RenderMonthlyWeekTab(ref SimpleDate startDateInWeek)
        {
            SimpleDate startText = startDateInWeek;
            SimpleDate endText = DateOptions.AddDays(startDateInWeek, 6);
            SimpleDate startDate = startDateInWeek;

            string dateTitle = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} - {1}", DateOptions.GetMonthDayDateString(startText),
                DateOptions.GetMonthDayDateString(endText));

            Writer.AddAttribute(HtmlTextWriterAttribute.Title, dateTitle);
            Writer.AddAttribute(HtmlTextWriterAttribute.Rowspan, "2");
            Writer.AddAttribute("evtid", "week");
            Writer.AddAttribute("date", ToGregorianDateTime(ref startDate).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture));

            Writer.RenderBeginTag(HtmlTextWriterTag.Th);

            Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssWeekSel);
            Writer.RenderBeginTag(HtmlTextWriterTag.Div);
            Writer.RenderEndTag();

            Writer.RenderEndTag();
        }
        /// <summary>
        /// The first, empty header cell sits above the week-tab column.
        /// </summary>
        private void RenderWeekDayNames()
        {
            Writer.RenderBeginTag(HtmlTextWriterTag.Tr);

            Writer.RenderBeginTag(HtmlTextWriterTag.Th);
            Writer.RenderEndTag();

            SimpleDate startDate = monthlyRange.StartDate;
            for (int iday = 0; iday < 7; iday++)
            {
                monthlyRange.AdjustCurrentDate(ref startDate, 0, iday);

                string localizedShortDate = DateOptions.GetDateString(startDate, SPResource.GetString("ShortDayOfWeekFormat"));

                // The short name index is rotated by FirstDayOfWeek. With FirstDayOfWeek 1, column
                // 0 uses DayNames[1] and column 6 uses DayNames[0].
                string shortDateName = DateOptions.DayNames[(iday + DateOptions.FirstDayOfWeek) % 7];

                Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssMonthTop);
                Writer.RenderBeginTag(HtmlTextWriterTag.Th);
                Writer.RenderBeginTag(HtmlTextWriterTag.Nobr);

                RenderWeekName(localizedShortDate, shortDateName);
                Writer.RenderEndTag();
                Writer.RenderEndTag();

                startDate.Day++;
            }
            Writer.RenderEndTag();
        }

        /// <summary>
        /// Compares only the month against the selected date.
        /// </summary>
        private bool IsOutDay(ref SimpleDate currDateInWeek)
        {
            return currDateInWeek.Month != SelectedDate.Month;
        }

    }

    /// <summary>
    /// Holds the grid bounds: startDate/endDate with jdayStart/jdayEnd, plus preDays (leading
    /// days), monthDays and totalDays, which is always a multiple of 7.
    /// </summary>
    class MonthlyRange : CalendarRange
    {
        private int monthDays;
        private int preDays;
        private int totalDays;

        public MonthlyRange(DateOptions dateOpt, SimpleDate selectedDate)
            : base(dateOpt, selectedDate)
        {
            InitMonthRange();
        }

        internal int WeekCount
        {
            get { return totalDays / 7; }
        }
        /// <summary>
        /// iweek and iday give the flat cell index 7*iweek+iday. At index preDays the date becomes
        /// the 1st of the selected month. At index preDays+monthDays it becomes day 1 of endDate's
        /// month. That second index equals totalDays when there are no trailing days, so it is then
        /// never reached.
        /// </summary>
        public void AdjustCurrentDate(ref SimpleDate currentDate, int iweek, int iday)
        {
            if ((7 * iweek + iday) == preDays)
            {
                currentDate = selectedDate;
                currentDate.Day = 1;
            }
            else if ((7 * iweek + iday) == (preDays + monthDays))
            {
                currentDate = endDate;
                currentDate.Day = 1;
            }
        }

        public void InitMonthRange()
        {
            monthDays = SPIntlCal.DaysInLocalMonth(dateOptions.CalendarType, ref selectedDate, dateOptions.HijriAdjustment);

            startDate = selectedDate;
            startDate.Day = 1;

            int startJulianDay = SPIntlCal.LocalToJulianDay(dateOptions.CalendarType, ref startDate, dateOptions.HijriAdjustment);

            // Weekday number of the 1st, compared with FirstDayOfWeek on the same 0–6 scale.
            int calendarDayOfWeek = (startJulianDay + 1) % 7;
            int firstDayOfWeek = dateOptions.FirstDayOfWeek;

            preDays = 0;
            jdayStart = startJulianDay;
            if (calendarDayOfWeek != firstDayOfWeek)
            {
                // Example: the 1st has weekday 3 and FirstDayOfWeek is 5; (3-5+7)%7 gives 5
                // leading days.
                preDays = (calendarDayOfWeek - firstDayOfWeek + 7) % 7;
                jdayStart = jdayStart - preDays;
                try
                {
                    SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, jdayStart, ref startDate, dateOptions.HijriAdjustment);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // If the first grid day cannot be converted to a local date, startDate is
                    // marked with year -1.
                    startDate.Year = -1;
                }
            }

            // Rounds up to whole weeks. With 30 days and 5 leading days, 7*((30+5+6)/7) = 35, so
            // WeekCount is 5.
            totalDays = 7 * ((monthDays + preDays + 6) / 7);
            jdayEnd = jdayStart + totalDays - 1;
            // endDate starts as a copy of the selected date; the conversion then overwrites it
            // with the last grid day.
            endDate = selectedDate;
            try
            {
                SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, jdayEnd, ref endDate, dateOptions.HijriAdjustment);
            }
            catch (ArgumentOutOfRangeException)
            {
                endDate.Year = -1;
            }
        }
    }
}
