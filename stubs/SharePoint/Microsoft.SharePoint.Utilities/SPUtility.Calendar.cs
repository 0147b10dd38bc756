// Stand-in for SharePoint's SPUtility: the non-public FormatDate overload that part 009 (Calendar Rollup) calls by
// reflection: with toWebLocalTime false the date is already in the web's time and is only formatted.
using System;

namespace Microsoft.SharePoint.Utilities
{
    public static partial class SPUtility
    {
        internal static string FormatDate(SPWeb web, DateTime date, SPDateFormat format, bool toWebLocalTime)
        {
            if (toWebLocalTime)
                return FormatDate(web, date, format);
            return FormatDate(web, web.RegionalSettings.TimeZone.LocalTimeToUTC(date), format);
        }
    }
}
