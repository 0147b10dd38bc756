// Stand-in for the Exchange Web Services managed API's Appointment (part 009, Calendar Rollup): an appointment of a
// mailbox's calendar in the local store. A series' occurrence has the id "masterId_yyyyMMdd"; an edited occurrence
// (an exception) is kept under that id, a deleted one is noted on its series.
using System;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>An item of a mailbox's folder; the calendar's items are appointments.</summary>
    public abstract class Item
    {
    }

    /// <summary>
    /// Reads and writes itself through the service's AppointmentStore: Save adds it and sets its
    /// id, Update and Delete need that id, and Bind rebuilds one from the file.
    /// </summary>
    public class Appointment : Item
    {
        private Recurrence recurrence;

        public Appointment(ExchangeService service)
        {
            if (service == null)
                throw new ArgumentNullException("service");
            Service = service;
            RequiredAttendees = new AttendeeCollection();
            OptionalAttendees = new AttendeeCollection();
        }

        internal ExchangeService Service { get; private set; }

        internal string Mailbox { get; set; }

        public ItemId Id { get; internal set; }

        public string Subject { get; set; }

        public MessageBody Body { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public string Location { get; set; }

        public bool IsAllDayEvent { get; set; }

        public Sensitivity Sensitivity { get; set; }

        public EmailAddress Organizer { get; internal set; }

        public AttendeeCollection RequiredAttendees { get; private set; }

        public AttendeeCollection OptionalAttendees { get; private set; }

        public TimeZoneInfo StartTimeZone { get; set; }

        public TimeZoneInfo EndTimeZone { get; set; }

        public DateTime LastModifiedTime { get; internal set; }

        public string LastModifiedName { get; internal set; }

        public AppointmentType AppointmentType { get; internal set; }

        public bool IsRecurring
        {
            get { return AppointmentType != AppointmentType.Single; }
        }

        public Recurrence Recurrence
        {
            get { return recurrence; }
            set
            {
                if (AppointmentType == AppointmentType.Occurrence || AppointmentType == AppointmentType.Exception)
                    throw new ServiceRequestException("An occurrence of a series has no recurrence of its own.");
                recurrence = value;
            }
        }

        internal void ClearRecurrence()
        {
            recurrence = null;
        }

        public static Appointment Bind(ExchangeService service, ItemId id)
        {
            return service.Store(null).Bind(service, id.UniqueId);
        }

        public static Appointment BindToRecurringMaster(ExchangeService service, ItemId occurrenceId)
        {
            string masterId = AppointmentStore.MasterIdOf(occurrenceId.UniqueId);
            if (masterId == null)
                throw new ServiceResponseException(ServiceError.ErrorItemNotFound, "The item is no occurrence of a series.");
            return service.Store(null).Bind(service, masterId);
        }

        /// <summary>Saves a new appointment in the calendar of the service's mailbox.</summary>
        public void Save(WellKnownFolderName destinationFolderName, SendInvitationsMode sendInvitationsMode)
        {
            if (Id != null)
                throw new ServiceRequestException("This appointment was already saved; call Update.");
            // The folder name and invitation mode are ignored; unlike the library, no invitations
            // are sent.
            Service.Store(Mailbox).Add(this);
        }

        public void Save(FolderId destinationFolderId, SendInvitationsMode sendInvitationsMode)
        {
            Mailbox = destinationFolderId.Mailbox;
            Save(destinationFolderId.FolderName, sendInvitationsMode);
        }

        /// <summary>
        /// Both modes are ignored; no updates or cancellations are sent.
        /// </summary>
        public void Update(ConflictResolutionMode conflictResolutionMode, SendInvitationsOrCancellationsMode sendInvitationsOrCancellationsMode)
        {
            if (Id == null)
                throw new ServiceRequestException("This appointment is not saved yet; call Save.");
            Service.Store(Mailbox).Update(this);
        }

        /// <summary>
        /// deleteMode is ignored.
        /// </summary>
        public void Delete(DeleteMode deleteMode)
        {
            if (Id == null)
                throw new ServiceRequestException("This appointment is not saved.");
            Service.Store(Mailbox).Delete(this);
        }
    }
}
