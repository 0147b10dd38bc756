// Stand-in for SharePoint's Microsoft.SharePoint.Utilities.SPIntlCal: the overload part 009 (Calendar Rollup) calls.
namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPIntlCal
    {
        public static int LocalToJulianDay(SPCalendarType calendarType, ref SimpleDate date, int hijriAdjustment)
        {
            return JulianDay(ToDateTime(CalendarOf(calendarType, hijriAdjustment), date));
        }
    }
}
