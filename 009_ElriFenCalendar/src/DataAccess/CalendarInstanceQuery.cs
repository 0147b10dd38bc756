using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.SharePoint;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Queries recurring event instances from a SharePoint calendar list.
    /// </summary>
    internal static class CalendarInstanceQuery
    {
        #region CAML fragments
        /// <summary>
        /// CAML Query to pull back the exception instances of the master event
        /// </summary>
        private const string ExceptionQueryFormat =
            "<Where><Eq>" +
            "<FieldRef Name=\"MasterSeriesItemID\" />" +
            "<Value Type=\"Integer\">{0}</Value>" +
            "</Eq></Where>";

        /// <summary>
        /// CAML query to return a particular recurring instance
        /// </summary>
        private const string InstanceQueryFormat =
            "<Where>" +
            "<And>" +
            "<In>" +
            "<FieldRef Name=\"ID\" />" +
            "<Values>{3}</Values>" +
            "</In>" +
            "<DateRangesOverlap>" +
            "<FieldRef Name=\"{0}\"></FieldRef>" +
            "<FieldRef Name=\"{1}\"></FieldRef>" +
            "<FieldRef Name=\"{2}\"></FieldRef>" +
            "<Value Type=\"DateTime\"><Month></Month></Value>" +
            "</DateRangesOverlap>" +
            "</And>" +
            "</Where>";

        /// <summary>
        /// Building block of the IA query
        /// </summary>
        private const string ValueConditionFormat = "<Value Type=\"Integer\">{0}</Value>";

        #endregion

        #region Calendar view descriptors

        /// <summary>
        /// Default internal name of the recurrence ID field.
        /// </summary>
        private const string RecurrenceIDInternalName = "RecurrenceID";

        /// <summary>
        /// View attributes that make the query return the occurrences
        /// rather than the master item.
        /// </summary>
        private const string ViewAttributes = " Type=\"CALENDAR\" RecurrenceRowset=\"TRUE\" ";
        #endregion

        #region Query methods

        /// <summary>
        /// Finds all of the exceptions for a master event.
        /// </summary>
        /// <param name="masterId">The master id.</param>
        /// <returns></returns>
        internal static IEnumerable<int> QueryExceptionIds(SPList list, int masterId)
        {
            // RowLimit is set to int.MaxValue so that all exception items of the master are
            // returned in one page.
            SPQuery query = new SPQuery
            {
                RowLimit = (uint)int.MaxValue,
                Query = string.Format(System.Globalization.CultureInfo.InvariantCulture, ExceptionQueryFormat, masterId)
            };

            // The query runs lazily, on each enumeration of the result.
            return list.GetItems(query).Cast<SPItem>().Select(item => item.ID);
        }

        /// <summary>
        /// Retrieves the specified recurring instance.
        /// </summary>
        /// <param name="list">SPList object that contains recurring item</param>
        /// <param name="recurrenceId">RecurrenceID of a recurrence instance.</param>
        /// <returns>An SPListItem representing the specified recurrence occurance.</returns>
        internal static SPListItem Retrieve(SPList list, String recurrenceId, SPListAccessorProfile profile)
        {
            SPListItem item = null;
            if (!String.IsNullOrEmpty(recurrenceId))
            {
                // The first ID in the IN list is the master item's own ID. Exceptions add further
                // IDs below.
                int masterId = Convert.ToInt32(CalendarUtility.GetEventID(recurrenceId), System.Globalization.CultureInfo.InvariantCulture);
                bool isException = CalendarUtility.IsRecurrenceExceptionID(recurrenceId);

                StringBuilder values = new StringBuilder();
                values.AppendFormat(ValueConditionFormat, masterId);
                string calendarDatePart = null;
                if (isException)
                {
                    // For an exception ID, the number after ".1." is added as a second ID. For an
                    // ordinary occurrence, all stored exceptions of the master are added instead.
                    int index = recurrenceId.IndexOf(".1.", StringComparison.Ordinal);
                    if (index != -1)
                    {
                        string rest = recurrenceId.Substring(index + 3);
                        int dot = rest.IndexOf('.');
                        masterId = Convert.ToInt32(dot == -1 ? rest : rest.Substring(0, dot), System.Globalization.CultureInfo.InvariantCulture);
                        calendarDatePart = dot == -1 ? null : rest.Substring(dot + 1);
                        values.AppendFormat(ValueConditionFormat, masterId);
                    }
                }
                else
                {
                    foreach (var exceptionId in QueryExceptionIds(list, masterId))
                    {
                        values.AppendFormat(ValueConditionFormat, exceptionId);
                    }
                }

                string startDate = profile.StartDateColumnName;
                string endDate = profile.EndDateColumnName;
                string recurrenceDate = RecurrenceIDInternalName;
                var fields = list.Fields;
                // The built-in field names take priority. When a field is missing, the indexer
                // throws ArgumentException and the profile's column name or the default name is
                // kept.
                try
                {
                    startDate = fields[SPBuiltInFieldId.StartDate].InternalName;
                }
                catch (ArgumentException)
                {
                }
                try
                {
                    endDate = fields[SPBuiltInFieldId.EndDate].InternalName;
                }
                catch (ArgumentException)
                {
                }
                try
                {
                    recurrenceDate = fields[SPBuiltInFieldId.RecurrenceID].InternalName;
                }
                catch (ArgumentException)
                {
                }

                SPQuery query = new SPQuery();
                query.ViewAttributes = ViewAttributes;
                // ExpandRecurrence with CalendarDate and the Month range expands occurrences only
                // within the month around that date. That is why CalendarDate comes from the ID.
                query.MeetingInstanceId = -2;
                query.RowLimit = (uint)int.MaxValue;
                query.ExpandRecurrence = true;
                // For an ordinary occurrence the third dot-separated part of the ID must be a date
                // string; for an exception the date, if any, follows the second ID. If an ordinary
                // ID lacks it, this throws IndexOutOfRangeException, and if it is not a date,
                // FormatException. It is parsed with the current culture.
                if (!isException)
                {
                    calendarDatePart = recurrenceId.Split('.')[2];
                }
                if (calendarDatePart != null)
                {
                    query.CalendarDate = DateTime.Parse(calendarDatePart);
                }
                query.Query = string.Format(System.Globalization.CultureInfo.InvariantCulture, InstanceQueryFormat, startDate, endDate, recurrenceDate, values.ToString());

                foreach (SPListItem i in list.GetItems(query))
                {
                    // The query returns every occurrence in the month, so an exact RecurrenceID
                    // match picks the single instance. With no match, the result is null.
                    if (i.RecurrenceID == recurrenceId)
                    {
                        item = i;
                        break;
                    }
                }
            }

            return item;
        }
        #endregion
    }
}
