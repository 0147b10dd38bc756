/*
 * Builds CAML queries against SharePoint lists and runs them. Several methods cut the inner text
 * of a query's first Where element out by string search and rebuild it with an extra condition.
 * For paged reads in ascending ID order, that condition is an ID lower bound. For calendar lists
 * with recurrence expanded, it is a DateRangesOverlap on EventDate, EndDate and RecurrenceID. The
 * date-range methods split a span into day, week or month windows, run one recurrence query per
 * window, then filter by start date. Methods that take an SPQuery rewrite its Query and other
 * settings in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;

using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Security;


using ElriFen.Common;

namespace ElriFen.SharePoint
{
    /// <summary>
    /// Extend not offically support method
    /// </summary>
    public static class QueryUtility
    {
        /// <summary>
        /// Retrieves the last item from addded to the list
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static SPListItem QueryLastOne(SPList list)
        {
            // Sorting by ID descending with a row limit of one returns the item with the highest
            // ID. The recursive scope also reaches items inside folders. An empty list gives null.
            SPQuery listQuery = new SPQuery();
            listQuery.ViewAttributes = "Scope=\"Recursive\"";
            listQuery.IncludeMandatoryColumns = true;
            listQuery.Query = "<OrderBy><FieldRef Name=\"ID\" Ascending=\"FALSE\"/></OrderBy>";
            listQuery.ViewFields = string.Empty;
            listQuery.RowLimit = 1;

            SPListItemCollection listItems = list.GetItems(listQuery); 
            if (listItems.Count > 0)
            {
                return listItems[0];
            }

            return null;
        }

        /// <summary>
        /// Retrieve " Where " statement.
        /// </summary>
        /// <param name="queryString">Original query string</param>
        /// <returns>Where replated xml string</returns>
        public static string GetWhere(string queryString)
        {
            // Null or empty input, or input without a Where open and close tag, yields an empty
            // string. Otherwise only the first Where block is kept, and any text around it, such
            // as an OrderBy, is dropped.
            if (string.IsNullOrEmpty(queryString))
            {
                return string.Empty;
            }
            int iWhere = queryString.IndexOf("<Where>");
            if (iWhere >= 0)
            {
                // 7 is the length of "<Where>", so begin points just past the opening tag. For
                // example, "<Where><Eq/></Where><OrderBy/>" gives begin 7 and end 12, so the inner
                // text is "<Eq/>".
                int begin = iWhere + 7;
                int end = queryString.IndexOf("</Where>");
                if (end > 0) //if not FALSE(-1)
                {
                    queryString = queryString.Substring(begin, end - begin);
                }
                else //no between, set to string.empty
                {
                    queryString = string.Empty;
                }
            }
            else //no between, set to string.empty
            {
                queryString = string.Empty;
            }

            // A Where block with nothing inside, such as "<Where></Where>", also returns empty.
            if (queryString != string.Empty)
            {
                return "<Where>" + queryString + "</Where>";
            }

            return string.Empty;
        }

        /// <summary>
        /// Query the list for girden query. Query items between the fromId and the count of rowLimit
        /// </summary>
        /// <param name="list"></param>
        /// <param name="query"></param>
        /// <param name="fromId"></param>
        /// <param name="rowLimit"></param>
        /// <returns></returns>
        public static SPListItemCollection QueryPartial(SPList list, SPQuery query, int fromId, uint rowLimit)
        {
            // The existing filter is read from query.Query and the query is then overwritten.
            // Afterwards, the caller's SPQuery object holds the paged filter, the ordering and the
            // row limit.
            string queryString = query.Query;
            if (queryString == null)
            {
                queryString = string.Empty;
            }

            int iWhere = queryString.IndexOf("<Where>");
            if (iWhere >= 0)
            {
                int begin = iWhere + 7;
                int end = queryString.IndexOf("</Where>");
                if (end > 0) //if not FALSE(-1)
                {
                    queryString = queryString.Substring(begin, end - begin);
                }
                else //no between, set to string.empty
                {
                    queryString = string.Empty;
                }
            }
            else //no between, set to string.empty
            {
                queryString = string.Empty;
            }

            // An existing filter is ANDed with ID >= fromId; with no filter, the ID bound stands
            // alone. For example, fromId 101 with rowLimit 50 returns at most 50 items with IDs
            // 101 and up.
            if (queryString.Trim() != string.Empty)
            {
                query.Query = string.Format("<Where><And>{0}<Geq><FieldRef Name=\"ID\"/><Value Type=\"Integer\">{1}</Value></Geq></And></Where>", queryString, fromId);
            }
            else
            {
                query.Query = string.Format("<Where><Geq><FieldRef Name=\"ID\"/><Value Type=\"Integer\">{0}</Value></Geq></Where>", fromId);
            }
            // Any OrderBy in the original query was dropped along with the text outside Where.
            // Ordering is always by ascending ID, so starting a call just past the last returned
            // ID reads the following items.
            query.Query += "<OrderBy><FieldRef Name=\"ID\"/></OrderBy>";
            query.RowLimit = rowLimit;

            return list.GetItems(query);
        }

        /// <summary>
        /// Query the list for girden query. Query items between the fromId and the count of rowLimit
        /// </summary>
        /// <param name="view"></param>
        /// <param name="fromId"></param>
        /// <param name="rowLimit"></param>
        /// <returns></returns>
        public static SPListItemCollection QueryPartial(SPView view, int fromId, uint rowLimit)
        {
            // The SPQuery is built from the view, so the view's own filter is carried into the
            // ID-bounded query.
            SPQuery query = new SPQuery(view);
            query.ViewAttributes = "Scope=\"Recursive\"";
            query.IncludeMandatoryColumns = true;

            return QueryPartial(view.ParentList, query, fromId, rowLimit);
        }

        /// <summary>
        /// Query the list for girden query. Query items between the fromId and the count of rowLimit
        /// </summary>
        /// <param name="list"></param>
        /// <param name="fromId"></param>
        /// <param name="rowLimit"></param>
        /// <returns></returns>
        public static SPListItemCollection QueryPartial(SPList list, int fromId, uint rowLimit)
        {
            SPQuery query = new SPQuery();
            query.ViewAttributes = "Scope=\"Recursive\"";
            query.IncludeMandatoryColumns = true;
            query.ViewFields = string.Empty;

            return QueryPartial(list, query, fromId, rowLimit);
        }

        /// <summary>
        /// Each scope maps to a CAML date value element; for example, Week becomes &lt;Week /&gt;.
        /// Any other scope throws before the query text is read.
        /// </summary>
        public static string GetRecurrencePatialQueryString(string queryString, QueryReucrrenceScope scope)
        {
            string timeScope = string.Empty;
            switch (scope)
            {
                case QueryReucrrenceScope.Day:
                    timeScope = "Today";
                    break;
                case QueryReucrrenceScope.Week:
                    timeScope = "Week";
                    break;
                case QueryReucrrenceScope.Month:
                    timeScope = "Month";
                    break;
                case QueryReucrrenceScope.Year:
                    timeScope = "Year";
                    break;
                default:
                    throw new ArgumentException("scope");
            }

            if (queryString == null)
            {
                queryString = string.Empty;
            }

            int iWhere = queryString.IndexOf("<Where>");
            if (iWhere >= 0)
            {
                int begin = iWhere + 7;
                int end = queryString.IndexOf("</Where>");
                if (end > 0) //if not FALSE(-1)
                {
                    queryString = queryString.Substring(begin, end - begin);
                }
                else //no between, set to string.empty
                {
                    queryString = string.Empty;
                }
            }
            else //no between, set to string.empty
            {
                queryString = string.Empty;
            }

            string dateInterval = string.Format(
            "<DateRangesOverlap>" +
            "<FieldRef Name=\"EventDate\" />" +
            "<FieldRef Name=\"EndDate\" />" +
            "<FieldRef Name=\"RecurrenceID\" />" +
            "<Value Type=\"DateTime\">" +
            "<{0} />" +
            "</Value>" +
            "</DateRangesOverlap>", timeScope);
            // An existing filter is ANDed with the overlap. For example, inner text "<Eq>...</Eq>"
            // with scope Week gives <Where><And><Eq>...</Eq><DateRangesOverlap>...<Week
            // />...</DateRangesOverlap></And></Where>.
            if (queryString.Trim() != string.Empty)
            {
                queryString = string.Format("<Where><And>{0}{1}</And></Where>", queryString, dateInterval);
            }
            else
            {
                queryString = string.Format("<Where>{0}</Where>", dateInterval);
            }

            return queryString;
        }

        public static SPListItemCollection QueryRecurrencePatial(SPList list, SPQuery query, DateTime calendarDate, QueryReucrrenceScope scope)
        {
            // With ExpandRecurrence and CalendarDate set, recurring events come back as separate
            // occurrences within the scope window around calendarDate. The query's Query is
            // replaced with the overlap filter.
            query.ViewAttributes = "Scope=\"Recursive\"";
            query.ExpandRecurrence = true;
            query.CalendarDate = calendarDate;

            query.Query = GetRecurrencePatialQueryString(query.Query, scope);
            return list.GetItems(query);
        }

        public static SPListItemCollection QueryRecurrencePatial(SPList list, int itemId, DateTime calendarDate, QueryReucrrenceScope scope)
        {
            SPQuery query = new SPQuery();
            query.ViewAttributes = "Scope=\"Recursive\"";
            query.IncludeMandatoryColumns = true;
            query.ViewFields = string.Empty;
            // Filtering on one ID limits the result to that item's occurrences in the scope
            // window.
            query.Query = string.Format("<Where><Eq><FieldRef Name=\"ID\"/><Value Type=\"Integer\">{0}</Value></Eq></Where>", itemId);

            return QueryRecurrencePatial(list,query,calendarDate ,scope);
        }

        public static List<SPListItem> QueryRecurrencePatial(SPList list, SPQuery query, DateTime beginDate, DateTime endDate)
        {
            List<SPListItem> resultListItems = new List<SPListItem>();
            // The original begin, with its time of day, is kept for the final filter, while
            // beginDate and endDate are cut to midnight to place the windows.
            DateTime originalBeginDate = beginDate;

            beginDate = beginDate.Date;
            endDate = endDate.Date;

            // The comparison comes after truncation, so a begin later in the day than end, but on
            // the same day, is accepted.
            if (beginDate > endDate)
            {
                throw new ArgumentException("endDate");
            }
            //if less to day, equal to day
            if (beginDate == endDate)
            {
                SPListItemCollection items = QueryRecurrencePatial(list, query, beginDate, QueryReucrrenceScope.Day);
                foreach (SPListItem item in items)
                {
                    resultListItems.Add(item);
                }
            }
            else
            {
                // The window size follows the whole-day span: 1 day uses day windows, 2 to 7 days
                // use week windows, and more uses month windows. For example, 1 Mar to 20 Mar is
                // 19 days, so month queries run for 1 Mar and then 1 Apr. The loop stops once the
                // stepped date reaches endDate.
                TimeSpan ts = endDate - beginDate;
                int days = ts.Days;
                // Here days is exactly 1, so the loop runs two day queries, one for the begin day
                // and one for the end day.
                if (days <= 1)
                {
                    while (true)
                    {
                        SPListItemCollection items = QueryRecurrencePatial(list, query, beginDate, QueryReucrrenceScope.Day);
                        foreach (SPListItem item in items)
                        {
                            resultListItems.Add(item);
                        }

                        if (beginDate >= endDate)
                        {
                            break;
                        }
                        beginDate = beginDate.AddDays(1);
                    }
                }
                else if (days <= 7)
                {
                    // For example, a 3-day span queries the week around begin, then steps 7 days
                    // past endDate. It runs that second query and then stops. Occurrences outside
                    // the span are removed by the filter below.
                    while (true)
                    {
                        SPListItemCollection items = QueryRecurrencePatial(list, query, beginDate, QueryReucrrenceScope.Week);
                        foreach (SPListItem item in items)
                        {
                            resultListItems.Add(item);
                        }

                        if (beginDate >= endDate)
                        {
                            break;
                        }
                        beginDate = beginDate.AddDays(7);
                    }
                }
                else
                {
                    while (true)
                    {
                        SPListItemCollection items = QueryRecurrencePatial(list, query, beginDate, QueryReucrrenceScope.Month);
                        foreach (SPListItem item in items)
                        {
                            resultListItems.Add(item);
                        }
                        if (beginDate >= endDate)
                        {
                            break;
                        }
                        beginDate = beginDate.AddMonths(1);
                    }
                }
            }

            //Remove invalidate items
            {
                List<SPListItem> spListItems = new List<SPListItem>();
                {
                    List<string> orders = new List<string>();
                    // Windows overlap, so the same occurrence can come back more than once. Items
                    // are kept only when their start lies between the original begin and endDate
                    // at midnight, and only the first item for each item ID and start time is kept.
                    foreach (SPListItem item in resultListItems)
                    {
                        DateTime eventDate = (DateTime)item[SPBuiltInFieldId.StartDate];
                        if (eventDate >= originalBeginDate && eventDate <= endDate)
                        {
                            //Founded
                            string orderKey = item.ID + "|" + eventDate.Ticks;
                            // The key pairs item ID with start ticks, so two occurrences of the
                            // same item on different days are both kept, while the same occurrence
                            // returned by two windows is kept once.
                            if (!orders.Contains(orderKey))
                            {
                                spListItems.Add(item);
                                orders.Add(orderKey);
                            }
                        }
                    }

                    return spListItems;
                }
            }
        }

        /// <summary>
        /// Limits the range search to one item's occurrences by filtering on its ID.
        /// </summary>
        public static List<SPListItem> QueryRecurrencePatial(SPList list, int itemId, DateTime beginDate, DateTime endDate)
        {
            SPQuery query = new SPQuery();
            query.ViewAttributes = "Scope=\"Recursive\"";
            query.IncludeMandatoryColumns = true;
            query.ViewFields = string.Empty;
            query.Query = string.Format("<Where><Eq><FieldRef Name=\"ID\"/><Value Type=\"Integer\">{0}</Value></Eq></Where>", itemId);

            return QueryRecurrencePatial(list, query, beginDate, endDate);
        }

        public static SPListItem QueryRecurrenceFirst(SPList list, SPQuery query, DateTime beginDate, DateTime endDate)
        {     
            // Walks the same day, week or month windows as the range search, but returns the first
            // match found. It returns null when no window yields one.
            DateTime originalBeginDate = beginDate;

            beginDate = beginDate.Date;
            endDate = endDate.Date;

            if (beginDate > endDate)
            {
                throw new ArgumentException("endDate");
            }
            //if less to day, equal to day
            if (beginDate == endDate)
            {
                // In day windows the first returned item is taken without the start-date check
                // that week and month windows apply.
                SPListItemCollection items = QueryRecurrencePatial(list, query, beginDate, QueryReucrrenceScope.Day);
                if (items.Count > 0)
                {
                    return items[0];
                }
            }
            else
            {
                TimeSpan ts = endDate - beginDate;
                int days = ts.Days;
                if (days <= 1)
                {
                    while (true)
                    {
                        SPListItemCollection items = QueryRecurrencePatial(list, query, beginDate, QueryReucrrenceScope.Day);
                        if (items.Count > 0)
                        {
                            return items[0];
                        }

                        if (beginDate >= endDate)
                        {
                            break;
                        }
                        beginDate = beginDate.AddDays(1);
                    }
                }
                else if (days <= 7)
                {
                    while (true)
                    {
                        SPListItemCollection items = QueryRecurrencePatial(list, query, beginDate, QueryReucrrenceScope.Week);
                        foreach (SPListItem item in items)
                        {
                            // A week or month window can reach outside the span, so only starts
                            // between the original begin and endDate at midnight count.
                            DateTime eventDate = (DateTime)item[SPBuiltInFieldId.StartDate];
                            if (eventDate >= originalBeginDate && eventDate <= endDate)
                            {
                                //Founded
                                return item;
                            }
                        }
                        if (beginDate >= endDate)
                        {
                            break;
                        }
                        beginDate = beginDate.AddDays(7);
                    }
                }
                else
                {
                    while (true)
                    {
                        SPListItemCollection items = QueryRecurrencePatial(list, query, beginDate, QueryReucrrenceScope.Month);
                        foreach (SPListItem item in items)
                        {
                            DateTime eventDate = (DateTime)item[SPBuiltInFieldId.StartDate];
                            if (eventDate >= originalBeginDate && eventDate <= endDate)
                            {
                                //Founded
                                return item;
                            }
                        }
                        if (beginDate >= endDate)
                        {
                            break;
                        }
                        beginDate = beginDate.AddMonths(1);
                    }
                }
            }

            return null;
        }

        public static SPListItem QueryRecurrenceFirst(SPList list, int itemId, DateTime beginDate, DateTime endDate)
        {
            SPQuery query = new SPQuery();
            query.ViewAttributes = "Scope=\"Recursive\"";
            query.IncludeMandatoryColumns = true;
            query.ViewFields = string.Empty;
            query.Query = string.Format("<Where><Eq><FieldRef Name=\"ID\"/><Value Type=\"Integer\">{0}</Value></Eq></Where>", itemId);

            return QueryRecurrenceFirst(list, query, beginDate, endDate);
        }
    }
}
