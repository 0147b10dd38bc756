// Stand-in for the Exchange Web Services managed API: ids, views, property sets and the small value types of
// appointments that part 009 (Calendar Rollup) uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Ids, views, property lists, addresses and result lists that the calls exchange; an ItemId
    /// equals another with the same UniqueId.
    /// </summary>
    public sealed class ItemId
    {
        public ItemId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as ItemId;
            return other != null && other.UniqueId == UniqueId;
        }

        public override int GetHashCode()
        {
            return UniqueId == null ? 0 : UniqueId.GetHashCode();
        }

        public override string ToString()
        {
            return UniqueId;
        }
    }

    public sealed class FolderId
    {
        public FolderId(WellKnownFolderName folderName) : this(folderName, null) { }

        public FolderId(WellKnownFolderName folderName, string mailbox)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public WellKnownFolderName FolderName { get; private set; }

        public string Mailbox { get; private set; }
    }

    public sealed class CalendarView
    {
        /// <summary>
        /// No limit becomes int.MaxValue here; in the library MaxItemsReturned is nullable and
        /// stays null.
        /// </summary>
        public CalendarView(DateTime startDate, DateTime endDate) : this(startDate, endDate, int.MaxValue) { }

        public CalendarView(DateTime startDate, DateTime endDate, int maxItemsReturned)
        {
            StartDate = startDate;
            EndDate = endDate;
            MaxItemsReturned = maxItemsReturned;
        }

        public DateTime StartDate { get; private set; }

        public DateTime EndDate { get; private set; }

        public int MaxItemsReturned { get; private set; }

        public PropertySet PropertySet { get; set; }
    }

    public class PropertyDefinitionBase
    {
        internal PropertyDefinitionBase(string name)
        {
            Name = name;
        }

        internal string Name { get; private set; }
    }

    /// <summary>The properties to load. The local store always has every property at hand, so it only lists them.</summary>
    public sealed class PropertySet : IEnumerable<PropertyDefinitionBase>
    {
        private readonly List<PropertyDefinitionBase> properties = new List<PropertyDefinitionBase>();

        /// <summary>
        /// IdOnly is one shared list that Add changes for every user, where the library's IdOnly is
        /// read-only and Add throws.
        /// </summary>
        public static readonly PropertySet IdOnly = new PropertySet();

        public PropertySet(params PropertyDefinitionBase[] properties)
        {
            this.properties.AddRange(properties);
        }

        public void Add(PropertyDefinitionBase property)
        {
            properties.Add(property);
        }

        public IEnumerator<PropertyDefinitionBase> GetEnumerator() { return properties.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class ItemSchema
    {
        public static readonly PropertyDefinitionBase Subject = new PropertyDefinitionBase("Subject");
        public static readonly PropertyDefinitionBase Body = new PropertyDefinitionBase("Body");
        public static readonly PropertyDefinitionBase Sensitivity = new PropertyDefinitionBase("Sensitivity");
    }

    public static class AppointmentSchema
    {
        public static readonly PropertyDefinitionBase Start = new PropertyDefinitionBase("Start");
        public static readonly PropertyDefinitionBase End = new PropertyDefinitionBase("End");
        public static readonly PropertyDefinitionBase IsAllDayEvent = new PropertyDefinitionBase("IsAllDayEvent");
        public static readonly PropertyDefinitionBase Location = new PropertyDefinitionBase("Location");
        public static readonly PropertyDefinitionBase Organizer = new PropertyDefinitionBase("Organizer");
        public static readonly PropertyDefinitionBase Recurrence = new PropertyDefinitionBase("Recurrence");
        public static readonly PropertyDefinitionBase IsRecurring = new PropertyDefinitionBase("IsRecurring");
        public static readonly PropertyDefinitionBase RequiredAttendees = new PropertyDefinitionBase("RequiredAttendees");
        public static readonly PropertyDefinitionBase OptionalAttendees = new PropertyDefinitionBase("OptionalAttendees");
        public static readonly PropertyDefinitionBase AppointmentType = new PropertyDefinitionBase("AppointmentType");
    }

    public class EmailAddress
    {
        public EmailAddress(string name, string address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; set; }

        public string Address { get; set; }
    }

    public sealed class Attendee : EmailAddress
    {
        public Attendee(string name, string address) : base(name, address) { }
    }

    public sealed class AttendeeCollection : IEnumerable<Attendee>
    {
        private readonly List<Attendee> attendees = new List<Attendee>();

        public int Count { get { return attendees.Count; } }

        public void Add(Attendee attendee)
        {
            attendees.Add(attendee);
        }

        public IEnumerator<Attendee> GetEnumerator() { return attendees.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class MessageBody
    {
        public MessageBody(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public static implicit operator MessageBody(string text)
        {
            return new MessageBody(text);
        }

        public static implicit operator string(MessageBody body)
        {
            return body == null ? null : body.Text;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public sealed class FindItemsResults<TItem> : IEnumerable<TItem>
    {
        private readonly List<TItem> items;

        internal FindItemsResults(List<TItem> items)
        {
            this.items = items;
        }

        public System.Collections.ObjectModel.Collection<TItem> Items
        {
            get { return new System.Collections.ObjectModel.Collection<TItem>(items); }
        }

        /// <summary>
        /// TotalCount counts only the returned items, not a total reported by a server.
        /// </summary>
        public int TotalCount { get { return items.Count; } }

        public IEnumerator<TItem> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
