/*
 * Turns the rows of a recurrence-expanded calendar query into calendar items for one date range.
 * Expand drops deleted occurrences and rows outside the range, picks each item's ID by whether the
 * row is a series occurrence, an edited occurrence or a single event, and fills in its dates,
 * times, flags and display columns. ShortDate writes each day in the user's calendar.
 * BuildViewFields returns both the HTML-encoded text of each display column and the typed values
 * the filters test, under the same title keys. Text and IsTrue read columns leniently, giving null
 * or false when a column is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Builds the calendar items of a calendar list's rows. The rows come from a query with ExpandRecurrence, so a
    /// series is already one row for each occurrence (RecurrenceID "ID.0.start"); an edited occurrence is its own
    /// row (EventType Exception, listed in recurringItemIds), and a deleted occurrence is a row that is skipped.
    /// </summary>
    internal static class RecurrenceItemExpander
    {
        /// <summary>
        /// These internal column names are read straight from the row, in addition to the start,
        /// end, title and all-day columns the profile names.
        /// </summary>
        private const string MasterSeriesItemIdField = "MasterSeriesItemID";
        private const string EventTypeField = "EventType";
        private const string AllDayField = "fAllDayEvent";
        private const string RecurrenceField = "fRecurrence";
        private const string TimeZoneField = "TimeZone";

        public static List<ICalendarItem> Expand(IList<SPItem> items, List<int> recurringItemIds, DateTime start, DateTime end,
            string startColumn, string endColumn, SPTimeZone timeZone, ushort timeZoneId, bool time24, DateOptions dateOptions,
            SPListAccessorProfile profile, SPWeb web)
        {
            var result = new List<ICalendarItem>();
            foreach (SPItem row in items)
            {
                SPListItem item = row as SPListItem;
                // Rows that are not list items have no fields to read, so they are dropped.
                if (item == null)
                    continue;
                int eventType = SafeFieldAccessor.GetIntegerFieldValue(item, EventTypeField);
                // A deleted occurrence still comes back as a row; skipping it leaves the gap in
                // the series.
                if (eventType == (int)RecurrenceItemType.Deleted)
                    continue;
                DateTime itemStart = SafeFieldAccessor.GetDateTimeFieldValue(item, startColumn);
                DateTime itemEnd = SafeFieldAccessor.GetDateTimeFieldValue(item, endColumn);
                // An end before the start is clamped to the start, so the range test and the shown
                // times never run backward. In the range test the range's start is inclusive and
                // its end exclusive: for a range of 1 to 8 May, an item starting at 8 May 00:00 is
                // left out, while an item ending at 1 May 00:00 is kept.
                if (itemEnd < itemStart)
                    itemEnd = itemStart;
                // Only what falls in the range is shown: the query may return a series' first row before it.
                if (itemStart >= end || itemEnd < start)
                    continue;

                // An ID in recurringItemIds marks an edited occurrence. Only rows not in that list
                // can count as plain occurrences, and they also need fRecurrence set and a
                // non-empty RecurrenceID.
                bool isException = recurringItemIds.Contains(item.ID);
                bool isInstance = !isException && IsTrue(item, RecurrenceField) && !string.IsNullOrEmpty(item.RecurrenceID);
                var calendarItem = new CalendarItem();
                // An occurrence keeps its RecurrenceID. An edited occurrence with a master gets
                // its own ID, then ".1.", then the master's ID, so row 42 of series 7 becomes
                // "42.1.7". Anything else, including an edited occurrence with no master, uses the
                // bare ID.
                if (isInstance)
                    calendarItem.ID = item.RecurrenceID;
                else if (isException && !string.IsNullOrEmpty(Text(item, MasterSeriesItemIdField)))
                    calendarItem.ID = item.ID.ToString(CultureInfo.InvariantCulture) + ".1." + Text(item, MasterSeriesItemIdField);
                else
                    calendarItem.ID = item.ID.ToString(CultureInfo.InvariantCulture);

                // Either the profile's all-day column or fAllDayEvent marks the event as all day;
                // a missing column counts as false.
                bool allDay = IsTrue(item, profile.IsAllDayColumnName) || IsTrue(item, AllDayField);
                object title = item[profile.TitleColumnName];
                // The title is formatted by its own field, so it shows as display text; a null
                // title leaves Title unset.
                if (title != null)
                    calendarItem.Title = item.Fields.GetFieldByInternalName(profile.TitleColumnName).GetFieldValueAsText(title);
                calendarItem.StartDateTime = itemStart;
                calendarItem.EndDateTime = itemEnd;
                // StartDate and EndDate are invariant-culture strings whatever the locale, while
                // the short dates and times below follow dateOptions and the 12- or 24-hour
                // choice.
                calendarItem.StartDate = itemStart.ToString(CultureInfo.InvariantCulture);
                calendarItem.EndDate = itemEnd.ToString(CultureInfo.InvariantCulture);
                calendarItem.StartShortDate = ShortDate(dateOptions, itemStart);
                calendarItem.EndShortDate = ShortDate(dateOptions, itemEnd);
                calendarItem.StartTime = dateOptions.GetTimeStringFromPattern(itemStart, time24);
                calendarItem.EndTime = dateOptions.GetTimeStringFromPattern(itemEnd, time24);
                calendarItem.IsAllDayEvent = allDay;
                calendarItem.IsRecurrence = isInstance;
                calendarItem.IsRecurrenceException = isException;
                calendarItem.CalendarType = CalendarType.List;
                calendarItem.CalendarAccessorId = profile.ID.ToString();
                // ReadOnly is set for each row from the user's edit permission on that item.
                calendarItem.ReadOnly = !ProjectGlobal.DoesUserHaveEditItemsPermission(item);
                // An all-day event is always date-only; otherwise the column's own display format
                // decides.
                calendarItem.IsStartTimeDateOnly = allDay || EnsureDateOnly(item, startColumn);
                calendarItem.IsEndTimeDateOnly = allDay || EnsureDateOnly(item, endColumn);
                Dictionary<string, FilterFieldItem> filterFields;
                // BuildViewFields fills filterFields through its out parameter, so both
                // dictionaries come from one pass over the profile's columns and share their keys.
                calendarItem.ViewFields = BuildViewFields(item, profile, itemStart, itemEnd, allDay, out filterFields);
                calendarItem.FilterFields = filterFields;
                result.Add(calendarItem);
            }
            return result;
        }

        /// <summary>The zone the item's times are read in: the regional zone of the web the list is in.</summary>
        public static SPTimeZone GetTimeZone(SPListItem item, SPTimeZone localTimeZone)
        {
            return localTimeZone;
        }

        /// <summary>True when the column is a date and time column shown as a date only.</summary>
        public static bool EnsureDateOnly(SPListItem item, string columnName)
        {
            // A missing or empty column name, an unknown column, or a column that is not date and
            // time all give false.
            if (string.IsNullOrEmpty(columnName) || !item.Fields.ContainsField(columnName))
                return false;
            var field = item.Fields.GetFieldByInternalName(columnName) as SPFieldDateTime;
            return field != null && field.DisplayFormat == SPDateTimeFieldFormatType.DateOnly;
        }

        private static string ShortDate(DateOptions dateOptions, DateTime day)
        {
            // The day's Gregorian year, month and day become a Julian day number. When the user's
            // calendar is not Gregorian, that number is turned into the user's calendar, with its
            // Hijri adjustment, before formatting.
            var date = new SimpleDate(day.Year, day.Month, day.Day);
            int julianDay = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref date);
            if (dateOptions.CalendarType != SPCalendarType.Gregorian)
                SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, julianDay, ref date, dateOptions.HijriAdjustment);
            return dateOptions.GetShortDateString(date);
        }

        /// <summary>
        /// The profile's display columns: their shown text by column title, and the values the filters test by the
        /// same title (dates as dates, numbers as numbers, yes/no as booleans, people as users, the rest as text).
        /// </summary>
        private static Dictionary<string, string> BuildViewFields(SPListItem item, SPListAccessorProfile profile, DateTime start, DateTime end,
            bool allDay, out Dictionary<string, FilterFieldItem> filterFields)
        {
            filterFields = new Dictionary<string, FilterFieldItem>();
            var viewFields = new Dictionary<string, string>();
            // With no display columns, both dictionaries come back empty, not null.
            if (profile.ViewFields == null)
                return viewFields;
            // The column-permission check runs only when that extension is enabled on the site;
            // this is read once for all columns.
            bool cvpV4Enabled = CVPExtension.CVPV4Enabled(item.ParentList.ParentWeb.Site);
            foreach (string name in profile.ViewFields)
            {
                if (!item.Fields.ContainsField(name))
                    continue;
                SPField field = item.Fields.GetFieldByInternalName(name);
                // Columns are keyed by title, so when two columns share a title the first in the
                // profile's order wins and later ones are skipped.
                if (viewFields.ContainsKey(field.Title))
                    continue;
                // As in the tooltip of a plain list: a column the user may not see shows empty and is not filtered on.
                if (cvpV4Enabled && !CVPExtension.DoesUserHavePermissions(item, field.InternalName, SPControlMode.Display))
                {
                    viewFields[field.Title] = string.Empty;
                    continue;
                }
                var filterField = new FilterFieldItem { Name = name, FieldType = FilterFieldType.Text, IsAllDayEvent = allDay };
                object value = item[field.Id];
                // The start and end columns take the start and end passed in by Expand, so a
                // clamped end is filtered as clamped. A date-only column is filtered as text,
                // although its value stays a DateTime.
                if (name == profile.StartDateColumnName || name == profile.EndDateColumnName)
                {
                    filterField.FieldType = EnsureDateOnly(item, name) ? FilterFieldType.Text : FilterFieldType.DateTime;
                    filterField.Value = name == profile.StartDateColumnName ? start : end;
                }
                else if (field is SPFieldNumber || field is SPFieldCurrency)
                {
                    // Number, currency and yes/no columns keep the raw stored value, so the
                    // filters compare them by type rather than as text.
                    filterField.FieldType = FilterFieldType.Number;
                    filterField.Value = value;
                }
                else if (field is SPFieldBoolean)
                {
                    filterField.FieldType = FilterFieldType.Boolean;
                    filterField.Value = value;
                }
                else if (field is SPFieldUser)
                {
                    filterField.FieldType = FilterFieldType.User;
                    // A person column is filtered by its shown text.
                    filterField.Value = value == null ? null : field.GetFieldValueAsText(value);
                }
                else
                {
                    filterField.Value = value == null ? null : field.GetFieldValueAsText(value);
                }
                filterFields[field.Title] = filterField;
                // The shown text is HTML-encoded. A null value gives an empty string for display
                // but a null filter value.
                viewFields[field.Title] = value == null ? string.Empty : SPHttpUtility.HtmlEncode(field.GetFieldValueAsText(value));
            }
            return viewFields;
        }

        private static string Text(SPListItem item, string name)
        {
            // A column missing from the list and a null value both give null. Other values become
            // invariant-culture text, so a number reads the same in every locale.
            if (!item.Fields.ContainsField(name))
                return null;
            object value = item[name];
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool IsTrue(SPListItem item, string name)
        {
            if (string.IsNullOrEmpty(name) || !item.Fields.ContainsField(name))
                return false;
            object value = item[name];
            if (value is bool)
                return (bool)value;
            // Besides a real boolean, the text "1" or "true" in any letter case counts as true: a
            // stored 1 or "True" gives true, while "0" or null gives false.
            return value != null && (value.ToString() == "1" || string.Equals(value.ToString(), "true", StringComparison.OrdinalIgnoreCase));
        }
    }
}
