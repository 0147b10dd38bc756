/*
 * A calendar range that covers a single day: start and end, both as dates and as Julian days, all
 * equal the selected date.
 */
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Calendar
{
    internal class DailyRange : CalendarRange
    {
        public DailyRange(DateOptions dateOpt, SimpleDate selectedDate) : base(dateOpt, selectedDate)
        {
            this.startDate = selectedDate;
            this.endDate = selectedDate;
            this.jdayStart = SPIntlCal.LocalToJulianDay(dateOpt.CalendarType, ref selectedDate, dateOpt.HijriAdjustment);
            this.jdayEnd = this.jdayStart;
        }
    }
}
