/*
 * Provides a shared base for summary-style calendar renderers, adding CSS class names for day
 * cells and summary rows on top of CalendarRenderer. Its constructors only pass their arguments to
 * the base. GetDayStyle maps a weekday to its day CSS class.
 */
using System;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Calendar
{
    internal abstract class SummaryCalendarRenderer : CalendarRenderer
    {
        // Fields
        protected const string CssDay0 = "ms-acal-day0";
        protected const string CssDay1 = "ms-acal-day1";
        protected const string CssDay2 = "ms-acal-day2";
        protected const string CssDay3 = "ms-acal-day3";
        protected const string CssDay4 = "ms-acal-day4";
        protected const string CssDay5 = "ms-acal-day5";
        protected const string CssDay6 = "ms-acal-day6";
        protected const string CssSummaryDayRow = "ms-acal-summary-dayrow";
        protected const string CssSummaryItemRow = "ms-acal-summary-itemrow";

        // Methods
        internal SummaryCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType) : base(dateOptions, alternateCalendarType)
        {
        }

        internal SummaryCalendarRenderer(DateOptions dateOptions, SPCalendarType alternateCalendarType, SimpleDate selectedDate) : base(dateOptions, alternateCalendarType, selectedDate)
        {
        }

        /// <summary>
        /// Sunday through Friday map to day0 through day5. Saturday matches no case and falls
        /// through to the day6 default, so DayOfWeek.Saturday yields ms-acal-day6.
        /// </summary>
        protected string GetDayStyle(DayOfWeek dayofweek)
        {
            string dayStyle = CssDay6;
            switch (dayofweek)
            {
                case DayOfWeek.Sunday:
                    return CssDay0;

                case DayOfWeek.Monday:
                    return CssDay1;

                case DayOfWeek.Tuesday:
                    return CssDay2;

                case DayOfWeek.Wednesday:
                    return CssDay3;

                case DayOfWeek.Thursday:
                    return CssDay4;

                case DayOfWeek.Friday:
                    return CssDay5;
            }
            return dayStyle;
        }
    }
}
