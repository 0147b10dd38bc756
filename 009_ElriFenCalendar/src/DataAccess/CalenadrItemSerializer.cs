/*
 * Turns a list of calendar items into JSON text and back. Serialize wraps the serializer's JSON in
 * one extra pair of braces, while Deserialize passes its input straight to the serializer.
 * SerializeItem flattens one item into a fixed-order array of numbers, with dates as Julian day
 * numbers and times as counts. Each string in that array is replaced by an index from
 * StringToIndex, so a repeated string is stored once in the shared dictionary the caller passes
 * in.
 */
using System;
using System.Collections.Generic;
using ElriFen.Calendar.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.Calendar.DataAccess
{
    internal static class CalenadrItemSerializer
    {
        internal static String Serialize(IList<ICalendarItem> items)
        {
            // The format string "{{{0}}}" gives one literal brace, the JSON, then one more brace,
            // so a JSON array such as [..] comes back as {[..]}.
            return String.Format("{{{0}}}", JsonSerializer<IList<ICalendarItem>>.Serialize(items));
        }

        internal static IList<ICalendarItem> Deserialize(String itemsInfo)
        {
            return JsonSerializer<IList<ICalendarItem>>.Deserialize(itemsInfo);
        }

        private static Object[] SerializeItem(ICalendarItem calendarItem, DateOptions dateOptions, Boolean time24, ref Dictionary<String, Int32> dict)
        {
            // DateTime.Parse reads the stored text using the current culture and throws if the
            // text is null or cannot be parsed.
            DateTime localStartTime = DateTime.Parse(calendarItem.StartDate);
            DateTime localEndTime = DateTime.Parse(calendarItem.EndDate);
            SimpleDate localSStartTime = new SimpleDate(localStartTime.Year, localStartTime.Month, localStartTime.Day);
            SimpleDate localSEndTime = new SimpleDate(localEndTime.Year, localEndTime.Month, localEndTime.Day);
            // Both dates are first mapped to Julian day numbers from their Gregorian year, month
            // and day. Any time of day is dropped here and kept in the separate hour and minute
            // fields below.
            Int32 dayJulianStart = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref localSStartTime);
            Int32 dayJulianEnd = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref localSEndTime);
            String strStartTime = dateOptions.GetTimeStringFromPattern(localStartTime, time24);
            String strEndTime = dateOptions.GetTimeStringFromPattern(localEndTime, time24);
            String strLocalStartTime = String.Empty;
            String strLocalEndTime = String.Empty;
            // For a Gregorian site the dates are formatted directly. Other calendar types first
            // convert the Julian day into that calendar, applying the site's Hijri adjustment.
            if (dateOptions.CalendarType == SPCalendarType.Gregorian)
            {
                strLocalStartTime = dateOptions.GetShortDateString(localSStartTime);
                strLocalEndTime = dateOptions.GetShortDateString(localSEndTime);
            }
            else
            {
                try
                {
                    // JulianDayToLocal overwrites the SimpleDate passed by ref. If the end
                    // conversion throws after the start succeeds, the start string is kept and the
                    // end string stays empty.
                    SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, dayJulianStart, ref localSStartTime, dateOptions.HijriAdjustment);
                    strLocalStartTime = dateOptions.GetShortDateString(localSStartTime);
                    SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, dayJulianEnd, ref localSEndTime, dateOptions.HijriAdjustment);
                    strLocalEndTime = dateOptions.GetShortDateString(localSEndTime);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }

            TimeSpan timeSpan = localEndTime - localStartTime;
            Double totalminutes = timeSpan.TotalMinutes;
            // The duration in minutes is capped at Int32.MaxValue before the cast; for example,
            // 09:00 to 10:30 gives 90.
            Int32 mins = (totalminutes >= Int32.MaxValue) ? Int32.MaxValue : (Int32)totalminutes;
            Int32 iHour = localStartTime.Hour;
            Int32 iMin = localStartTime.Minute;
            String location = String.Empty;
            // Element order is the contract with whoever reads the array. The first three entries
            // are the ID, title and location indices, then the start and end Julian days, four
            // date and time string indices, hour, minute, duration, and three 0/1 flags for
            // all-day, recurrence and recurrence exception. Two more string indices follow, 17
            // entries in all. ID, title and location are HTML-encoded before they are indexed, and
            // a null value becomes an empty string.
            return new Object[] { StringToIndex(SPHttpUtility.HtmlEncode(calendarItem.ID ?? String.Empty), ref dict)
                                              ,StringToIndex(SPHttpUtility.HtmlEncode(calendarItem.Title ?? String.Empty), ref dict)
                                              ,StringToIndex(SPHttpUtility.HtmlEncode(calendarItem.Location ?? String.Empty), ref dict)
                                              ,dayJulianStart
                                              ,dayJulianEnd
                                              ,StringToIndex(strLocalStartTime, ref dict)
                                              ,StringToIndex(strLocalEndTime, ref dict)
                                              ,StringToIndex(strStartTime, ref dict)
                                              ,StringToIndex(strEndTime, ref dict)
                                              ,iHour
                                              ,iMin
                                              ,mins
                                              ,calendarItem.IsAllDayEvent ? 1 : 0
                                              ,calendarItem.IsRecurrence ? 1 : 0
                                              ,calendarItem.IsRecurrenceException ? 1 : 0
                                              ,StringToIndex(SPHttpUtility.HtmlEncode(String.Empty), ref dict)
                                              ,StringToIndex(location ?? String.Empty, ref dict) };
        }

        /// <summary>
        /// Assigns each new string the next index, equal to the dictionary's size before it is
        /// added. For the strings "A", "B", "A" it returns 0, 1, 0. An empty string is indexed like
        /// any other value.
        /// </summary>
        private static Int32 StringToIndex(String data, ref Dictionary<String, Int32> dict)
        {
            if (!dict.ContainsKey(data))
                dict.Add(data, dict.Count);
            return dict[data];
        }
    }
}
