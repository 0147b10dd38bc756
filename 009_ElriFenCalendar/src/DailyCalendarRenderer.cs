/*
 * Renders a one-day calendar view. After base rendering it opens the detail table and writes a
 * header row with an empty corner cell and a centered weekday name for the selected date. It then
 * hands the Julian day to the base class to render the body rows. The Julian day is computed once
 * in the constructor, from the selected date in the configured calendar type.
 */
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;

namespace ElriFen.Calendar
{

    internal class DailyCalendarRenderer : DetailCalendarRenderer
    {
        private const string CssDayTop = "ms-acal-day-top";
        private int julianDay;

        internal DailyCalendarRenderer(DateOptions dateOptions, SPCalendarType calendarType) : base(dateOptions, calendarType)
        {
            SimpleDate selected = base.DateOptions.SelectedDate;
            this.julianDay = SPIntlCal.LocalToJulianDay(base.DateOptions.CalendarType, ref selected, base.DateOptions.HijriAdjustment);
        }

        internal DailyCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType, SimpleDate selectedDate) : base(dateOptions, alternateCalendarType, selectedDate)
        {
            this.julianDay = SPIntlCal.LocalToJulianDay(base.DateOptions.CalendarType, ref selectedDate, base.DateOptions.HijriAdjustment);
        }

        internal override void Render(StringBuilder builder)
        {
            base.Render(builder);
            base.OpenTable(CssDetailTable, SPResource.GetString("CalendarDailySummaryText", new object[0]));
            base.Writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            base.Writer.RenderBeginTag(HtmlTextWriterTag.Th);
            base.Writer.RenderEndTag();
            SimpleDate selectedDate = base.SelectedDate;
            base.Writer.AddAttribute(HtmlTextWriterAttribute.Class, "ms-acal-day-top");
            base.Writer.AddAttribute("evtid", "day");
            base.Writer.RenderBeginTag(HtmlTextWriterTag.Th);
            string dayDivStyle = base.GetDayDivStyle(ref selectedDate);
            // A null day style means the cell div gets no extra class.
            if (dayDivStyle != null)
            {
                base.Writer.AddAttribute(HtmlTextWriterAttribute.Class, dayDivStyle);
            }
            base.Writer.AddAttribute("style", "text-align:center");
            base.Writer.RenderBeginTag(HtmlTextWriterTag.Div);
            // The weekday index is (julianDay + 1) % 7. For example, julianDay 13 gives 14 % 7 =
            // 0, the first entry of DayNames.
            base.Writer.Write(base.DateOptions.DayNames[(this.julianDay + 1) % 7]);
            base.Writer.RenderEndTag();
            base.Writer.RenderEndTag();
            base.Writer.RenderEndTag();
            base.RenderBodyRows(this.julianDay);
            base.CloseTable();
        }

        /// <summary>
        /// Fixes the view span at one day for the base class.
        /// </summary>
        protected override int NumberOfDays
        {
            get
            {
                return 1;
            }
        }
    }
}
