// Stand-in for the Exchange server behind the Exchange Web Services managed API (part 009, Calendar Rollup): one
// mailbox's calendar kept as an XML file, which FindAppointments, Bind, Save, Update and Delete read and write.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Keeps one mailbox's calendar in an XML file, loaded and saved again on every call, where the
    /// library talks to an Exchange server. A series is stored once, with its Recurrence and its
    /// Deleted days. Find and Bind expand series into occurrences, and an edited occurrence is
    /// stored as its own element carrying MasterId.
    /// </summary>
    internal sealed class AppointmentStore
    {
        private const string DayFormat = "yyyyMMdd";
        private readonly string path;
        private readonly string mailbox;
        private readonly string host;

        internal AppointmentStore(Uri url, string mailbox)
        {
            // The folder comes from EWS_STORE, else ews-store under the temp folder.
            string folder = Environment.GetEnvironmentVariable("EWS_STORE");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "ews-store");
            Directory.CreateDirectory(folder);
            this.mailbox = mailbox;
            host = url.Host;
            // There is one file per host, URL path and mailbox; characters other than letters,
            // digits, dot, @ and hyphen become underscores.
            string name = Regex.Replace(url.Host + url.AbsolutePath + "." + mailbox, "[^A-Za-z0-9.@-]", "_");
            path = Path.Combine(folder, name + ".xml");
        }

        internal static string MasterIdOf(string id)
        {
            // Occurrence ids are built as masterId_yyyyMMdd, unlike Exchange's opaque ids, so the
            // master is everything before the last underscore; no underscore, or one at the start,
            // gives null.
            int underscore = id == null ? -1 : id.LastIndexOf('_');
            return underscore > 0 ? id.Substring(0, underscore) : null;
        }

        private XDocument Load()
        {
            return File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Calendar"));
        }

        private static XElement ById(XDocument doc, string id)
        {
            return doc.Root.Elements("Appointment").FirstOrDefault(e => (string)e.Attribute("Id") == id);
        }

        internal List<Appointment> Find(ExchangeService service, DateTime from, DateTime to)
        {
            XDocument doc = Load();
            var result = new List<Appointment>();
            foreach (XElement element in doc.Root.Elements("Appointment"))
            {
                Appointment appointment = Read(service, element);
                if (appointment.AppointmentType != AppointmentType.RecurringMaster)
                {
                    if (appointment.Start < to && appointment.End > from)
                        result.Add(appointment);
                    continue;
                }
                // Series are expanded here on each call, up to to.Date, rather than by a server;
                // deleted and edited days are skipped by Occurrence.
                foreach (DateTime day in appointment.Recurrence.Days(to.Date))
                {
                    Appointment occurrence = Occurrence(doc, service, element, day);
                    if (occurrence != null && occurrence.Start < to && occurrence.End > from)
                        result.Add(occurrence);
                }
            }
            return result;
        }

        /// <summary>The occurrence of the series on that day; null when it was deleted or edited (an exception stands for it).</summary>
        private Appointment Occurrence(XDocument doc, ExchangeService service, XElement master, DateTime day)
        {
            string id = (string)master.Attribute("Id") + "_" + day.ToString(DayFormat, CultureInfo.InvariantCulture);
            if (ById(doc, id) != null || master.Elements("Deleted").Any(d => (string)d.Attribute("Day") == day.ToString(DayFormat, CultureInfo.InvariantCulture)))
                return null;
            Appointment occurrence = Read(service, master);
            TimeSpan length = occurrence.End - occurrence.Start;
            occurrence.Start = day + occurrence.Start.TimeOfDay;
            occurrence.End = occurrence.Start + length;
            occurrence.Id = new ItemId(id);
            occurrence.ClearRecurrence();
            occurrence.AppointmentType = AppointmentType.Occurrence;
            return occurrence;
        }

        internal Appointment Bind(ExchangeService service, string id)
        {
            XDocument doc = Load();
            XElement element = ById(doc, id);
            if (element != null)
                return Read(service, element);
            string masterId = MasterIdOf(id);
            XElement master = masterId == null ? null : ById(doc, masterId);
            DateTime day;
            if (master != null && DateTime.TryParseExact(id.Substring(masterId.Length + 1), DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
            {
                Appointment series = Read(service, master);
                if (series.Recurrence != null && series.Recurrence.Days(day).Contains(day))
                {
                    Appointment occurrence = Occurrence(doc, service, master, day);
                    if (occurrence != null)
                        return occurrence;
                }
            }
            throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
        }

        internal void Add(Appointment appointment)
        {
            XDocument doc = Load();
            // Ids are fresh 32-hex-digit GUIDs, unlike Exchange's long opaque ids.
            appointment.Id = new ItemId(Guid.NewGuid().ToString("N"));
            appointment.AppointmentType = appointment.Recurrence != null ? AppointmentType.RecurringMaster : AppointmentType.Single;
            if (appointment.Organizer == null)
                appointment.Organizer = new EmailAddress(mailbox, mailbox + "@" + host);
            Stamp(appointment);
            doc.Root.Add(Write(appointment, null));
            doc.Save(path);
        }

        internal void Update(Appointment appointment)
        {
            XDocument doc = Load();
            XElement element = ById(doc, appointment.Id.UniqueId);
            string masterId = null;
            if (appointment.AppointmentType == AppointmentType.Occurrence || appointment.AppointmentType == AppointmentType.Exception)
            {
                masterId = MasterIdOf(appointment.Id.UniqueId);
                appointment.AppointmentType = AppointmentType.Exception;
            }
            else
            {
                if (element == null)
                    throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
                appointment.AppointmentType = appointment.Recurrence != null ? AppointmentType.RecurringMaster : AppointmentType.Single;
            }
            Stamp(appointment);
            XElement updated = Write(appointment, masterId);
            if (element != null)
            {
                // The series' Deleted days are carried over so an update doesn't bring deleted
                // occurrences back.
                updated.Add(element.Elements("Deleted"));
                element.ReplaceWith(updated);
            }
            else
            {
                doc.Root.Add(updated);
            }
            doc.Save(path);
        }

        internal void Delete(Appointment appointment)
        {
            XDocument doc = Load();
            string id = appointment.Id.UniqueId;
            XElement element = ById(doc, id);
            if (element != null)
                element.Remove();
            if (appointment.AppointmentType == AppointmentType.RecurringMaster)
            {
                // Deleting a series also removes its stored exceptions.
                doc.Root.Elements("Appointment").Where(e => (string)e.Attribute("MasterId") == id).Remove();
            }
            else if (appointment.AppointmentType == AppointmentType.Occurrence || appointment.AppointmentType == AppointmentType.Exception)
            {
                XElement master = ById(doc, MasterIdOf(id));
                if (master != null)
                    master.Add(new XElement("Deleted", new XAttribute("Day", id.Substring(id.LastIndexOf('_') + 1))));
            }
            else if (element == null)
            {
                throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The specified object was not found in the store.");
            }
            doc.Save(path);
        }

        internal IEnumerable<EmailAddress> People(ExchangeService service)
        {
            var people = new List<EmailAddress>();
            foreach (XElement element in Load().Root.Elements("Appointment"))
            {
                Appointment appointment = Read(service, element);
                if (appointment.Organizer != null)
                    people.Add(appointment.Organizer);
                people.AddRange(appointment.RequiredAttendees);
                people.AddRange(appointment.OptionalAttendees);
            }
            // People are deduplicated by address, ignoring case, keeping the first one seen.
            return people.GroupBy(p => p.Address, StringComparer.OrdinalIgnoreCase).Select(g => g.First());
        }

        private void Stamp(Appointment appointment)
        {
            appointment.Mailbox = mailbox;
            // The modified time is the local clock and the modifier the mailbox name, not values
            // set by a server.
            appointment.LastModifiedTime = DateTime.Now;
            appointment.LastModifiedName = mailbox;
        }

        private static string Date(DateTime value)
        {
            return value.ToString("s", CultureInfo.InvariantCulture);
        }

        private static DateTime Date(string value)
        {
            return DateTime.ParseExact(value, "s", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Time zones are not written, so StartTimeZone and EndTimeZone come back null after a
        /// read, where Exchange keeps them.
        /// </summary>
        private static XElement Write(Appointment a, string masterId)
        {
            var e = new XElement("Appointment",
                new XAttribute("Id", a.Id.UniqueId),
                new XAttribute("Type", a.AppointmentType),
                new XAttribute("Subject", a.Subject ?? string.Empty),
                new XAttribute("Start", Date(a.Start)),
                new XAttribute("End", Date(a.End)),
                new XAttribute("Location", a.Location ?? string.Empty),
                new XAttribute("AllDay", a.IsAllDayEvent),
                new XAttribute("Sensitivity", a.Sensitivity),
                new XAttribute("Modified", Date(a.LastModifiedTime)),
                new XAttribute("ModifiedBy", a.LastModifiedName ?? string.Empty),
                new XElement("Body", a.Body == null ? string.Empty : a.Body.Text));
            if (masterId != null)
                e.Add(new XAttribute("MasterId", masterId));
            if (a.Organizer != null)
                e.Add(new XElement("Organizer", new XAttribute("Name", a.Organizer.Name ?? string.Empty), new XAttribute("Address", a.Organizer.Address ?? string.Empty)));
            e.Add(new XElement("Required", a.RequiredAttendees.Select(p => new XElement("Attendee", new XAttribute("Name", p.Name ?? string.Empty), new XAttribute("Address", p.Address ?? string.Empty)))));
            e.Add(new XElement("Optional", a.OptionalAttendees.Select(p => new XElement("Attendee", new XAttribute("Name", p.Name ?? string.Empty), new XAttribute("Address", p.Address ?? string.Empty)))));
            Recurrence r = a.AppointmentType == AppointmentType.RecurringMaster ? a.Recurrence : null;
            if (r != null)
            {
                var re = new XElement("Recurrence", new XAttribute("Pattern", r.PatternName), new XAttribute("Start", Date(r.StartDate)));
                if (r.EndDate.HasValue)
                    re.Add(new XAttribute("End", Date(r.EndDate.Value)));
                if (r.NumberOfOccurrences.HasValue)
                    re.Add(new XAttribute("Count", r.NumberOfOccurrences.Value));
                var interval = r as Recurrence.IntervalPattern;
                if (interval != null)
                    re.Add(new XAttribute("Interval", interval.Interval));
                var weekly = r as Recurrence.WeeklyPattern;
                if (weekly != null)
                    re.Add(new XAttribute("Days", string.Join(",", weekly.DaysOfTheWeek)));
                var monthly = r as Recurrence.MonthlyPattern;
                if (monthly != null)
                    re.Add(new XAttribute("DayOfMonth", monthly.DayOfMonth));
                var relativeMonthly = r as Recurrence.RelativeMonthlyPattern;
                if (relativeMonthly != null)
                    re.Add(new XAttribute("DayOfTheWeek", relativeMonthly.DayOfTheWeek), new XAttribute("Index", relativeMonthly.DayOfTheWeekIndex));
                var yearly = r as Recurrence.YearlyPattern;
                if (yearly != null)
                    re.Add(new XAttribute("Month", yearly.Month), new XAttribute("DayOfMonth", yearly.DayOfMonth));
                var relativeYearly = r as Recurrence.RelativeYearlyPattern;
                if (relativeYearly != null)
                    re.Add(new XAttribute("Month", relativeYearly.Month), new XAttribute("DayOfTheWeek", relativeYearly.DayOfTheWeek), new XAttribute("Index", relativeYearly.DayOfTheWeekIndex));
                e.Add(re);
            }
            return e;
        }

        private Appointment Read(ExchangeService service, XElement e)
        {
            var a = new Appointment(service)
            {
                Id = new ItemId((string)e.Attribute("Id")),
                Mailbox = mailbox,
                AppointmentType = (AppointmentType)Enum.Parse(typeof(AppointmentType), (string)e.Attribute("Type")),
                Subject = (string)e.Attribute("Subject"),
                Start = Date((string)e.Attribute("Start")),
                End = Date((string)e.Attribute("End")),
                Location = (string)e.Attribute("Location"),
                IsAllDayEvent = (bool)e.Attribute("AllDay"),
                Sensitivity = (Sensitivity)Enum.Parse(typeof(Sensitivity), (string)e.Attribute("Sensitivity")),
                LastModifiedTime = Date((string)e.Attribute("Modified")),
                LastModifiedName = (string)e.Attribute("ModifiedBy"),
                Body = (string)e.Element("Body")
            };
            XElement organizer = e.Element("Organizer");
            if (organizer != null)
                a.Organizer = new EmailAddress((string)organizer.Attribute("Name"), (string)organizer.Attribute("Address"));
            foreach (XElement p in e.Elements("Required").Elements("Attendee"))
                a.RequiredAttendees.Add(new Attendee((string)p.Attribute("Name"), (string)p.Attribute("Address")));
            foreach (XElement p in e.Elements("Optional").Elements("Attendee"))
                a.OptionalAttendees.Add(new Attendee((string)p.Attribute("Name"), (string)p.Attribute("Address")));
            XElement re = e.Element("Recurrence");
            if (re != null)
                a.Recurrence = ReadRecurrence(re);
            return a;
        }

        private static Recurrence ReadRecurrence(XElement re)
        {
            DateTime start = Date((string)re.Attribute("Start"));
            int interval = (int?)re.Attribute("Interval") ?? 1;
            Recurrence r;
            switch ((string)re.Attribute("Pattern"))
            {
                case "Daily":
                    r = new Recurrence.DailyPattern(start, interval);
                    break;
                case "Weekly":
                    r = new Recurrence.WeeklyPattern(start, interval, ((string)re.Attribute("Days") ?? string.Empty)
                        .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(d => (DayOfTheWeek)Enum.Parse(typeof(DayOfTheWeek), d)).ToArray());
                    break;
                case "Monthly":
                    r = new Recurrence.MonthlyPattern(start, interval, (int)re.Attribute("DayOfMonth"));
                    break;
                case "RelativeMonthly":
                    r = new Recurrence.RelativeMonthlyPattern(start, interval, Parse<DayOfTheWeek>(re, "DayOfTheWeek"), Parse<DayOfTheWeekIndex>(re, "Index"));
                    break;
                case "Yearly":
                    r = new Recurrence.YearlyPattern(start, Parse<Month>(re, "Month"), (int)re.Attribute("DayOfMonth"));
                    break;
                default:
                    r = new Recurrence.RelativeYearlyPattern(start, Parse<Month>(re, "Month"), Parse<DayOfTheWeek>(re, "DayOfTheWeek"), Parse<DayOfTheWeekIndex>(re, "Index"));
                    break;
            }
            if (re.Attribute("End") != null)
                r.EndDate = Date((string)re.Attribute("End"));
            r.NumberOfOccurrences = (int?)re.Attribute("Count");
            return r;
        }

        private static T Parse<T>(XElement e, string name)
        {
            return (T)Enum.Parse(typeof(T), (string)e.Attribute(name));
        }
    }
}
