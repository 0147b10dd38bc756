// Stand-in for the Exchange Web Services managed API's ExchangeService (part 009, Calendar Rollup). There is no
// Exchange server here: the service keeps each mailbox's calendar in a local store (AppointmentStore), one XML file
// per server URL and mailbox, in the folder of the setting EWS_STORE (default: "ews-store" in the temporary folder).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Microsoft.Exchange.WebServices.Data
{
    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion) : this(requestedServerVersion, TimeZoneInfo.Local) { }

        public ExchangeService(ExchangeVersion requestedServerVersion, TimeZoneInfo timeZone)
        {
            RequestedServerVersion = requestedServerVersion;
            TimeZone = timeZone;
        }

        public ExchangeVersion RequestedServerVersion { get; private set; }

        public TimeZoneInfo TimeZone { get; private set; }

        public Uri Url { get; set; }

        public ExchangeCredentials Credentials { get; set; }

        public bool UseDefaultCredentials { get; set; }

        /// <summary>The mailbox of the signed-in account: the user name of the credentials, without a domain.</summary>
        internal string DefaultMailbox
        {
            get
            {
                string user = null;
                var web = Credentials as WebCredentials;
                if (web != null)
                    user = ((NetworkCredential)web.Credentials).UserName;
                else if (Credentials is OAuthCredentials || UseDefaultCredentials)
                    user = Environment.UserName;
                if (string.IsNullOrEmpty(user))
                    throw new ServiceRequestException("The request failed: no credentials were given.");
                int at = user.IndexOf('@');
                return at > 0 ? user.Substring(0, at) : user;
            }
        }

        internal AppointmentStore Store(string mailbox)
        {
            if (Url == null)
                throw new ServiceRequestException("The Url property on the ExchangeService object must be set.");
            return new AppointmentStore(Url, string.IsNullOrEmpty(mailbox) ? DefaultMailbox : mailbox);
        }

        public FindItemsResults<Appointment> FindAppointments(WellKnownFolderName parentFolderName, CalendarView calendarView)
        {
            return FindAppointments(new FolderId(parentFolderName, null), calendarView);
        }

        /// <summary>The appointments of the mailbox's calendar that overlap the view: single ones, the occurrences of the
        /// series and their edited occurrences. More than the view's maximum is an error, as on the server.</summary>
        public FindItemsResults<Appointment> FindAppointments(FolderId parentFolderId, CalendarView calendarView)
        {
            AppointmentStore store = Store(parentFolderId.Mailbox);
            List<Appointment> found = store.Find(this, calendarView.StartDate, calendarView.EndDate);
            if (found.Count > calendarView.MaxItemsReturned)
                throw new ServiceResponseException(ServiceError.ErrorMaximumValueExceeded, "The calendar view has more appointments than it may return.");
            return new FindItemsResults<Appointment>(found.OrderBy(a => a.Start).ToList());
        }

        /// <summary>Loads the properties of found items; the local store's items already carry all of them.</summary>
        public void LoadPropertiesForItems(IEnumerable<Item> items, PropertySet propertySet)
        {
            foreach (Item item in items)
            {
                var appointment = item as Appointment;
                if (appointment == null || appointment.Service != this)
                    throw new ServiceRequestException("The item was not found by this service.");
            }
        }

        /// <summary>The people of the mailbox's appointments (organizers and attendees) whose name or address contains the text.</summary>
        public List<EmailAddress> ResolveName(string nameToResolve)
        {
            AppointmentStore store = Store(null);
            return store.People(this)
                .Where(p => (p.Name ?? string.Empty).IndexOf(nameToResolve, StringComparison.OrdinalIgnoreCase) >= 0
                    || (p.Address ?? string.Empty).IndexOf(nameToResolve, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
        }
    }
}
