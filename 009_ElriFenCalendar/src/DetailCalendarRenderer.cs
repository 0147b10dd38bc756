/*
 * Renders the body of a multi-day time grid as an HTML table: a hidden all-day row, then two rows
 * per hour for all 24 hours, each with a header cell and one cell per day. Derived renderers
 * supply NumberOfDays and call RenderBodyRows with the first day's day number. Time24,
 * WorkDayStartHour and WorkDayEndHour must be set before rendering, since they decide labels,
 * visibility and shading. Rows outside the visible range are still written, with display:none.
 */
using System.Globalization;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Calendar
{
    internal abstract class DetailCalendarRenderer : CalendarRenderer
    {
        protected const string CssAlldayRow = "ms-acal-allday";
        protected const string CssDetailTable = "ms-acal-detail";
        protected const string CssHourCell00 = "ms-acal-hour00";
        protected const string CssHourCell30 = "ms-acal-hour30";
        protected const string CssTimeCell = "ms-acal-detailtime";

        protected abstract int NumberOfDays { get; }

        internal DetailCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType) : base(dateOptions, alternateCalendarType)
        { }

        internal DetailCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType, SimpleDate selectedDate) : base(dateOptions, alternateCalendarType, selectedDate)
        { }

        internal bool Time24
        {
            get;
            set;
        }

        internal int WorkDayEndHour
        {
            get;
            set;
        }

        internal int WorkDayStartHour
        {
            get;
            set;
        }

        /// <summary>
        /// Shows one hour before the working day and one after its last working hour. Example:
        /// start 8 and end 17 give visible hours 7 to 18 and work hours 8 to 16.
        /// </summary>
        protected bool IsHourVisible(int hour)
        {
            return hour >= this.WorkDayStartHour - 1 && hour < this.WorkDayEndHour + 2;
        }

        protected bool IsWorkHour(int hour)
        {
            return hour >= this.WorkDayStartHour && hour < this.WorkDayEndHour;
        }

        private void RenderAlldayRow()
        {
            // Style and attributes must be queued before RenderBeginTag, which writes them onto
            // that tag and clears them; this row starts hidden.
            this.Writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            this.Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssAlldayRow);
            this.Writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            this.Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssTimeCell);
            this.Writer.RenderBeginTag(HtmlTextWriterTag.Th);
            this.Writer.RenderEndTag();
            for (int i = 0; i < NumberOfDays; i++)
            {
                this.Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssOutDay);
                this.Writer.AddAttribute("evtid", "time");
                this.Writer.RenderBeginTag(HtmlTextWriterTag.Td);
                this.Writer.RenderEndTag();
            }
            this.Writer.RenderEndTag();
        }

        protected void RenderBodyRows(int startJDay)
        {
            RenderAlldayRow();
            RenderHourRows(startJDay);
        }

        private void RenderHourRows(int startJDay)
        {
            // Every hour is written as two rows: a full-hour row carrying the label and a
            // half-hour row with an empty header cell, giving 48 rows per grid.
            for (int i = 0; i < 24; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    string css = j == 0 ? CssHourCell00 : CssHourCell30;
                    if (!IsHourVisible(i))
                    {
                        this.Writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
                    }
                    this.Writer.AddAttribute(HtmlTextWriterAttribute.Class, css);
                    this.Writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    // <th>
                    if (j == 0)
                    {
                        this.Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssTimeCell);
                        this.Writer.RenderBeginTag(HtmlTextWriterTag.Th);
                        // Users allowed to create items get the label wrapped in a link tagged
                        // click_time with the hour; others get plain text.
                        if (CanUserCreateItem)
                        {
                            this.Writer.AddAttribute("evtid", "click_time");
                            this.Writer.AddAttribute("time", i.ToString(CultureInfo.InvariantCulture));
                            this.Writer.AddAttribute(HtmlTextWriterAttribute.Href, "javascript:void(0);");
                            this.Writer.RenderBeginTag(HtmlTextWriterTag.A);
                            RenderTime(i);
                            this.Writer.RenderEndTag();
                        }
                        else
                        {
                            RenderTime(i);
                        }
                        this.Writer.RenderEndTag();
                    }
                    else
                    {
                        this.Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssTimeCell);
                        this.Writer.RenderBeginTag(HtmlTextWriterTag.Th);
                        this.Writer.RenderEndTag();
                    }
                    // </th>
                    for (int k = 0; k < NumberOfDays; k++)
                    {
                        // A cell is shaded as outside hours when its weekday is not a work day or
                        // its hour is outside work hours. The weekday index is (startJDay + k + 1)
                        // mod 7, so with startJDay 5 the second column (k = 1) checks day 0.
                        if (!this.DateOptions.IsWorkDay((startJDay + k + 1) % 7) || !IsWorkHour(i))
                        {
                            this.Writer.AddAttribute(HtmlTextWriterAttribute.Class, CssOutDay);
                        }
                        // Every day cell carries its hour in invariant digits, whichever half-hour
                        // row it is in.
                        this.Writer.AddAttribute("time", i.ToString(CultureInfo.InvariantCulture));
                        this.Writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        this.Writer.RenderEndTag();
                    }
                    this.Writer.RenderEndTag();
                }
            }
        }

        protected void RenderTime(int hour)
        {
            // Builds two labels, the bare hour and the hour with its AM or PM designator; in
            // 24-hour mode both are the hour number.
            string hourStr, meridiemStr;
            if (this.Time24)
            {
                hourStr = hour.ToString(CultureInfo.InvariantCulture);
                meridiemStr = hourStr;
            }
            else
            {
                hourStr = this.DateOptions.Get12Hours()[hour];
                if (hour >= 12)
                {
                    meridiemStr = this.DateOptions.PMDesignator;
                }
                else
                {
                    meridiemStr = this.DateOptions.AMDesignator;
                }
                // A 12-hour pattern starting with the designator specifier 't' puts the designator
                // first, as in "AM 7"; otherwise it follows, as in "7 AM".
                if (this.DateOptions.TimePattern12Hour != null && this.DateOptions.TimePattern12Hour[0] == 't')
                {
                    meridiemStr = meridiemStr + " " + hourStr;
                }
                else
                {
                    meridiemStr = hourStr + " " + meridiemStr;
                }
            }
            // Noon and the first visible hour show the full label and hide the bare hour, and all
            // other hours do the reverse. With start hour 8 in 12-hour mode, a Get12Hours entry of
            // "7" and designator AM, hour 7 shows "7 AM", while hour 9 shows only its bare label.
            if (hour == 12 || hour == WorkDayStartHour - 1)
            {
                RenderTimeHiddenSpan(hourStr);
                RenderTimeSpan(meridiemStr);
            }
            else
            {
                RenderTimeSpan(hourStr);
                RenderTimeHiddenSpan(meridiemStr);
            }
        }

        private void RenderTimeHiddenSpan(string hour)
        {
            this.Writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            this.Writer.RenderBeginTag(HtmlTextWriterTag.Span);
            this.Writer.Write(hour);
            this.Writer.RenderEndTag();
        }

        private void RenderTimeSpan(string hour)
        {
            this.Writer.RenderBeginTag(HtmlTextWriterTag.Span);
            this.Writer.Write(hour);
            this.Writer.RenderEndTag();
        }
    }
}
