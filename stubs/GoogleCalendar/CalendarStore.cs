// Stand-in for the Google Calendar server (part 009, Calendar Rollup): the calendars of one service account kept as
// an XML file in the folder of the setting GOOGLE_CALENDAR_STORE (default: "google-calendar-store" in the temporary
// folder). A series' occurrence has the id "seriesId_yyyyMMdd"; an edited one is kept under that id with the
// series' id as RecurringEventId, a deleted one is noted on the series. The primary calendar's id is the account's.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Google.Apis.CalendarV3.Data;

namespace Google.Apis.CalendarV3
{
    internal sealed class CalendarStore
    {
        private const string DayFormat = "yyyyMMdd";
        private readonly string path;
        private readonly string account;

        internal CalendarStore(string account)
        {
            this.account = account;
            string folder = Environment.GetEnvironmentVariable("GOOGLE_CALENDAR_STORE");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "google-calendar-store");
            Directory.CreateDirectory(folder);
            path = Path.Combine(folder, Regex.Replace(account ?? "anonymous", "[^A-Za-z0-9.@-]", "_") + ".xml");
        }

        private XDocument Load()
        {
            // This stub creates the primary calendar with the time zone UTC, whatever the
            // account's own setting is. Google reports the account's own time zone for the primary
            // calendar.
            XDocument doc = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Account"));
            // The account's primary calendar (its id is the account's address) is always there.
            if (!doc.Root.Elements("Calendar").Any(c => (string)c.Attribute("Id") == account))
                doc.Root.AddFirst(new XElement("Calendar", new XAttribute("Id", account), new XAttribute("Summary", account), new XAttribute("TimeZone", "UTC")));
            return doc;
        }

        private static GoogleApiException NotFound(string what)
        {
            return new GoogleApiException("calendar", "Not Found [404]: " + what);
        }

        private XElement Calendar(XDocument doc, string calendarId)
        {
            XElement calendar = doc.Root.Elements("Calendar").FirstOrDefault(c => (string)c.Attribute("Id") == calendarId);
            if (calendar == null)
                throw NotFound("calendar " + calendarId);
            return calendar;
        }

        internal Data.Calendar GetCalendar(string calendarId)
        {
            XElement c = Calendar(Load(), calendarId);
            return new Data.Calendar { Id = (string)c.Attribute("Id"), Summary = (string)c.Attribute("Summary"), TimeZone = (string)c.Attribute("TimeZone") };
        }

        internal IList<CalendarListEntry> ListCalendars()
        {
            return Load().Root.Elements("Calendar")
                .Select(c => new CalendarListEntry { Id = (string)c.Attribute("Id"), Summary = (string)c.Attribute("Summary") }).ToList();
        }

        internal IList<Event> ListEvents(string calendarId, DateTime from, DateTime to)
        {
            var result = new List<Event>();
            foreach (XElement e in Calendar(Load(), calendarId).Elements("Event"))
            {
                Event ev = Read(e);
                DateTime start = Start(ev), end = End(ev);
                // A series is returned whenever its first occurrence starts before the upper
                // bound, even if its RRULE ends before the lower bound. The Calendar API returns a
                // series only when one of its occurrences falls in the range.
                if (ev.Recurrence != null ? start < to : start < to && end > from)
                    result.Add(ev);
            }
            return result;
        }

        internal IList<Event> Instances(string calendarId, string eventId, DateTime from, DateTime to)
        {
            XElement calendar = Calendar(Load(), calendarId);
            XElement series = calendar.Elements("Event").FirstOrDefault(e => (string)e.Attribute("Id") == eventId);
            if (series == null)
                throw NotFound("event " + eventId);
            var result = new List<Event>();
            foreach (DateTime day in Days(Read(series), to.Date))
            {
                Event instance = Instance(calendar, series, day);
                if (instance != null && Start(instance) < to && End(instance) > from)
                    result.Add(instance);
            }
            return result;
        }

        internal Event GetEvent(string calendarId, string eventId)
        {
            XElement calendar = Calendar(Load(), calendarId);
            XElement e = calendar.Elements("Event").FirstOrDefault(x => (string)x.Attribute("Id") == eventId);
            if (e != null)
                return Read(e);
            int underscore = eventId.LastIndexOf('_');
            XElement series = underscore > 0 ? calendar.Elements("Event").FirstOrDefault(x => (string)x.Attribute("Id") == eventId.Substring(0, underscore)) : null;
            DateTime day;
            if (series != null && DateTime.TryParseExact(eventId.Substring(underscore + 1), DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out day)
                && Days(Read(series), day).Contains(day))
            {
                Event instance = Instance(calendar, series, day);
                if (instance != null)
                    return instance;
            }
            throw NotFound("event " + eventId);
        }

        internal Event SaveEvent(string calendarId, string eventId, Event body)
        {
            XDocument doc = Load();
            XElement calendar = Calendar(doc, calendarId);
            if (eventId == null)
            {
                body.Id = Guid.NewGuid().ToString("N");
            }
            else
            {
                body.Id = eventId;
                int underscore = eventId.LastIndexOf('_');
                XElement existing = calendar.Elements("Event").FirstOrDefault(x => (string)x.Attribute("Id") == eventId);
                if (existing == null && underscore <= 0)
                    throw NotFound("event " + eventId);
                if (existing != null)
                    existing.Remove();
                else
                    body.RecurringEventId = eventId.Substring(0, underscore);
            }
            calendar.Add(Write(body));
            doc.Save(path);
            return body;
        }

        internal void DeleteEvent(string calendarId, string eventId)
        {
            XDocument doc = Load();
            XElement calendar = Calendar(doc, calendarId);
            XElement e = calendar.Elements("Event").FirstOrDefault(x => (string)x.Attribute("Id") == eventId);
            int underscore = eventId.LastIndexOf('_');
            XElement series = underscore > 0 ? calendar.Elements("Event").FirstOrDefault(x => (string)x.Attribute("Id") == eventId.Substring(0, underscore)) : null;
            if (e == null && series == null)
                throw NotFound("event " + eventId);
            if (e != null)
            {
                // Deleting removes the event and its edited occurrences from the file, so nothing
                // reports them again. Google keeps deleted events with status cancelled and
                // answers a second delete with 410. Here a second delete gives 404, or, for a
                // series occurrence, just adds another Cancelled note.
                e.Remove();
                calendar.Elements("Event").Where(x => (string)x.Attribute("RecurringEventId") == eventId).Remove();
            }
            if (series != null)
                series.Add(new XElement("Cancelled", new XAttribute("Day", eventId.Substring(underscore + 1))));
            doc.Save(path);
        }

        private static Event Instance(XElement calendar, XElement series, DateTime day)
        {
            string dayText = day.ToString(DayFormat, CultureInfo.InvariantCulture);
            string id = (string)series.Attribute("Id") + "_" + dayText;
            if (series.Elements("Cancelled").Any(c => (string)c.Attribute("Day") == dayText))
                return null;
            XElement edited = calendar.Elements("Event").FirstOrDefault(x => (string)x.Attribute("Id") == id);
            if (edited != null)
                return Read(edited);
            Event instance = Read(series);
            TimeSpan length = End(instance) - Start(instance);
            instance.Id = id;
            instance.RecurringEventId = (string)series.Attribute("Id");
            instance.Recurrence = null;
            if (instance.Start.DateTime.HasValue)
            {
                instance.Start.DateTime = day + instance.Start.DateTime.Value.TimeOfDay;
                instance.End.DateTime = instance.Start.DateTime + length;
            }
            else
            {
                instance.Start.Date = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                instance.End.Date = (day + length).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return instance;
        }

        /// <summary>
        /// This stub compares times as written and ignores TimeZone and offsets. The Calendar API
        /// places each time on the absolute timeline before comparing.
        /// </summary>
        private static DateTime Start(Event e)
        {
            return e.Start.DateTime ?? DateTime.Parse(e.Start.Date, CultureInfo.InvariantCulture);
        }

        private static DateTime End(Event e)
        {
            return e.End.DateTime ?? DateTime.Parse(e.End.Date, CultureInfo.InvariantCulture);
        }

        /// <summary>The days of a series' occurrences up to the last day asked for, from its RRULE (FREQ DAILY, WEEKLY
        /// with BYDAY, MONTHLY with BYMONTHDAY, an ordinal BYDAY or the start's day, YEARLY; INTERVAL, COUNT, UNTIL).</summary>
        private static IEnumerable<DateTime> Days(Event series, DateTime lastDay)
        {
            string rule = (series.Recurrence ?? new List<string>()).FirstOrDefault(r => r.StartsWith("RRULE:", StringComparison.Ordinal));
            if (rule == null)
                yield break;
            var parts = rule.Substring(6).Split(';').Select(p => p.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
            DateTime first = Start(series).Date;
            int interval = parts.ContainsKey("INTERVAL") ? int.Parse(parts["INTERVAL"], CultureInfo.InvariantCulture) : 1;
            int? count = parts.ContainsKey("COUNT") ? int.Parse(parts["COUNT"], CultureInfo.InvariantCulture) : (int?)null;
            DateTime? until = parts.ContainsKey("UNTIL")
                ? DateTime.ParseExact(parts["UNTIL"].Substring(0, 8), DayFormat, CultureInfo.InvariantCulture) : (DateTime?)null;
            string[] weekDays = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };
            var byDay = parts.ContainsKey("BYDAY") ? parts["BYDAY"].Split(',') : new[] { weekDays[(int)first.DayOfWeek] };
            int n = 0;
            for (int step = 0; step < 5000; step++)
            {
                var candidates = new List<DateTime>();
                switch (parts.ContainsKey("FREQ") ? parts["FREQ"] : "DAILY")
                {
                    case "WEEKLY":
                        DateTime week = first.AddDays(-(int)first.DayOfWeek).AddDays(7 * interval * step);
                        candidates.AddRange(Enumerable.Range(0, 7).Select(d => week.AddDays(d)).Where(d => byDay.Contains(weekDays[(int)d.DayOfWeek])));
                        break;
                    case "MONTHLY":
                        DateTime month = new DateTime(first.Year, first.Month, 1).AddMonths(interval * step);
                        if (parts.ContainsKey("BYDAY"))
                        {
                            // "2TU": the month's second Tuesday; "-1FR": its last Friday.
                            string code = byDay[0].Substring(byDay[0].Length - 2);
                            int ordinal = int.Parse(byDay[0].Substring(0, byDay[0].Length - 2), CultureInfo.InvariantCulture);
                            var days = Enumerable.Range(0, DateTime.DaysInMonth(month.Year, month.Month)).Select(d => month.AddDays(d))
                                .Where(d => weekDays[(int)d.DayOfWeek] == code).ToList();
                            int index = ordinal > 0 ? ordinal - 1 : days.Count + ordinal;
                            if (index >= 0 && index < days.Count)
                                candidates.Add(days[index]);
                            break;
                        }
                        int monthDay = parts.ContainsKey("BYMONTHDAY") ? int.Parse(parts["BYMONTHDAY"], CultureInfo.InvariantCulture) : first.Day;
                        if (monthDay <= DateTime.DaysInMonth(month.Year, month.Month))
                            candidates.Add(new DateTime(month.Year, month.Month, monthDay));
                        break;
                    case "YEARLY":
                        int year = first.Year + interval * step;
                        if (first.Day <= DateTime.DaysInMonth(year, first.Month))
                            candidates.Add(new DateTime(year, first.Month, first.Day));
                        break;
                    default:
                        candidates.Add(first.AddDays(interval * step));
                        break;
                }
                foreach (DateTime day in candidates.Where(d => d >= first))
                {
                    if (day > lastDay || (until.HasValue && day > until.Value) || (count.HasValue && n >= count.Value))
                        yield break;
                    n++;
                    yield return day;
                }
            }
        }

        private static XElement Write(Event e)
        {
            // This stub keeps only these fields. Attendees, reminders, colour and the other Event
            // fields are dropped. ETag, Created, Updated and HtmlLink are never filled in when an
            // event is read back, unlike events that come from Google.
            var x = new XElement("Event",
                new XAttribute("Id", e.Id),
                new XAttribute("Summary", e.Summary ?? string.Empty),
                new XAttribute("Description", e.Description ?? string.Empty),
                new XAttribute("Location", e.Location ?? string.Empty),
                new XAttribute("Visibility", e.Visibility ?? "default"),
                new XAttribute("Status", e.Status ?? "confirmed"),
                WriteTime("Start", e.Start),
                WriteTime("End", e.End));
            if (!string.IsNullOrEmpty(e.RecurringEventId))
                x.Add(new XAttribute("RecurringEventId", e.RecurringEventId));
            if (e.Recurrence != null)
                x.Add(e.Recurrence.Select(r => new XElement("Rule", r)));
            return x;
        }

        private static XElement WriteTime(string name, EventDateTime t)
        {
            var x = new XElement(name);
            if (t.DateTime.HasValue)
                x.Add(new XAttribute("DateTime", t.DateTime.Value.ToString("s", CultureInfo.InvariantCulture)));
            else
                x.Add(new XAttribute("Date", DateTime.Parse(t.Date, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
            if (t.TimeZone != null)
                x.Add(new XAttribute("TimeZone", t.TimeZone));
            return x;
        }

        private static EventDateTime ReadTime(XElement x)
        {
            var t = new EventDateTime { Date = (string)x.Attribute("Date"), TimeZone = (string)x.Attribute("TimeZone") };
            if (x.Attribute("DateTime") != null)
                t.DateTime = DateTime.ParseExact((string)x.Attribute("DateTime"), "s", CultureInfo.InvariantCulture);
            return t;
        }

        private static Event Read(XElement x)
        {
            var rules = x.Elements("Rule").Select(r => r.Value).ToList();
            return new Event
            {
                Id = (string)x.Attribute("Id"),
                Summary = (string)x.Attribute("Summary"),
                Description = (string)x.Attribute("Description"),
                Location = (string)x.Attribute("Location"),
                Visibility = (string)x.Attribute("Visibility"),
                Kind = "calendar#event",
                Status = (string)x.Attribute("Status"),
                Start = ReadTime(x.Element("Start")),
                End = ReadTime(x.Element("End")),
                RecurringEventId = (string)x.Attribute("RecurringEventId"),
                Recurrence = rules.Count > 0 ? rules : null
            };
        }
    }
}
