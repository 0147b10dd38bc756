/*
 * Renders a month picker as HTML into a StringBuilder on top of the date-picker base class. It
 * writes one block per year offset, each with a year header and a grid of that year's months,
 * three to a row. RenderAsHtml runs the base Init and then its own, fills monthInfo with the
 * selected date shifted by whole years, and renders each offset whose date is valid. Years that
 * fall outside the calendar's range are marked with Year -1 and skipped. Only the block for offset
 * 0 is displayed at first; the rest are written with display none.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System;
using System.Globalization;
using System.Text;
namespace ElriFen.Calendar.WebControls
{
    internal class MonthPickerRenderer : DatePickerRenderer
    {
        public MonthPickerRenderer()
        {
        }

        public MonthPickerRenderer(string pickerId, CalendarViewType viewType, SimpleDate selectedDate, string selectedDateString) : base(pickerId, viewType, selectedDate, selectedDateString)
        {
        }

        /// <summary>
        /// Must be called before any year is rendered, because RenderYearAsHtml reads the monthInfo
        /// array that is built here.
        /// </summary>
        public override void RenderAsHtml(StringBuilder renderBuilder)
        {
            base.Init();
            this.Init();
            // Slot index is offset minus startMonthOffset plus one, leaving one spare slot on each
            // side. For example, with a start of -2 and an end of 1 the length is 6, and offsets
            // -3 to 2 map to slots 0 to 5.
            this.monthInfo = new SimpleDate[this.endMonthOffset - this.startMonthOffset + 3];
            SimpleDate selectedDate = this.SelectedDate;
            // Going backwards, each step subtracts one more year from the previous result, so
            // offset -1 is one year earlier and offset -3 is three years earlier.
            for (int i = -1; i >= this.startMonthOffset - 1; i--)
            {
                try
                {
                    selectedDate = this.dateOptions.AddYears(selectedDate, -1);
                }
                catch (ArgumentException)
                {
                    // AddYears throws ArgumentException when the result falls outside the
                    // calendar's range; Year -1 marks the slot so the render loop skips it.
                    selectedDate.Year = -1;
                }
                this.monthInfo[i - this.startMonthOffset + 1] = selectedDate;
            }
            // Going forwards, each offset is computed afresh from SelectedDate as that many whole
            // years ahead.
            for (int j = 0; j <= this.endMonthOffset + 1; j++)
            {
                selectedDate = this.SelectedDate;
                try
                {
                    selectedDate = this.dateOptions.AddYears(selectedDate, j);
                }
                catch (ArgumentException)
                {
                    selectedDate.Year = -1;
                }
                this.monthInfo[j - this.startMonthOffset + 1] = selectedDate;
            }
            // Only offsets from start to end are rendered; the spare slot at each end is filled
            // but not drawn by this loop.
            for (int k = this.startMonthOffset; k <= this.endMonthOffset; k++)
            {
                if (this.monthInfo[k - this.startMonthOffset + 1].Year > 0)
                {
                    this.RenderYearAsHtml(renderBuilder, k);
                }
            }
        }

        private string GetMonthStyle(bool isSelected)
        {
            if (!isSelected)
            {
                return "ms-picker-monthcenter";
            }
            return "ms-picker-monthselected";
        }

        /// <summary>
        /// Runs after base.Init in RenderAsHtml, so these next-year and previous-year navigation
        /// labels are the values set last.
        /// </summary>
        private void Init()
        {
            this.forwardNavString = SPResource.GetString("MonthPickerNextYear", new object[0]);
            this.backNavString = SPResource.GetString("MonthPickerPreviousYear", new object[0]);
        }

        /// <summary>
        /// The day is clamped to the month's length before converting, so a selected 31st in a
        /// 30-day month becomes the 30th. The month names are then loaded for that year. East Asian
        /// calendars use full names for the short labels too.
        /// </summary>
        private void RenderMonthAsHtml(StringBuilder renderBuilder, SimpleDate selectedDate)
        {
            SimpleDate date = selectedDate;
            int monthsInYear;
            try
            {
                int daysInMonth = SPIntlCal.DaysInLocalMonth(this.dateOptions.CalendarType, ref date);
                if (date.Day > daysInMonth)
                {
                    date.Day = daysInMonth;
                }
                SPIntlCal.LocalToJulianDay(this.dateOptions.CalendarType, ref date);
                monthsInYear = SPIntlCal.MonthsInLocalYear(this.dateOptions.CalendarType, ref date);
                this.m_MonthNamesShort = CalendarUtility.IsEastAsiaCalendar() ? this.dateOptions.GetMonthNames(date) : this.dateOptions.GetMonthNamesAbbreviation(date);
                this.m_MonthNamesFull = this.dateOptions.GetMonthNames(date);
            }
            catch (ArgumentException)
            {
                // Any calendar error ends this year's grid with no month rows, although the header
                // and footer are still written.
                return;
            }
            // The grid starts at month 1, and cell (i, j) is that date plus 3*i+j months, so names
            // indexed by 3*i+j line up with month numbers.
            date.Month = 1;
            SimpleDate cellDate = date;
            bool isLastRow = false;
            // Months are laid out three per row; with 13 months, monthsInLastRow is 1 and rowCount is 5, so the
            // last row holds a single month.
            int monthsInLastRow = monthsInYear % 3;
            int rowCount = monthsInYear / 3 + ((monthsInLastRow > 0) ? 1 : 0);
            renderBuilder.Append("<tr spbdatepicker=\"spbdatepicker\"><td colspan=\"3\" class=\"ms-picker-line\" spbdatepicker=\"spbdatepicker\"></td></tr>\r");
            for (int i = 0; i < rowCount; i++)
            {
                // isLastRow marks the last row, the only row that can be short.
                isLastRow = i == (rowCount - 1);
                renderBuilder.Append("<tr spbdatepicker=\"spbdatepicker\">\r");
                for (int j = 0; j < 3; j++)
                {
                    try
                    {
                        cellDate.Day = selectedDate.Day;
                        cellDate.Year = selectedDate.Year;
                        cellDate = this.DateTimeOptions.AddMonths(date, (3 * i) + j);
                    }
                    catch (Exception)
                    {
                        cellDate.Year = -1;
                    }
                    // A cell is selected when its month number equals the selected date's month.
                    bool isSelectedMonth = cellDate.Month == selectedDate.Month;
                    // With 13 months, the last row holds only month 13: an empty cell goes before
                    // it, another empty cell follows, and the break ends the row after that first
                    // cell.
                    if (isLastRow && (monthsInLastRow == 1))
                    {
                        renderBuilder.AppendFormat(emptyformatTD);
                    }
                    // Cells whose date failed (Year -1) or whose month lies past the year's month
                    // count are written as empty cells.
                    if (cellDate.Month <= monthsInYear && cellDate.Year >-1)
                    {
                        string serializedDayString = this.GetSerializedDayString(cellDate);
                        // The key is a zero-padded four-digit year followed by two-digit month and
                        // day in invariant digits; year 12, month 3, day 5 gives 00120305.
                        string dayKey = cellDate.Year.ToString("0000", CultureInfo.InvariantCulture) + cellDate.Month.ToString("00", CultureInfo.InvariantCulture) + cellDate.Day.ToString("00", CultureInfo.InvariantCulture);
                        // Arguments fill CellFormatTD in order: the cell style, the hover style,
                        // the script-encoded serialized date, the key, the short name, the
                        // picker-qualified click handler, the full name run through dayabbr, an
                        // empty string, the year text and a final empty string.
                        renderBuilder.AppendFormat(CellFormatTD, new object[] { this.GetMonthStyle(isSelectedMonth), isSelectedMonth ? "ms-picker-monthselected" : "ms-picker-monthcenterOn", SPHttpUtility.EcmaScriptStringLiteralEncode(serializedDayString), SPHttpUtility.HtmlEncode(dayKey), SPHttpUtility.HtmlEncode(this.m_MonthNamesShort[(i * 3) + j]), string.Format("{0}.{1}", this.PickerId, SPHttpUtility.EcmaScriptStringLiteralEncode(this.OnClickScriptHandler)), string.Format(CultureInfo.InvariantCulture, dayabbr, new object[] { this.m_MonthNamesFull[(i * 3) + j] }), "", this.dateOptions.GetYearString(cellDate), string.Empty });
                    }
                    else
                    {
                        renderBuilder.AppendFormat(emptyformatTD);
                    }
                    if (isLastRow && (monthsInLastRow == 1))
                    {
                        renderBuilder.AppendFormat(emptyformatTD);
                        renderBuilder.Append("</tr>\r");
                        break;
                    }
                }
                renderBuilder.Append("</tr>\r");
            }
        }

        /// <summary>
        /// Uses the monthInfo slot for this offset, so RenderAsHtml must have filled it; the block
        /// is shown only for offset 0, and the right-to-left attribute is added when needDirections
        /// is set.
        /// </summary>
        private void RenderYearAsHtml(StringBuilder renderBuilder, int offset)
        {
            SimpleDate date = this.monthInfo[offset - this.startMonthOffset + 1];
            renderBuilder.AppendFormat(divopen, this.GetDivName(offset), (offset == 0) ? "block" : "none", this.needDirections ? dirrtl : "");
            renderBuilder.Append(opendivs);
            string header = string.Format(m_yearFormat, this.CssClassMonthName, string.Format(headerformat, this.dateOptions.GetYearString(date)));
            this.RenderPickerHeaderAsHtml(renderBuilder, offset, header, "monthpicker");
            renderBuilder.Append(string.Format ("<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\" class=\"{0}\" spbdatepicker=\"spbdatepicker\">\r", this.CssClassDatePicker));
            this.RenderMonthAsHtml(renderBuilder, date);
            this.RenderFooterAsHtml(renderBuilder, 3);
            renderBuilder.Append(tableclose);
            renderBuilder.Append(closedivs);
            renderBuilder.Append(closedivs);
        }

        // Fields
        private string[] m_MonthNamesFull;
        /// <summary>
        /// Both name arrays are refilled for each year in RenderMonthAsHtml before its cells read
        /// them, so they hold only the year being rendered.
        /// </summary>
        private string[] m_MonthNamesShort;

        private const string m_cssClassMonthCenter = "ms-picker-monthcenter";
        private const string m_cssClassMonthCenterOn = "ms-picker-monthcenterOn";
        private const string m_cssClassSelectedMonth = "ms-picker-monthselected";
        private const string m_line = "<tr spbdatepicker=\"spbdatepicker\"><td colspan=\"3\" class=\"ms-picker-line\"></td></tr>\r";
        private const string m_rightCornerFormat = "<div class=\"{0}\" spbdatepicker=\"spbdatepicker\"><img src=\"{1}\" spbdatepicker=\"spbdatepicker\"></img></div>\r";
        private const string m_yearFormat = " <td class=\"{0}\" spbdatepicker=\"spbdatepicker\" nowrap=\"nowrap\" align=\"center\">{1}</td>\r";

    }
}
