/*
 * Provides a base for writing calendar grids as HTML into a caller's StringBuilder. Render wraps
 * the builder in an HtmlTextWriter, which the table and cell helpers then write through.
 * RenderDayCell emits one day as a td with event id and Gregorian date attributes, containing a
 * div marked for today. Inside it go the day number, an optional alternate-calendar day and both
 * week names. Conversions between the site calendar and Gregorian or the alternate calendar go
 * through SPIntlCal Julian day numbers.
 */
using System.Globalization;
using System.IO;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint;
using System;
using System.Text;
using ElriFen.Calendar;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar
{
    internal class CalendarRenderer
    {
        protected const string CssOutDay = "ms-acal-outday";
        private const string CssTodayDate = "ms-acal-today";
        private HtmlTextWriter writer;

        /// <summary>
        /// Leaves SelectedDate at its default; use the other constructor when a selected date is
        /// needed.
        /// </summary>
        internal CalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType)
        {
            this.DateOptions = dateOptions;
            this.AlternateCalendarType = alternateCalendarType;
        }

        internal CalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType, SimpleDate selectedDate)
        {
            this.DateOptions = dateOptions;
            this.AlternateCalendarType = alternateCalendarType;
            this.SelectedDate = selectedDate;
        }

        internal bool UseShortWeekName
        {
            get;
            set;
        }

        internal bool V3UI
        {
            get;
            set;
        }

        internal bool CanUserCreateItem
        {
            get;
            set;
        }

        protected SPCalendarType AlternateCalendarType
        {
            get;
            set;
        }

        protected DateOptions DateOptions
        {
            get;
            set;
        }

        protected SimpleDate SelectedDate
        {
            get;
            set;
        }

        protected HtmlTextWriter Writer
        {
            get
            {
                return this.writer;
            }
        }


        /// <summary>
        /// Overrides should call this first: the writer field is null until it runs, so the helpers
        /// would throw before it. Each call replaces the writer.
        /// </summary>
        internal virtual void Render(StringBuilder builder)
        {
            this.writer = new HtmlTextWriter(new StringWriter(builder, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Attributes are queued before RenderBeginTag because HtmlTextWriter attaches pending
        /// attributes to the next opened tag. CloseTable must follow to close the table.
        /// </summary>
        protected void OpenTable(string className, string description)
        {
            this.writer.AddAttribute(HtmlTextWriterAttribute.Class, className);
            this.writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            this.writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            this.writer.AddAttribute(HtmlTextWriterAttribute.Width, "100%");
            this.writer.AddAttribute("summary", description);
            this.writer.RenderBeginTag(HtmlTextWriterTag.Table);
        }

        protected void CloseTable()
        {
            this.writer.RenderEndTag();
        }

        /// <summary>
        /// Queues the td attributes, then opens td, div and nobr in that order and closes all three
        /// with three RenderEndTag calls, keeping tags balanced. When an alternate calendar
        /// applies, the day number is followed by text such as " (12)", then a space and the
        /// week-name spans. The date attribute carries the Gregorian yyyy-MM-dd form.
        /// </summary>
        protected void RenderDayCell(ref SimpleDate currentDateInWeek, string shortWeekName, string longWeekName, string dayEventId)
        {
            string altDateStr = string.Empty;
            // Alternate day text is added only when an alternate calendar is set and differs from
            // the site calendar.
            if (this.AlternateCalendarType != SPCalendarType.None && this.AlternateCalendarType != this.DateOptions.CalendarType)
            {
                altDateStr = GetAltCalendarDate(ref currentDateInWeek);
            }
            // GetDayCellStyle is virtual so derived renderers can set a cell class; null adds no
            // class attribute.
            if (this.GetDayCellStyle(ref currentDateInWeek) != null)
            {
                this.writer.AddAttribute(HtmlTextWriterAttribute.Class, this.GetDayCellStyle(ref currentDateInWeek));
            }
            SimpleDate currentDateForOpenItem = currentDateInWeek;
            this.writer.AddAttribute("evtid", dayEventId);
            this.writer.AddAttribute("date", this.ToGregorianDateTime(ref currentDateForOpenItem).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            //Render calendar day cell: <td>
            this.writer.RenderBeginTag(HtmlTextWriterTag.Td);
            string dayDivStyle = this.GetDayDivStyle(ref currentDateInWeek);
            if (dayDivStyle != null)
            {
                this.writer.AddAttribute(HtmlTextWriterAttribute.Class, dayDivStyle);
            }
            //Render calendar day div: <div>
            this.writer.RenderBeginTag(HtmlTextWriterTag.Div);
            this.writer.RenderBeginTag(HtmlTextWriterTag.Nobr);
            //Render day number
            this.writer.Write(this.DateOptions.GetDayChar(currentDateInWeek.Day));
            this.writer.Write(altDateStr);
            this.writer.Write(" ");
            //Render weekly name
            this.RenderWeekName(shortWeekName, longWeekName);

            this.writer.RenderEndTag();
            //Render calendar day div end: </div>
            this.writer.RenderEndTag();
            //Render calendar day cell end: </td>
            this.writer.RenderEndTag();
        }

        /// <summary>
        /// Each non-empty name gets its own span. The one not chosen by UseShortWeekName is hidden
        /// with display:none, so both are in the markup and only the chosen one shows.
        /// </summary>
        protected void RenderWeekName(string shortWeekName, string longWeekName)
        {
            if (!string.IsNullOrEmpty(longWeekName))
            {
                if (this.UseShortWeekName)
                {
                    this.writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                }
                this.writer.RenderBeginTag(HtmlTextWriterTag.Span);
                this.writer.Write(longWeekName);
                this.writer.RenderEndTag();
            }
            if (!string.IsNullOrEmpty(shortWeekName))
            {
                if (!this.UseShortWeekName)
                {
                    this.writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                }
                this.writer.RenderBeginTag(HtmlTextWriterTag.Span);
                this.writer.Write(shortWeekName);
                this.writer.RenderEndTag();
            }
        }

        /// <summary>
        /// A non-Gregorian date goes from local to a Julian day and on to Gregorian; a Gregorian
        /// date is used as it is.
        /// </summary>
        protected DateTime ToGregorianDateTime(ref SimpleDate date)
        {
            if (SPCalendarType.Gregorian != this.DateOptions.CalendarType)
            {
                int julianDay = SPIntlCal.LocalToJulianDay(this.DateOptions.CalendarType, ref date);
                SimpleDate gregorianDate = new SimpleDate();
                SPIntlCal.JulianDayToLocal(SPCalendarType.Gregorian, julianDay, ref gregorianDate);
                return new DateTime(gregorianDate.Year, gregorianDate.Month, gregorianDate.Day);
            }
            return new DateTime(date.Year, date.Month, date.Day);
        }

        /// <summary>
        /// Converts the date in place. An ArgumentOutOfRangeException from SPIntlCal is swallowed
        /// and the method returns normally.
        /// </summary>
        protected void LocalToGregorianDate(ref SimpleDate date)
        {
            if (SPCalendarType.Gregorian != this.DateOptions.CalendarType)
            {
                try
                {
                    int julianDay = SPIntlCal.LocalToJulianDay(this.DateOptions.CalendarType, ref date);
                    SPIntlCal.JulianDayToLocal(SPCalendarType.Gregorian, julianDay, ref date, this.DateOptions.HijriAdjustment);
                }
                catch (ArgumentOutOfRangeException) { }
            }
        }
        protected virtual string GetDayCellStyle(ref SimpleDate currentDateInWeek)
        {
            return null;
        }

        /// <summary>
        /// Compares the date with DateOptions.Today; only today's div gets the ms-acal-today class.
        /// </summary>
        protected string GetDayDivStyle(ref SimpleDate currentDateInWeek)
        {
            if (currentDateInWeek == this.DateOptions.Today)
            {
                return CssTodayDate;
            }
            return null;
        }

        /// <summary>
        /// Converts to a Julian day with the Hijri adjustment, then into the alternate calendar,
        /// and wraps that day's text in parentheses with a leading space. An out-of-range date
        /// gives an empty string, so the cell shows only its local day.
        /// </summary>
        private string GetAltCalendarDate(ref SimpleDate currentDateInWeek)
        {
            string altDayText = string.Empty;
            try
            {
                SimpleDate altCalendarDate = currentDateInWeek;
                int julianDay = SPIntlCal.LocalToJulianDay(this.DateOptions.CalendarType, ref currentDateInWeek, this.DateOptions.HijriAdjustment);
                SPIntlCal.JulianDayToLocal(this.AlternateCalendarType, julianDay, ref altCalendarDate, this.DateOptions.HijriAdjustment, julianDay);
                altDayText = string.Format(" ({0})", this.DateOptions.GetDayChar(altCalendarDate.Day, this.AlternateCalendarType));
            }
            catch (ArgumentOutOfRangeException) { }
            return altDayText;
        }
    }
}
