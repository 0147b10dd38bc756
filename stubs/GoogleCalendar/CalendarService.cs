// Stand-in for the Google Calendar API client's CalendarService and its resources (Google.Apis.CalendarV3): the
// members part 009 (Calendar Rollup) calls. There is no Google server here: each request reads or writes the
// calendars of the signed-in account in the local store (CalendarStore): the user the service account acts for, else
// the service account itself.
using System;
using System.Collections.Generic;
using Google.Apis.Auth.OAuth2;
using Google.Apis.CalendarV3.Data;
using Google.Apis.Services;

namespace Google.Apis.CalendarV3
{
    public class CalendarService : BaseClientService
    {
        public CalendarService(Initializer initializer) : base(initializer)
        {
            // The library's CalendarService accepts any credential in its initializer. This stub
            // throws unless the credential is a service account credential, and it uses that
            // credential only to choose which account's store file is read.
            var credential = initializer.HttpClientInitializer as ServiceAccountCredential;
            if (credential == null)
                throw new ArgumentException("The calendar service needs a service account credential.", "initializer");
            Store = new CalendarStore(string.IsNullOrEmpty(credential.User) ? credential.Id : credential.User);
            Events = new EventsResource(this);
            Calendars = new CalendarsResource(this);
            CalendarList = new CalendarListResource(this);
        }

        internal CalendarStore Store { get; private set; }

        public override string Name { get { return "calendar"; } }

        public override string BaseUri { get { return "https://www.googleapis.com/calendar/v3/"; } }

        public override string BasePath { get { return "calendar/v3/"; } }

        public override IList<string> Features { get { return new string[0]; } }

        public virtual EventsResource Events { get; private set; }

        public virtual CalendarsResource Calendars { get; private set; }

        public virtual CalendarListResource CalendarList { get; private set; }

        public class Scope
        {
            public static string Calendar = "https://www.googleapis.com/auth/calendar";
        }
    }

    public class CalendarsResource
    {
        private readonly CalendarService service;

        internal CalendarsResource(CalendarService service)
        {
            this.service = service;
        }

        public virtual GetRequest Get(string calendarId)
        {
            return new GetRequest(service, calendarId);
        }

        public class GetRequest
        {
            private readonly CalendarService service;
            private readonly string calendarId;

            internal GetRequest(CalendarService service, string calendarId)
            {
                this.service = service;
                this.calendarId = calendarId;
            }

            public Data.Calendar Execute()
            {
                return service.Store.GetCalendar(calendarId);
            }
        }
    }

    public class CalendarListResource
    {
        private readonly CalendarService service;

        internal CalendarListResource(CalendarService service)
        {
            this.service = service;
        }

        public virtual ListRequest List()
        {
            return new ListRequest(service);
        }

        public class ListRequest
        {
            private readonly CalendarService service;

            internal ListRequest(CalendarService service)
            {
                this.service = service;
            }

            public Data.CalendarList Execute()
            {
                return new Data.CalendarList { Items = service.Store.ListCalendars() };
            }
        }
    }

    public class EventsResource
    {
        private readonly CalendarService service;

        internal EventsResource(CalendarService service)
        {
            this.service = service;
        }

        public virtual ListRequest List(string calendarId) { return new ListRequest(service, calendarId); }

        public virtual InstancesRequest Instances(string calendarId, string eventId) { return new InstancesRequest(service, calendarId, eventId); }

        public virtual GetRequest Get(string calendarId, string eventId) { return new GetRequest(service, calendarId, eventId); }

        public virtual InsertRequest Insert(Event body, string calendarId) { return new InsertRequest(service, body, calendarId); }

        public virtual UpdateRequest Update(Event body, string calendarId, string eventId) { return new UpdateRequest(service, body, calendarId, eventId); }

        public virtual DeleteRequest Delete(string calendarId, string eventId) { return new DeleteRequest(service, calendarId, eventId); }

        public class ListRequest
        {
            private readonly CalendarService service;
            private readonly string calendarId;

            internal ListRequest(CalendarService service, string calendarId)
            {
                this.service = service;
                this.calendarId = calendarId;
            }

            public DateTime? TimeMin { get; set; }

            public DateTime? TimeMax { get; set; }

            /// <summary>
            /// This stub ignores ShowDeleted. Deleted events are removed from the store, so they
            /// never come back. The Calendar API returns them with status cancelled when this is
            /// true.
            /// </summary>
            public bool? ShowDeleted { get; set; }

            /// <summary>The events that fall in the range: single events, edited occurrences and the series (unexpanded).</summary>
            public Events Execute()
            {
                // This stub returns every matching event at once, with no NextPageToken. The
                // Calendar API pages its results.
                return new Events { Items = service.Store.ListEvents(calendarId, TimeMin ?? DateTime.MinValue, TimeMax ?? DateTime.MaxValue) };
            }
        }

        public class InstancesRequest
        {
            private readonly CalendarService service;
            private readonly string calendarId;
            private readonly string eventId;

            internal InstancesRequest(CalendarService service, string calendarId, string eventId)
            {
                this.service = service;
                this.calendarId = calendarId;
                this.eventId = eventId;
            }

            public DateTime? TimeMin { get; set; }

            public DateTime? TimeMax { get; set; }

            public bool? ShowDeleted { get; set; }

            /// <summary>The series' occurrences in the range, edited ones as edited.</summary>
            public Events Execute()
            {
                return new Events { Items = service.Store.Instances(calendarId, eventId, TimeMin ?? DateTime.MinValue, TimeMax ?? DateTime.MaxValue.AddDays(-1)) };
            }
        }

        public class GetRequest
        {
            private readonly CalendarService service;
            private readonly string calendarId;
            private readonly string eventId;

            internal GetRequest(CalendarService service, string calendarId, string eventId)
            {
                this.service = service;
                this.calendarId = calendarId;
                this.eventId = eventId;
            }

            public Event Execute()
            {
                return service.Store.GetEvent(calendarId, eventId);
            }
        }

        public class InsertRequest
        {
            private readonly CalendarService service;
            private readonly Event body;
            private readonly string calendarId;

            internal InsertRequest(CalendarService service, Event body, string calendarId)
            {
                this.service = service;
                this.body = body;
                this.calendarId = calendarId;
            }

            public Event Execute()
            {
                // This stub always gives the event a new id, even when the body already carries
                // one. It returns the caller's own body object with that id set, whereas the
                // library returns a new object read from the server's reply.
                return service.Store.SaveEvent(calendarId, null, body);
            }
        }

        public class UpdateRequest
        {
            private readonly CalendarService service;
            private readonly Event body;
            private readonly string calendarId;
            private readonly string eventId;

            internal UpdateRequest(CalendarService service, Event body, string calendarId, string eventId)
            {
                this.service = service;
                this.body = body;
                this.calendarId = calendarId;
                this.eventId = eventId;
            }

            public Event Execute()
            {
                return service.Store.SaveEvent(calendarId, eventId, body);
            }
        }

        public class DeleteRequest
        {
            private readonly CalendarService service;
            private readonly string calendarId;
            private readonly string eventId;

            internal DeleteRequest(CalendarService service, string calendarId, string eventId)
            {
                this.service = service;
                this.calendarId = calendarId;
                this.eventId = eventId;
            }

            public string Execute()
            {
                service.Store.DeleteEvent(calendarId, eventId);
                return string.Empty;
            }
        }
    }
}
