/*
 * Defines the settings every calendar data source profile shares: identity, display colors, column
 * mappings, item URLs and add/edit/delete permissions. The XmlInclude list lets XML serialization
 * of the base type write and read back each concrete source profile. Helpers map event column
 * names to localized captions and resolve the effective color scheme against the site-wide
 * BasicSettingProfile. Others deep-copy a profile through DataContractSerializer and check the
 * current SharePoint user against a PermissionProfile. ClientCanEdit and ClientCanDelete are left
 * out of XML and are filled per request from those permission checks.
 */
using Microsoft.SharePoint;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    [XmlInclude(typeof(SPListAccessorProfile))]
    [XmlInclude(typeof(ExchangeAccessorProfile))]
    [XmlInclude(typeof(GoogleAccessorProfile))]
    [XmlInclude(typeof(ECTAccessorProfile))]
    [XmlInclude(typeof(EDBAccessorProfile))]
    public abstract class CalendarAccessorProfileBase : ICalendarAccessorProfile
    {
        /// <summary>
        /// Stays Guid.Empty until a caller assigns an ID.
        /// </summary>
        private Guid id = Guid.Empty;

        public CalendarAccessorProfileBase()
        {
        }

        public Guid ID
        {
            get => this.id;
            set => this.id = value;
        }

        public string Title { get; set; }

        public string Description { get; set; }

        public string CalendarUrl { get; set; }

        public string Color { get; set; }

        public bool ByDefaultColor { get; set; }

        public string TextColor { get; set; }

        public string BorderColor { get; set; }

        public virtual bool Enabled { get; set; }

        public bool Readonly { get; set; }

        public bool IsDefaultAccessor { get; set; }

        public CalendarAccessorType AccessorType { get; set; }

        public List<string> ViewFields { get; set; }

        /// <summary>
        /// Computed from ViewFields, so ViewFields must be non-null. It drops the columns already
        /// mapped to title, start, end and all-day, and describes each remaining name as a Text
        /// field whose display name equals its internal name. Example: ViewFields Title, EventDate,
        /// Location with TitleColumnName Title and StartDateColumnName EventDate yields one entry,
        /// for Location. Both XML and script serialization ignore it because it is derived.
        /// </summary>
        [XmlIgnore]
        [ScriptIgnore]
        public virtual List<FieldInfo> ViewFieldsWithTypeInfo => this.ViewFields.Where(v => v != this.TitleColumnName && v != this.StartDateColumnName && v != this.EndDateColumnName && v != this.IsAllDayColumnName)
            .Select(v => new FieldInfo() { InternalName = v, TypeAsString = "Text", DisplayName = v }).ToList();

        public List<CalendarItemStyleRule> StyleRules { get; set; }

        public DateTime Modified { get; set; }

        public string ModifiedBy { get; set; }

        public string NewItemUrl { get; set; }

        public string ViewItemUrl { get; set; }

        public string EditItemUrl { get; set; }

        public string TitleColumnName { get; set; }

        public string DescColumnName { get; set; }

        public string LocationColumnName { get; set; }

        public string StartDateColumnName { get; set; }

        public string EndDateColumnName { get; set; }

        public string IsAllDayColumnName { get; set; }

        public string SummaryColumnName { get; set; }

        public bool StartDateIsDateOnly { get; set; }

        public bool EndDateIsDateOnly { get; set; }

        public PermissionProfile AddPermission { get; set; }

        public PermissionProfile EditPermission { get; set; }

        public PermissionProfile DeletePermission { get; set; }

        /// <summary>
        /// Not stored in XML; CalendarContext.SetAccessorEventPermission sets it per request from
        /// EditPermission, and ClientCanDelete from DeletePermission.
        /// </summary>
        [XmlIgnore]
        public bool ClientCanEdit
        {
            get;set;            
        }
        [XmlIgnore]
        public bool ClientCanDelete
        {
            get;
            set;
        }
        /// <summary>
        /// Maps a source column name to a field type string: AllDayEvent and Recurrence keep their
        /// own names, Subject becomes Mapping, and anything else, including null, falls to Text.
        /// </summary>
        protected string GetNewTypeFrinSource(string sourceName)
        {
            switch (sourceName)
            {
                case "AllDayEvent":
                    return "AllDayEvent";
                case "Recurrence":
                    return "Recurrence";
                case "Subject":
                    return "Mapping";
                default:
                    return "Text";
            }
        }

        /// <summary>
        /// Turns an EventColumn name into its localized caption from the Core resources. Enum.Parse
        /// throws for null and for names that are not EventColumn members, so the default branch
        /// only returns the input for members without a case here.
        /// </summary>
        protected string ReturnViewFieldsName(string sourceName)
        {
            var returnValue = "";
            switch ((EventColumn)Enum.Parse(typeof(EventColumn), sourceName))
            {
                case EventColumn.Subject:
                    returnValue = ColumnNameTitle;
                    break;
                case EventColumn.Start:
                    returnValue = ColumnNameStartTime;
                    break;
                case EventColumn.End:
                    returnValue = ColumnNameEndTime;
                    break;
                case EventColumn.Location:
                    returnValue = ColumnNameLocation;
                    break;
                case EventColumn.Description:
                    returnValue = ColumnNameDescription;
                    break;
                case EventColumn.AllDayEvent:
                    returnValue = ColumnNameAllDayEvent;
                    break;
                case EventColumn.Recurrence:
                    returnValue = ColumnNameRecurrence;
                    break;
                case EventColumn.OptionalAttendees:
                    returnValue = ColumnNameOptionalAttendees;
                    break;
                case EventColumn.Organizer:
                    returnValue = ColumnNameOrganizer;
                    break;
                case EventColumn.RequiredAttendees:
                    returnValue = ColumnNameRequiredAttendees;
                    break;
                default:
                    returnValue = sourceName;
                    break;
            }
            return returnValue;
        }



        /// <summary>
        /// Each caption getter reads the resource text again on every access; nothing is cached.
        /// </summary>
        protected static string ColumnNameTitle
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameTitle);
            }
        }

        protected static string ColumnNameStartTime
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameStartTime);
            }
        }

        protected static string ColumnNameEndTime
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameEndTime);
            }
        }

        protected static string ColumnNameLocation
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameLocation);
            }
        }

        protected static string ColumnNameDescription
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameDescription);
            }
        }

        protected static string ColumnNameAllDayEvent
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameAllDayEvent);
            }
        }
        protected static string ColumnNameRecurrence
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameRecurrence);
            }
        }

        protected static string ColumnNameOrganizer
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameOrganizer);
            }
        }

        protected static string ColumnNameRequiredAttendees
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameRequiredAttendees);
            }
        }
        protected static string ColumnNameOptionalAttendees
        {
            get
            {
                return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameOptionalAttendees);
            }
        }
        /// <summary>
        /// Resolves which colors a profile renders with. Example: ByDefaultColor true and
        /// setting.ColorByDefault true returns null, meaning no explicit colors. ByDefaultColor
        /// false returns the profile's own Color, TextColor and BorderColor whatever the setting
        /// says, and setting is never dereferenced on that path, so it may be null there.
        /// ByDefaultColor true with ColorByDefault false returns the setting's three colors.
        /// </summary>
        internal ColorScheme MixinBasicSettingColor(BasicSettingProfile setting)
        {
            if (ByDefaultColor && setting.ColorByDefault)
            {
                return null;
            }
            ColorScheme color = new ColorScheme();
            if (!ByDefaultColor)
            {
                color.BackgroundColor = Color;
                color.FrontColor = TextColor;
                color.BorderColor = BorderColor;
            }
            else
            {
                color.BackgroundColor = setting.BackgroundColor;
                color.FrontColor = setting.TextColor;
                color.BorderColor = setting.BorderColor;
            }
            return color;
        }
        /// <summary>
        /// Produces a separate instance of the same runtime type by writing this object to a memory
        /// stream with DataContractSerializer and reading it back, so callers can change the copy
        /// without touching the original.
        /// </summary>
        internal CalendarAccessorProfileBase Clone()
        {
            var stream = new MemoryStream();
            var formatter = new DataContractSerializer(this.GetType());
            formatter.WriteObject(stream, this);
            stream.Position = 0;
            return formatter.ReadObject(stream) as CalendarAccessorProfileBase;
        }

        /// <summary>
        /// The add, edit and delete checks differ only in which PermissionProfile they pass.
        /// </summary>
        internal bool CanUserAddEvent(SPWeb web)
        {

            return DoesUserHavePermission(this.AddPermission, web); ;
        }

        internal bool CanUserEditEvent(SPWeb web)
        {
            return DoesUserHavePermission(this.EditPermission, web);
        }

        internal bool CanUserDeleteEvent(SPWeb web)
        {
            return DoesUserHavePermission(this.DeletePermission, web);
        }

        /// <summary>
        /// A null permission means unrestricted and returns true for anyone. Otherwise a null
        /// current user gets false and the literal system account login always passes. Any other
        /// user passes when the profile is ByDefault or CalendarUtility finds that user among
        /// permission.People.
        /// </summary>
        private static bool DoesUserHavePermission(PermissionProfile permission, SPWeb web)
        {
            bool succeed = permission == null;
            var user = web.CurrentUser;
            if (!succeed && user != null)
            {
                if (user.LoginName == "SHAREPOINT\\system")
                {
                    succeed = true;
                }
                else
                {
                    succeed = permission.ByDefault || CalendarUtility.DoesContainCurrentUser(permission.People, web);
                }
            }
            return succeed;

        }
    }
}
