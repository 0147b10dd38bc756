// Stand-in for the Google Calendar API client's data classes (Google.Apis.CalendarV3.Data): the members part 009
// (Calendar Rollup) uses.
using System;
using System.Collections.Generic;

namespace Google.Apis.CalendarV3.Data
{
    public class EventDateTime
    {
        /// <summary>The day of an all-day event ("yyyy-MM-dd").</summary>
        public string Date { get; set; }

        public DateTime? DateTime { get; set; }

        public string TimeZone { get; set; }
    }

    public class Event
    {
        public string Id { get; set; }

        public string Summary { get; set; }

        public string Description { get; set; }

        public string Location { get; set; }

        public string Visibility { get; set; }

        /// <summary>"calendar#event".</summary>
        public string Kind { get; set; }

        /// <summary>"confirmed", "tentative" or "cancelled".</summary>
        public string Status { get; set; }

        public EventDateTime Start { get; set; }

        public EventDateTime End { get; set; }

        /// <summary>The series' rules ("RRULE:FREQ=WEEKLY;BYDAY=MO"), null for an event that does not recur.</summary>
        public IList<string> Recurrence { get; set; }

        /// <summary>For an occurrence of a series, the series' id.</summary>
        public string RecurringEventId { get; set; }
    }

    public class Events
    {
        public IList<Event> Items { get; set; }
    }

    public class Calendar
    {
        public string Id { get; set; }

        public string Summary { get; set; }

        public string TimeZone { get; set; }
    }

    public class CalendarListEntry
    {
        public string Id { get; set; }

        public string Summary { get; set; }
    }

    public class CalendarList
    {
        public IList<CalendarListEntry> Items { get; set; }
    }
}
