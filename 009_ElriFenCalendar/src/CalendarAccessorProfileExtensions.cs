using System.Collections.Generic;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar
{
    /// <summary>The profile's list of sources, as CalendarProfile reads it: the sources the current user may see.</summary>
    internal static class CalendarAccessorProfileExtensions
    {
        public static List<CalendarAccessorProfileBase> GetAvailableCalendarAccessorProfiles(this List<CalendarAccessorProfileBase> accessorProfiles)
        {
            return CalendarUtility.GetAvailableCalendarAccessorProfiles(accessorProfiles);
        }
    }
}
