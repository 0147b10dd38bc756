/*
 * Renders a seven-day week view as an HTML table. A WeeklyRange built from the selected date
 * supplies the week's dates. Render writes the base output first and then opens the table. It
 * emits a header row with an empty leading cell and one cell per day. It then writes the body rows
 * starting from the range's first Julian day and closes the table.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar
{
    internal class WeeklyCalendarRenderer : DetailCalendarRenderer
    {
        // Fields
        private WeeklyRange range;
        private const string CssWeekTop = "ms-acal-week-top";

        // Methods
        internal WeeklyCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType) : base(dateOptions, alternateCalendarType)
        {
            // Without an explicit date, the week is built around DateOptions.SelectedDate.
            this.range = new WeeklyRange(dateOptions, dateOptions.SelectedDate);
        }

        internal WeeklyCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType, SimpleDate selectedDate) : base(dateOptions, alternateCalendarType, selectedDate)
        {
            this.range = new WeeklyRange(dateOptions, selectedDate);
        }

        internal override void Render(StringBuilder builder)
        {
            base.Render(builder);
            IList weekDaysArray = this.range.WeekDaysArray;
            this.OpenTable(CssDetailTable, SPResource.GetString("CalendarWeekSummaryText", new object[0]));
            base.Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssWeekTop);
            base.Writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            base.Writer.RenderBeginTag(HtmlTextWriterTag.Th);
            base.Writer.RenderEndTag();
            for (int i = 0; i < weekDaysArray.Count; i++)
            {
                SimpleDate dateValue = (SimpleDate)weekDaysArray[i];
                string shortWeekName = this.DateOptions.GetDateString(dateValue, SPResource.GetString("ShortDayOfWeekFormat", new object[0]));
                // Rotates the day-name index by the first day of the week: with FirstDayOfWeek 1,
                // i 0 gives DayNames[1] and i 6 wraps to DayNames[0].
                string dayName = this.DateOptions.DayNames[(i + this.DateOptions.FirstDayOfWeek) % 7];
                this.RenderDayCell(ref dateValue, shortWeekName, dayName, "day");
            }
            // Closes the header row before the body rows are written.
            base.Writer.RenderEndTag();
            this.RenderBodyRows(this.range.StartJulianDay);
            this.CloseTable();
        }

        // Properties
        protected override int NumberOfDays
        {
            get
            {
                // Matches the seven days that WeeklyRange always produces.
                return 7;
            }
        }
    }
}
