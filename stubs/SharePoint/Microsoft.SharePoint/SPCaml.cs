// Stand-in for Microsoft.SharePoint, which no registry serves: evaluation of the CAML that the product writes, on the
// in-memory items. Conditions: And, Or, Eq, Neq, Gt, Lt, Geq, Leq, Contains, BeginsWith, IsNull, IsNotNull, In
// (Values), Includes, NotIncludes, DateRangesOverlap; FieldRef by Name or ID (LookupId="TRUE" compares lookup ids);
// Value with Type (Text, Note, Choice, Integer, Counter, Number, Currency, DateTime with IncludeTimeValue, Boolean,
// Lookup, User, Guid ...) and the value elements Today (OffsetDays), Now, UserID, Week, Month, Year.
// OrderBy/GroupBy with FieldRef Ascending. Recurring events (RecurrenceData) are expanded into their occurrences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal class SPCaml
    {
        private readonly SPWeb web;
        private readonly SPQuery query;

        public SPCaml(SPWeb web, SPQuery query)
        {
            this.web = web;
            this.query = query;
        }

        private DateTime Anchor
        {
            get { return query != null && query.CalendarDate != DateTime.MinValue ? query.CalendarDate : DateTime.Now; }
        }

        public bool Matches(XElement condition, SPListItem item)
        {
            if (condition == null)
                return true;
            switch (condition.Name.LocalName)
            {
                case "And": return condition.Elements().All(c => Matches(c, item));
                case "Or": return condition.Elements().Any(c => Matches(c, item));
                case "IsNull": return string.IsNullOrEmpty(Raw(condition, item));
                case "IsNotNull": return !string.IsNullOrEmpty(Raw(condition, item));
                case "DateRangesOverlap": return Overlaps(condition, item);
                case "In":
                    {
                        XElement values = condition.Element("Values");
                        return values != null && values.Elements("Value").Any(v => Compare(condition, v, item, "Eq"));
                    }
                case "Eq": case "Neq": case "Gt": case "Lt": case "Geq": case "Leq":
                case "Contains": case "BeginsWith": case "Includes": case "NotIncludes":
                    return Compare(condition, condition.Element("Value"), item, condition.Name.LocalName);
                default:
                    throw new SPException("The CAML element " + condition.Name.LocalName + " is not understood.");
            }
        }

        private SPField FieldOf(XElement condition, SPListItem item)
        {
            XElement fieldRef = condition.Element("FieldRef");
            if (fieldRef == null)
                return null;
            Guid id = SPXml.GetGuid(fieldRef, "ID");
            if (id != Guid.Empty)
                return item.Fields.TryGetFieldByID(id);
            string name = SPXml.Get(fieldRef, "Name");
            return item.Fields.Cast<SPField>().FirstOrDefault(f => f.InternalName == name) ?? item.Fields.Find(name);
        }

        private string Raw(XElement condition, SPListItem item)
        {
            SPField field = FieldOf(condition, item);
            XElement fieldRef = condition.Element("FieldRef");
            return item.RawValue(field != null ? field.InternalName : SPXml.Get(fieldRef, "Name"));
        }

        private bool Compare(XElement condition, XElement valueElement, SPListItem item, string op)
        {
            SPField field = FieldOf(condition, item);
            XElement fieldRef = condition.Element("FieldRef");
            string raw = item.RawValue(field != null ? field.InternalName : SPXml.Get(fieldRef, "Name"));
            if (valueElement == null)
                return false;
            string type = SPXml.Get(valueElement, "Type", field == null ? "Text" : field.TypeAsString);
            bool byId = SPXml.GetBool(fieldRef, "LookupId");
            string wanted = ValueText(valueElement);

            if (raw == null)
                return op == "Neq" || op == "NotIncludes" ? !string.IsNullOrEmpty(wanted) : false;

            bool multi = raw.Contains(";#") && (type == "Lookup" || type == "User" || type == "LookupMulti" || type == "UserMulti"
                || type == "MultiChoice" || field is SPFieldLookup || field is SPFieldMultiChoice && !(field is SPFieldChoice));
            if (multi)
            {
                List<string> parts = Parts(raw, field, type, byId);
                bool any = parts.Any(p => Test(p, wanted, byId ? "Integer" : "Text", op == "Includes" || op == "NotIncludes" ? "Eq" : op, valueElement));
                if (op == "Neq")
                    return !parts.Any(p => Test(p, wanted, byId ? "Integer" : "Text", "Eq", valueElement));
                return op == "NotIncludes" ? !any : any;
            }
            if (type == "Lookup" || type == "User")
            {
                var lookup = new SPFieldLookupValue(raw);
                string side = byId || valueElement.Element("UserID") != null ? lookup.LookupId.ToString(CultureInfo.InvariantCulture) : lookup.LookupValue ?? raw;
                return Test(side, wanted, byId || valueElement.Element("UserID") != null ? "Integer" : "Text", op, valueElement);
            }
            return Test(raw, wanted, type, op, valueElement);
        }

        private static List<string> Parts(string raw, SPField field, string type, bool byId)
        {
            if (type == "MultiChoice" || field is SPFieldMultiChoice)
                return raw.Split(new[] { ";#" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            return SPFieldLookupValueCollection.Pairs(raw).Select(p => byId ? p[0] : p[1].Replace(";;", ";")).ToList();
        }

        /// <summary>The value's text: its content, or the value of Today, Now or UserID.</summary>
        private string ValueText(XElement value)
        {
            XElement today = value.Element("Today");
            if (today != null)
                return DateTime.Today.AddDays(SPXml.GetInt(today, "OffsetDays", SPXml.GetInt(today, "Offset"))).ToString("s", CultureInfo.InvariantCulture);
            if (value.Element("Now") != null)
                return DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
            if (value.Element("UserID") != null)
            {
                var user = new SPFieldLookupValue(web.CurrentUserLookupValue());
                return user.LookupId.ToString(CultureInfo.InvariantCulture);
            }
            return value.Value;
        }

        private bool Test(string raw, string wanted, string type, string op, XElement valueElement)
        {
            int order;
            switch (type)
            {
                case "Integer": case "Counter": case "Number": case "Currency": case "ModStat":
                    {
                        double left, right;
                        if (!double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out left)
                            || !double.TryParse(wanted, NumberStyles.Float, CultureInfo.InvariantCulture, out right))
                            return op == "Neq";
                        order = left.CompareTo(right);
                        break;
                    }
                case "DateTime":
                    {
                        DateTime? stored = SPFieldDateTime.ParseDate(raw);
                        DateTime? asked = QueryDate(wanted);
                        if (stored == null || asked == null)
                            return op == "Neq";
                        DateTime left = stored.Value, right = asked.Value;
                        if (!SPXml.GetBool(valueElement, "IncludeTimeValue"))
                        {
                            left = left.Date;
                            right = right.Date;
                        }
                        order = left.CompareTo(right);
                        break;
                    }
                case "Boolean": case "AllDayEvent": case "Recurrence": case "Attachments":
                    {
                        bool left = (bool?)SPFieldBoolean.ParseBool(raw) ?? false;
                        bool right = (bool?)SPFieldBoolean.ParseBool(wanted) ?? false;
                        order = left.CompareTo(right);
                        break;
                    }
                case "Guid": case "GUID":
                    {
                        Guid left, right;
                        order = Guid.TryParse(raw, out left) && Guid.TryParse(wanted, out right) ? left.CompareTo(right)
                            : string.Compare(raw, wanted, StringComparison.OrdinalIgnoreCase);
                        break;
                    }
                default:
                    if (op == "Contains")
                        return raw.IndexOf(wanted ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0;
                    if (op == "BeginsWith")
                        return raw.StartsWith(wanted ?? string.Empty, StringComparison.OrdinalIgnoreCase);
                    order = string.Compare(raw, wanted, StringComparison.OrdinalIgnoreCase);
                    break;
            }
            switch (op)
            {
                case "Eq": case "Includes": return order == 0;
                case "Neq": case "NotIncludes": return order != 0;
                case "Gt": return order > 0;
                case "Lt": return order < 0;
                case "Geq": return order >= 0;
                case "Leq": return order <= 0;
                case "Contains": return raw.IndexOf(wanted ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0;
                case "BeginsWith": return raw.StartsWith(wanted ?? string.Empty, StringComparison.OrdinalIgnoreCase);
                default: return false;
            }
        }

        /// <summary>A date of a query value: local time unless the query says its dates are UTC.</summary>
        private DateTime? QueryDate(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            DateTime value;
            bool utc = query != null && query.DatesInUtc;
            string plain = utc ? text : text.TrimEnd('Z');
            if (!DateTime.TryParse(plain, CultureInfo.InvariantCulture, utc ? DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal, out value))
                return null;
            return utc ? value.ToLocalTime() : value;
        }

        /// <summary>DateRangesOverlap: the item's start..end (first two FieldRefs) meets the range of the value
        /// (Now, Today, Week, Month, Year around the query's CalendarDate, or a date).</summary>
        private bool Overlaps(XElement condition, SPListItem item)
        {
            var refs = condition.Elements("FieldRef").Select(r => SPXml.Get(r, "Name")).ToList();
            if (refs.Count < 2)
                return true;
            DateTime? start = SPFieldDateTime.ParseDate(item.RawValue(refs[0]));
            DateTime? end = SPFieldDateTime.ParseDate(item.RawValue(refs[1])) ?? start;
            if (start == null)
                return false;
            XElement value = condition.Element("Value");
            DateTime from, to;
            DateTime anchor = Anchor.Date;
            if (value == null || value.Element("Month") != null)
            {
                from = new DateTime(anchor.Year, anchor.Month, 1).AddDays(-7);
                to = from.AddDays(7).AddMonths(1).AddDays(7);
            }
            else if (value.Element("Week") != null)
            {
                from = anchor.AddDays(-(int)anchor.DayOfWeek);
                to = from.AddDays(7);
            }
            else if (value.Element("Year") != null)
            {
                from = new DateTime(anchor.Year, 1, 1);
                to = from.AddYears(1);
            }
            else if (value.Element("Now") != null)
            {
                from = DateTime.Now;
                to = from;
            }
            else if (value.Element("Today") != null)
            {
                from = DateTime.Today;
                to = from.AddDays(1);
            }
            else
            {
                DateTime? at = QueryDate(value.Value);
                if (at == null)
                    return false;
                from = at.Value.Date;
                to = from.AddDays(1);
            }
            return start.Value < to && end.Value >= from;
        }

        public IEnumerable<SPListItem> Order(List<SPListItem> items, XElement orderBy)
        {
            if (orderBy == null || !orderBy.Elements("FieldRef").Any())
                return items.OrderBy(i => i.ID);
            IOrderedEnumerable<SPListItem> ordered = null;
            foreach (XElement fieldRef in orderBy.Elements("FieldRef"))
            {
                string name = SPXml.Get(fieldRef, "Name");
                bool ascending = SPXml.GetBool(fieldRef, "Ascending", true);
                Func<SPListItem, IComparable> key = i => SortKey(i, name);
                if (ordered == null)
                    ordered = ascending ? items.OrderBy(key, Comparer<IComparable>.Default) : items.OrderByDescending(key, Comparer<IComparable>.Default);
                else
                    ordered = ascending ? ordered.ThenBy(key, Comparer<IComparable>.Default) : ordered.ThenByDescending(key, Comparer<IComparable>.Default);
            }
            return ordered.ThenBy(i => i.ID);
        }

        private static IComparable SortKey(SPListItem item, string name)
        {
            SPField field = item.Fields.Cast<SPField>().FirstOrDefault(f => f.InternalName == name) ?? item.Fields.Find(name);
            string raw = item.RawValue(field == null ? name : field.InternalName);
            if (raw == null)
                return null;
            if (field == null)
                return raw;
            switch (field.Type)
            {
                case SPFieldType.Counter:
                case SPFieldType.Integer:
                case SPFieldType.Number:
                case SPFieldType.Currency:
                    double number;
                    return double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (IComparable)number : raw;
                case SPFieldType.DateTime:
                    return SPFieldDateTime.ParseDate(raw);
                case SPFieldType.Lookup:
                case SPFieldType.User:
                    return new SPFieldLookupValue(raw).LookupValue ?? raw;
                default:
                    return raw;
            }
        }

        /// <summary>Replaces each recurring event (fRecurrence with RecurrenceData) by its occurrences: copies of the
        /// item with EventDate and EndDate moved and RecurrenceID "ID.0.date".</summary>
        public List<SPListItem> Expand(List<SPListItem> items)
        {
            var result = new List<SPListItem>();
            foreach (SPListItem item in items)
            {
                string data = item.RawValue("RecurrenceData");
                bool recurs = (bool?)SPFieldBoolean.ParseBool(item.RawValue("fRecurrence")) ?? false;
                DateTime? start = SPFieldDateTime.ParseDate(item.RawValue("EventDate"));
                DateTime? end = SPFieldDateTime.ParseDate(item.RawValue("EndDate"));
                if (!recurs || string.IsNullOrEmpty(data) || start == null || end == null)
                {
                    result.Add(item);
                    continue;
                }
                TimeSpan length = end.Value.TimeOfDay - start.Value.TimeOfDay;
                if (length < TimeSpan.Zero)
                    length = length.Add(TimeSpan.FromDays(1));
                foreach (DateTime occurrence in Occurrences(XElement.Parse(data), start.Value, end.Value))
                {
                    var copy = new XElement(item.Element);
                    var instance = new SPListItem(item.ParentList, copy);
                    instance.SetStored("EventDate", SPFieldDateTime.FormatStored(occurrence));
                    instance.SetStored("EndDate", SPFieldDateTime.FormatStored(occurrence + length));
                    instance.SetStored("RecurrenceID", item.ID + ".0." + occurrence.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                    result.Add(instance);
                }
            }
            return result;
        }

        /// <summary>The starts of a series' occurrences (daily, weekly, monthly by day, yearly), up to its
        /// repeatInstances or windowEnd, and at most two years past the query's anchor.</summary>
        private IEnumerable<DateTime> Occurrences(XElement recurrence, DateTime start, DateTime seriesEnd)
        {
            XElement rule = recurrence.Element("rule") ?? recurrence;
            XElement repeat = rule.Element("repeat");
            if (repeat == null)
                yield break;
            int limit = int.MaxValue;
            XElement instances = rule.Element("repeatInstances");
            if (instances != null)
                int.TryParse(instances.Value, out limit);
            DateTime windowEnd = Anchor.AddYears(2);
            XElement window = rule.Element("windowEnd");
            DateTime? parsedEnd = window == null ? null : (DateTime?)DateTime.Parse(window.Value, CultureInfo.InvariantCulture);
            if (parsedEnd != null && parsedEnd.Value < windowEnd)
                windowEnd = parsedEnd.Value;
            if (instances == null && window == null && rule.Element("repeatForever") == null && seriesEnd > start && seriesEnd < windowEnd)
                windowEnd = seriesEnd;
            XElement pattern = repeat.Elements().FirstOrDefault();
            if (pattern == null)
                yield break;
            int count = 0;
            DateTime day = start;
            string[] weekDays = { "su", "mo", "tu", "we", "th", "fr", "sa" };
            while (count < limit && day <= windowEnd && count < 5000)
            {
                switch (pattern.Name.LocalName)
                {
                    case "daily":
                        if (SPXml.GetBool(pattern, "weekday") && (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday))
                        {
                            day = day.AddDays(1);
                            continue;
                        }
                        yield return day;
                        count++;
                        day = day.AddDays(SPXml.GetBool(pattern, "weekday") ? 1 : Math.Max(1, SPXml.GetInt(pattern, "dayFrequency", 1)));
                        break;
                    case "weekly":
                        {
                            int frequency = Math.Max(1, SPXml.GetInt(pattern, "weekFrequency", 1));
                            // Weeks always start on Sunday here. The rule's firstDayOfWeek element
                            // is ignored in this stub, although SharePoint writes it into
                            // RecurrenceData and uses it to split weeks.
                            DateTime weekStart = day.Date.AddDays(-(int)day.DayOfWeek);
                            for (int d = 0; d < 7 && count < limit; d++)
                            {
                                DateTime candidate = weekStart.AddDays(d) + start.TimeOfDay;
                                if (candidate < start || candidate > windowEnd || !SPXml.GetBool(pattern, weekDays[d]))
                                    continue;
                                yield return candidate;
                                count++;
                            }
                            day = weekStart.AddDays(7 * frequency) + start.TimeOfDay;
                            break;
                        }
                    case "monthly":
                        {
                            int dayOfMonth = SPXml.GetInt(pattern, "day", start.Day);
                            int frequency = Math.Max(1, SPXml.GetInt(pattern, "monthFrequency", 1));
                            DateTime candidate = new DateTime(day.Year, day.Month, Math.Min(dayOfMonth, DateTime.DaysInMonth(day.Year, day.Month))) + start.TimeOfDay;
                            if (candidate >= start && candidate <= windowEnd)
                            {
                                yield return candidate;
                                count++;
                            }
                            day = new DateTime(day.Year, day.Month, 1).AddMonths(frequency) + start.TimeOfDay;
                            break;
                        }
                    case "yearly":
                        {
                            int month = SPXml.GetInt(pattern, "month", start.Month);
                            int dayOfMonth = SPXml.GetInt(pattern, "day", start.Day);
                            int frequency = Math.Max(1, SPXml.GetInt(pattern, "yearFrequency", 1));
                            DateTime candidate = new DateTime(day.Year, month, Math.Min(dayOfMonth, DateTime.DaysInMonth(day.Year, month))) + start.TimeOfDay;
                            if (candidate >= start && candidate <= windowEnd)
                            {
                                yield return candidate;
                                count++;
                            }
                            day = new DateTime(day.Year, 1, 1).AddYears(frequency) + start.TimeOfDay;
                            break;
                        }
                    // Other patterns, such as the monthlyByDay and yearlyByDay forms of
                    // SharePoint's recurrence XML, give only the series start in this stub.
                    // SharePoint expands them into their occurrences.
                    default:
                        yield return start;
                        yield break;
                }
            }
        }
    }
}
