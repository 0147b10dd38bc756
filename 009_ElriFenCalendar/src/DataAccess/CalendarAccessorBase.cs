using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ElriFen.Calendar.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Taxonomy;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Base class for Calendar accessor, it should be inherited by all concret accessor like SPListAccessor.
    /// </summary>
    internal abstract class CalendarAccessorBase : ICalendarAccessor
    {
        /// <summary>
        /// Time zone mapping information dictionary, key is SharePoint time zone ID, value is Microsoft official TimeZoneInfo ID.
        /// </summary>
        protected static Dictionary<String, String> TimeZoneMappingInfo = new Dictionary<string, string>();

        /// <summary>
        /// Initializes static members of the <see cref="CalendarAccessorBase" /> class.
        /// Mapping time zone Id between SharePoint and Microsoft TimeZoneInfo.
        /// </summary>
        static CalendarAccessorBase() 
        {
            // Clear runs before the adds because Dictionary.Add throws on a duplicate key, so the
            // table must start empty. Several SharePoint IDs map to the same TimeZoneInfo ID, but
            // each key appears only once.
            TimeZoneMappingInfo.Clear();
            TimeZoneMappingInfo.Add("39", "Dateline Standard Time");
            TimeZoneMappingInfo.Add("16", "Samoa Standard Time");
            TimeZoneMappingInfo.Add("15", "Hawaiian Standard Time");
            TimeZoneMappingInfo.Add("14", "Alaskan Standard Time");
            TimeZoneMappingInfo.Add("13", "Pacific Standard Time");
            TimeZoneMappingInfo.Add("78", "Pacific Standard Time (Mexico)");
            TimeZoneMappingInfo.Add("12", "Mountain Standard Time");
            TimeZoneMappingInfo.Add("77", "Mountain Standard Time (Mexico)");
            TimeZoneMappingInfo.Add("38", "US Mountain Standard Time");
            TimeZoneMappingInfo.Add("36", "Canada Central Standard Time");
            TimeZoneMappingInfo.Add("37", "Central Standard Time (Mexico)");
            TimeZoneMappingInfo.Add("11", "Central Standard Time");
            TimeZoneMappingInfo.Add("55", "Central America Standard Time");
            TimeZoneMappingInfo.Add("34", "US Eastern Standard Time");
            TimeZoneMappingInfo.Add("10", "Eastern Standard Time");
            TimeZoneMappingInfo.Add("35", "SA Pacific Standard Time");
            TimeZoneMappingInfo.Add("88", "Venezuela Standard Time");
            TimeZoneMappingInfo.Add("65", "Pacific SA Standard Time");
            TimeZoneMappingInfo.Add("33", "SA Western Standard Time");
            TimeZoneMappingInfo.Add("81", "Central Brazilian Standard Time");
            TimeZoneMappingInfo.Add("9", "Atlantic Standard Time");
            TimeZoneMappingInfo.Add("91", "Paraguay Standard Time");
            TimeZoneMappingInfo.Add("28", "Newfoundland Standard Time");
            TimeZoneMappingInfo.Add("90", "Montevideo Standard Time");
            TimeZoneMappingInfo.Add("60", "Greenland Standard Time");
            TimeZoneMappingInfo.Add("32", "SA Eastern Standard Time");
            TimeZoneMappingInfo.Add("85", "Argentina Standard Time");
            TimeZoneMappingInfo.Add("8", "E. South America Standard Time");
            TimeZoneMappingInfo.Add("30", "Mid-Atlantic Standard Time");
            TimeZoneMappingInfo.Add("53", "Cape Verde Standard Time");
            TimeZoneMappingInfo.Add("29", "Azores Standard Time");
            TimeZoneMappingInfo.Add("86", "GMT Standard Time");
            TimeZoneMappingInfo.Add("93", "GMT Standard Time");
            TimeZoneMappingInfo.Add("2", "GMT Standard Time");
            TimeZoneMappingInfo.Add("31", "GMT Standard Time");
            TimeZoneMappingInfo.Add("4", "W. Europe Standard Time");
            TimeZoneMappingInfo.Add("6", "Central Europe Standard Time");
            TimeZoneMappingInfo.Add("3", "Romance Standard Time");
            TimeZoneMappingInfo.Add("57", "Central European Standard Time");
            TimeZoneMappingInfo.Add("69", "W. Central Africa Standard Time");
            TimeZoneMappingInfo.Add("83", "Namibia Standard Time");
            TimeZoneMappingInfo.Add("79", "Jordan Standard Time");
            TimeZoneMappingInfo.Add("5", "GTB Standard Time");
            TimeZoneMappingInfo.Add("80", "Middle East Standard Time");
            TimeZoneMappingInfo.Add("49", "Egypt Standard Time");
            TimeZoneMappingInfo.Add("50", "South Africa Standard Time");
            TimeZoneMappingInfo.Add("59", "FLE Standard Time");
            TimeZoneMappingInfo.Add("27", "Israel Standard Time");
            TimeZoneMappingInfo.Add("7", "E. Europe Standard Time");
            TimeZoneMappingInfo.Add("26", "Arabic Standard Time");
            TimeZoneMappingInfo.Add("74", "Arab Standard Time");
            TimeZoneMappingInfo.Add("51", "Russian Standard Time");
            TimeZoneMappingInfo.Add("56", "E. Africa Standard Time");
            TimeZoneMappingInfo.Add("25", "Iran Standard Time");
            TimeZoneMappingInfo.Add("24", "Arabian Standard Time");
            TimeZoneMappingInfo.Add("54", "Azerbaijan Standard Time");
            TimeZoneMappingInfo.Add("89", "Mauritius Standard Time");
            TimeZoneMappingInfo.Add("82", "Georgian Standard Time");
            TimeZoneMappingInfo.Add("84", "Caucasus Standard Time");
            TimeZoneMappingInfo.Add("48", "Afghanistan Standard Time");
            TimeZoneMappingInfo.Add("58", "Ekaterinburg Standard Time");
            TimeZoneMappingInfo.Add("87", "Pakistan Standard Time");
            TimeZoneMappingInfo.Add("47", "West Asia Standard Time");
            TimeZoneMappingInfo.Add("23", "India Standard Time");
            TimeZoneMappingInfo.Add("66", "Sri Lanka Standard Time");
            TimeZoneMappingInfo.Add("62", "Nepal Standard Time");
            TimeZoneMappingInfo.Add("71", "Central Asia Standard Time");
            TimeZoneMappingInfo.Add("46", "N. Central Asia Standard Time");
            TimeZoneMappingInfo.Add("61", "Myanmar Standard Time");
            TimeZoneMappingInfo.Add("22", "SE Asia Standard Time");
            TimeZoneMappingInfo.Add("64", "North Asia Standard Time");
            TimeZoneMappingInfo.Add("45", "China Standard Time");
            TimeZoneMappingInfo.Add("63", "North Asia East Standard Time");
            TimeZoneMappingInfo.Add("21", "Singapore Standard Time");
            TimeZoneMappingInfo.Add("73", "W. Australia Standard Time");
            TimeZoneMappingInfo.Add("75", "Taipei Standard Time");
            TimeZoneMappingInfo.Add("94", "Ulaanbaatar Standard Time");
            TimeZoneMappingInfo.Add("20", "Tokyo Standard Time");
            TimeZoneMappingInfo.Add("72", "Korea Standard Time");
            TimeZoneMappingInfo.Add("70", "Yakutsk Standard Time");
            TimeZoneMappingInfo.Add("19", "Cen. Australia Standard Time");
            TimeZoneMappingInfo.Add("44", "AUS Central Standard Time");
            TimeZoneMappingInfo.Add("18", "E. Australia Standard Time");
            TimeZoneMappingInfo.Add("76", "AUS Eastern Standard Time");
            TimeZoneMappingInfo.Add("43", "West Pacific Standard Time");
            TimeZoneMappingInfo.Add("42", "Tasmania Standard Time");
            TimeZoneMappingInfo.Add("68", "Vladivostok Standard Time");
            TimeZoneMappingInfo.Add("41", "Magadan Standard Time");
            TimeZoneMappingInfo.Add("17", "New Zealand Standard Time");
            TimeZoneMappingInfo.Add("40", "Fiji Standard Time");
            TimeZoneMappingInfo.Add("92", "Kamchatka Standard Time");
            TimeZoneMappingInfo.Add("67", "Tonga Standard Time");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarAccessorBase"/> class.
        /// </summary>
        public CalendarAccessorBase()
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarAccessorBase"/> class.
        /// </summary>
        /// <param name="profile">The profile.</param>
        public CalendarAccessorBase(ICalendarAccessorProfile profile)
        {
            // This constructor needs a live SPContext, so it only works inside a SharePoint
            // request. Web and RegionalSettings are taken from the current request, not from the
            // profile.
            Web = SPContext.Current.Web;
            this.RegionalSettings = SPContext.Current.RegionalSettings;
            this.Profile = profile;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        public ICalendarAccessorProfile Profile { get; set; }

        /// <summary>
        /// Gets or sets the regional settings.
        /// </summary>
        /// <value>
        /// The regional settings.
        /// </value>
        protected SPRegionalSettings RegionalSettings { get; set; }

        /// <summary>
        /// Gets or sets the web.
        /// </summary>
        /// <value>
        /// The web.
        /// </value>
        protected SPWeb Web { get; set; }

        /// <summary>
        /// Gets the column name title.
        /// </summary>
        /// <value>
        /// The column name title.
        /// </value>
        protected static String ColumnNameTitle
        {
            // Column and message names are read from the resource manager on every access, so they
            // follow the current resource culture and are never cached.
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameTitle); }
        }

        /// <summary>
        /// Gets the name of the column name start time.
        /// </summary>
        /// <value>
        /// The name of the column name start time.
        /// </value>
        protected static String ColumnNameStartTime
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameStartTime); }
        }

        /// <summary>
        /// Gets the name of the column name end time.
        /// </summary>
        /// <value>
        /// The name of the column name end time.
        /// </value>
        protected static String ColumnNameEndTime
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameEndTime); }
        }

        /// <summary>
        /// Gets the name of the column name location.
        /// </summary>
        /// <value>
        /// The name of the column name location.
        /// </value>
        protected static String ColumnNameLocation
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameLocation); }
        }

        /// <summary>
        /// Gets the name of the column name description.
        /// </summary>
        /// <value>
        /// The name of the column name description.
        /// </value>
        protected static String ColumnNameDescription
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameDescription); }
        }

        /// <summary>
        /// Gets the name of the column name organier.
        /// </summary>
        /// <value>
        /// The name of the column name organier.
        /// </value>
        protected static String ColumnNameOrganizer
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameOrganizer); }
        }

        /// <summary>
        /// Gets the name of the column name required attendees.
        /// </summary>
        /// <value>
        /// The name of the column name required attendees.
        /// </value>
        protected static String ColumnNameRequiredAttendees
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameRequiredAttendees); }
        }

        /// <summary>
        /// Gets the name of the column name optional attendees.
        /// </summary>
        /// <value>
        /// The name of the column name optional attendees.
        /// </value>
        protected static String ColumnNameOptionalAttendees
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameOptionalAttendees); }
        }

        /// <summary>
        /// Gets the name of the column name all day event.
        /// </summary>
        /// <value>
        /// The name of the column name all day event.
        /// </value>
        protected static String ColumnNameAllDayEvent
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameAllDayEvent); }
        }

        /// <summary>
        /// Gets the name of the column name recurrence.
        /// </summary>
        /// <value>
        /// The name of the column name recurrence.
        /// </value>
        protected static String ColumnNameRecurrence
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EventManagementColumnNameRecurrence); }
        }

        /// <summary>
        /// Gets the retrieve events failed message format.
        /// </summary>
        /// <value>
        /// The retrieve events failed message format.
        /// </value>
        protected static String RetrieveEventsFailedMessageFormat
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageRetrieveEventsFailed); }
        }

        /// <summary>
        /// Gets the add event failed message format.
        /// </summary>
        /// <value>
        /// The add event failed message format.
        /// </value>
        protected static String AddEventFailedMessageFormat
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageAddEventFailed); }
        }

        /// <summary>
        /// Gets the update event failed message format.
        /// </summary>
        /// <value>
        /// The update event failed message format.
        /// </value>
        protected static String UpdateEventFailedMessageFormat
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageUpdateEventFailed); }
        }

        /// <summary>
        /// Gets the delete event failed message format.
        /// </summary>
        /// <value>
        /// The delete event failed message format.
        /// </value>
        protected static String DeleteEventFailedMessageFormat
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageDeleteEventFailed); }
        }

        /// <summary>
        /// Gets the event does not exist message.
        /// </summary>
        /// <value>
        /// The event does not exist message.
        /// </value>
        protected static String EventDoesNotExistMessage
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageEventDoesNotExist); }
        }

        /// <summary>
        /// Gets the access denied.
        /// </summary>
        /// <value>
        /// The access denied.
        /// </value>
        protected static String AccessDenied
        {
            get { return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ErrorMessageAccessDenied); }
        }
        #endregion

        #region Interface ICalendarAccessor implementation
        /// <summary>
        /// Gets calendar items from accessor.
        /// </summary>
        /// <param name="selectedDate">The selected date.</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="modified">The modified.</param>
        /// <param name="conditions">The conditions.</param>
        /// <param name="filterLogic">the logic of the filter conditions.</param>
        /// <returns>
        /// A list of calendar item object.
        /// </returns>
        public abstract IList<ICalendarItem> Retrieve(DateTime selectedDate, CalendarViewType viewType, DateTime modified, IList<FilterCondition> conditions, FilterLogicType filterLogic);

        /// <summary>
        /// Gets calendar item from accessor.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        /// A calendar item object.
        /// </returns>
        public abstract ICalendarItem GetEvent(string id);

        /// <summary>
        /// Adds a new calendar item or update the existing one.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="title">The title.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="isAllDay">The is all day.</param>
        /// <returns>
        /// True if add or update successfully, otherwise false.
        /// </returns>
        public abstract bool AddOrUpdateEvent(string id, string title, DateTime startTime, DateTime endTime, bool? isAllDay);

        /// <summary>
        /// Deletes the event.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>
        /// True is delete successfully, otherwise false.
        /// </returns>
        public abstract bool DeleteEvent(string id);
        #endregion

        #region Public methods
        /// <summary>
        /// Does the user can view event.
        /// </summary>
        /// <returns></returns>
        public virtual bool DoesUserCanViewEvent()
        {
            return true;
        }

        /// <summary>
        /// Does the user can add event.
        /// </summary>
        /// <returns></returns>
        public virtual bool DoesUserCanAddEvent()
        {
            // A profile that is not a CalendarAccessorProfileBase, or a null profile, gives null
            // here, and the ?? then allows the action. Permission checks only apply to profiles
            // that derive from that base class.
            var profile = this.Profile as CalendarAccessorProfileBase;
            return profile?.CanUserAddEvent(this.Web) ?? true;
        }

        /// <summary>
        /// Does the user can edit event.
        /// </summary>
        /// <returns></returns>
        public virtual bool DoesUserCanEditEvent()
        {
            var profile = this.Profile as CalendarAccessorProfileBase;
            return profile?.CanUserEditEvent(this.Web) ?? true;
        }

        /// <summary>
        /// Does the user can delete event.
        /// </summary>
        /// <returns></returns>
        public virtual bool DoesUserCanDeleteEvent()
        {
            var profile = this.Profile as CalendarAccessorProfileBase;
            return profile?.CanUserDeleteEvent(this.Web) ?? true;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Convert Julian Day to Gregorian date time.
        /// </summary>
        /// <param name="dateOptions">The date options.</param>
        /// <param name="simpleDate">The simple date.</param>
        /// <param name="julianDay">The julian day.</param>
        protected static void JulianDayToGregorian(DateOptions dateOptions, ref SimpleDate simpleDate, int julianDay)
        {
            // When the calendar is already Gregorian, simpleDate is left unchanged. An
            // ArgumentOutOfRangeException from the conversion is swallowed, which also leaves
            // simpleDate as it was passed in.
            if (dateOptions.CalendarType != SPCalendarType.Gregorian)
            {
                try
                {
                    SPIntlCal.JulianDayToLocal(SPCalendarType.Gregorian, julianDay, ref simpleDate, dateOptions.HijriAdjustment);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }

        /// <summary>
        /// Convert Julian Day to Local date time.
        /// </summary>
        /// <param name="dateOptions">The date options.</param>
        /// <param name="simpleDate">The simple date.</param>
        /// <param name="julianDay">The julian day.</param>
        protected static void JulianDayToLocal(DateOptions dateOptions, ref SimpleDate simpleDate, int julianDay)
        {
            // Same guard as JulianDayToGregorian, but the conversion targets the site's own
            // calendar type instead of Gregorian.
            if (dateOptions.CalendarType != SPCalendarType.Gregorian)
            {
                try
                {
                    SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, julianDay, ref simpleDate, dateOptions.HijriAdjustment);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }

        /// <summary>
        /// Determines whether [is hit condition] [the specified item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="conditions">The conditions.</param>
        /// <param name="filterLogic">the logic of the filter conditions.</param>
        /// <returns>
        /// <c>true</c> if [is hit condition] [the specified item]; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool IsHitCondition(ICalendarItem item, IList<FilterCondition> conditions, FilterLogicType filterLogic)
        {
            // Conditions are checked here only when filterLogic is NONE. With no conditions, or
            // with any other filterLogic value, every item passes.
            if (conditions == null || conditions.Count == 0 || filterLogic != FilterLogicType.NONE)
            {
                return true;
            }

            // Null means that no usable condition has been evaluated yet. If none survive
            // GetConditions, the item fails.
            bool? isHitFilter = null;
            IList<FilterCondition> filterConditions = GetConditions(item, conditions);

            if (filterConditions != null && filterConditions.Count > 0)
            {
                foreach (var condition in filterConditions)
                {
                    // Conditions are folded strictly from left to right with no precedence. For
                    // example, A OR B AND C is evaluated as (A OR B) AND C. The LogicChar of the
                    // first condition is ignored.
                    if (!isHitFilter.HasValue)
                    {
                        isHitFilter = IsHitCondition(item, condition);
                    }
                    else
                    {
                        var earlierResult = isHitFilter;
                        if (condition.LogicChar == FilterLogicType.OR)
                        {
                            // OR: a hit forces true, and a miss keeps the earlier result.
                            isHitFilter = IsHitCondition(item, condition) ? true : earlierResult;
                        }
                        else
                        {
                            // Any LogicChar other than OR acts as AND: a miss forces false, and a
                            // hit keeps the earlier result.
                            isHitFilter = IsHitCondition(item, condition) ? earlierResult : false;
                        }
                    }
                }
            }

            return isHitFilter.HasValue ? isHitFilter.Value : false;
        }

        /// <summary>
        /// Gets the conditions.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        private IList<FilterCondition> GetConditions(ICalendarItem item, IList<FilterCondition> filter)
        {
            IList<FilterCondition> filterConditions = null;
            if (item != null && filter != null && filter.Count > 0)
            {
                filterConditions = new List<FilterCondition>();
                foreach (var condition in filter)
                {
                    // A condition with a null or empty Value array is dropped, so it neither
                    // passes nor fails the item.
                    if (condition.Value == null || condition.Value.Length == 0)
                    {
                        continue;
                    }
                    // A condition is kept when its column is one of the three built-in
                    // Title/StartTime/EndTime keys. Otherwise it is kept only when the item shows
                    // the field and the profile declares that internal name with a matching type,
                    // compared case-insensitively.
                    if (item.ViewFields.Keys.Contains(condition.DisplayName))
                    {
                        if (!Profile.ViewFieldsWithTypeInfo.Any(f => f.InternalName == condition.Column && f.TypeAsString.Equals(condition.DataType, StringComparison.InvariantCultureIgnoreCase))
                            && condition.Column != "Title_AEC58C75-7899-4BE7-A8CC-567EA55B86F6"
                            && condition.Column != "StartTime_AEC58C75-7899-4BE7-A8CC-567EA55B86F6"
                            && condition.Column != "EndTime_AEC58C75-7899-4BE7-A8CC-567EA55B86F6")
                        {
                            continue;
                        }
                    }
                    else if (condition.Column != "Title_AEC58C75-7899-4BE7-A8CC-567EA55B86F6"
                        && condition.Column != "StartTime_AEC58C75-7899-4BE7-A8CC-567EA55B86F6"
                        && condition.Column != "EndTime_AEC58C75-7899-4BE7-A8CC-567EA55B86F6")
                    {
                        continue;
                    }
                    filterConditions.Add(condition);
                }
            }
            return filterConditions;
        }

        /// <summary>
        /// Determines whether [is hit condition] [the specified item].
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="condition">The condition.</param>
        /// <returns>
        /// <c>true</c> if [is hit condition] [the specified item]; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool IsHitCondition(ICalendarItem item, FilterCondition condition)
        {
            bool isHit = item != null && condition != null;
            if (isHit)
            {
                // Values are trimmed in place, so this changes the caller's FilterCondition
                // objects, not just a copy.
                for (int i = 0; i < condition.Value.Length; ++i)
                {
                    condition.Value[i] = condition.Value[i].Trim();
                }
                if (condition.DataType == "DateTime")
                {
                    DateTime? value = null;
                    bool isDateOnly = false;
                    if (condition.Column == "StartTime_AEC58C75-7899-4BE7-A8CC-567EA55B86F6")
                    {
                        isDateOnly = item.IsStartTimeDateOnly;
                        // StartDate and EndDate are strings that must parse in the invariant
                        // culture, otherwise DateTime.Parse throws.
                        value = DateTime.Parse(item.StartDate, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (condition.Column == "EndTime_AEC58C75-7899-4BE7-A8CC-567EA55B86F6")
                    {
                        isDateOnly = item.IsEndTimeDateOnly;
                        value = DateTime.Parse(item.EndDate, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (item.FilterFields != null && item.FilterFields.ContainsKey(condition.DisplayName))
                    {
                        var filterFieldItem = item.FilterFields[condition.DisplayName];
                        if (filterFieldItem != null && filterFieldItem.Value != null)
                        {
                            isDateOnly = filterFieldItem.FieldType == FilterFieldType.DateOnly;
                            value = Convert.ToDateTime(filterFieldItem.Value);
                        }
                    }

                    // When the field has no date value, only operators whose names begin with
                    // "Not" count as a hit.
                    isHit = value != null ? IsHitCondition(value.Value, condition, isDateOnly) : condition.Operator.StartsWith("Not");
                }
                else if (String.Equals(condition.Operator, "Contains", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Title is compared without HTML-decoding. Other fields are HTML-decoded, and
                    // a missing field is treated as an empty string. Both sides are lower-cased,
                    // so the match ignores case. Value[0] must exist.
                    String value = condition.Column == "Title_AEC58C75-7899-4BE7-A8CC-567EA55B86F6" ? item.Title.ToLower() : HttpUtility.HtmlDecode(item.FilterFields != null && item.FilterFields.ContainsKey(condition.DisplayName) && item.FilterFields[condition.DisplayName] != null && item.FilterFields[condition.DisplayName].Value != null ? item.FilterFields[condition.DisplayName].Value.ToString() : "").ToLower();
                    isHit = value.Contains(condition.Value[0].ToLower());
                }
                else if (String.Equals(condition.Operator, "NotContain", StringComparison.InvariantCultureIgnoreCase))
                {
                    String value = condition.Column == "Title_AEC58C75-7899-4BE7-A8CC-567EA55B86F6" ? item.Title.ToLower() : HttpUtility.HtmlDecode(item.FilterFields != null && item.FilterFields.ContainsKey(condition.DisplayName) && item.FilterFields[condition.DisplayName] != null && item.FilterFields[condition.DisplayName].Value != null ? item.FilterFields[condition.DisplayName].Value.ToString() : "").ToLower();
                    isHit = !value.Contains(condition.Value[0].ToLower());
                }
                else if (item.FilterFields == null || !item.FilterFields.ContainsKey(condition.DisplayName) || item.FilterFields[condition.DisplayName] == null)
                {
                    isHit = false;
                }
                else if (condition.DataType == "Number" || condition.DataType == "Currency")
                {
                    double value = Convert.ToDouble(item.FilterFields[condition.DisplayName].Value);
                    isHit = IsHitCondition(value, condition);
                }
                else if (string.Equals(condition.Operator, "Equal", StringComparison.InvariantCultureIgnoreCase))
                {
                    var value = HttpUtility.HtmlDecode(Convert.ToString(item.FilterFields[condition.DisplayName].Value));
                    isHit = string.Equals(value, condition.Value[0], StringComparison.InvariantCultureIgnoreCase);
                }
            }

            return isHit;
        }

        /// <summary>
        /// Determines whether [is hit condition] [the specified value].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="condition">The condition.</param>
        /// <param name="isDateOnly"></param>
        /// <returns>
        /// <c>true</c> if [is hit condition] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsHitCondition(DateTime value, FilterCondition condition, bool isDateOnly)
        {
            var isHit = condition != null;
            if (isHit)
            {
                var info = CalendarUtility.GetDateTimeFormatInfo(this.RegionalSettings);
                var conditionValue = default(DateTime);
                if (condition.Value.Length > 0)
                {
                    // The TODAY token compares by calendar day: the time of the value is dropped
                    // and the condition becomes DateTime.Today.
                    if (condition.Value[0] == ProjectGlobal.TODAY)
                    {
                        value = value.Date;
                        conditionValue = DateTime.Today;
                    }
                    else
                    {
                        // Condition dates are parsed with the site's regional date format, while
                        // item dates are parsed with the invariant culture.
                        conditionValue = DateTime.Parse(condition.Value[0], info);
                    }
                }
                // This subtracts the seconds part of the value. For example, 10:15:30 becomes
                // 10:15:00.
                var valueWithoutSeconds = value.Subtract(new TimeSpan(0, 0, value.Second));
                if (String.Equals(condition.Operator, "Equal", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (isDateOnly)
                    {
                        isHit = DateTime.Equals(valueWithoutSeconds.Date, conditionValue.Date);
                    }
                    else
                    {
                        isHit = DateTime.Equals(valueWithoutSeconds, conditionValue);
                    }
                }
                else if (String.Equals(condition.Operator, "Range", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Range needs a second value, Value[1]. Both ends are inclusive.
                    var endValue = DateTime.Parse(condition.Value[1], info);
                    if (isDateOnly)
                    {
                        isHit = valueWithoutSeconds.Date >= conditionValue.Date && valueWithoutSeconds.Date <= endValue.Date;
                    }
                    else
                    {
                        isHit = valueWithoutSeconds >= conditionValue && valueWithoutSeconds <= endValue;
                    }
                }
                else
                {
                    // The condition is cloned so that writing the normalised date string does not
                    // change the caller's condition.
                    var newCondition = condition.Clone();
                    if (newCondition.Value.Length > 0)
                    {
                        newCondition.Value[0] = conditionValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }
                    isHit = newCondition.IsValueMeet(isDateOnly ? value.Date : value);
                }
            }

            return isHit;
        }

        /// <summary>
        /// Determines whether [is hit condition] [the specified value].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="condition">The condition.</param>
        /// <returns>
        /// <c>true</c> if [is hit condition] [the specified value]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsHitCondition(double value, FilterCondition condition)
        {
            bool isHit = condition != null;
            if (isHit)
            {
                if (String.Equals(condition.Operator, "Equal", StringComparison.InvariantCultureIgnoreCase))
                {
                    // double.Parse uses the current culture, so the decimal separator depends on
                    // the thread culture. Equality is exact.
                    isHit = Double.Equals(value, double.Parse(condition.Value[0]));
                }
                else if (String.Equals(condition.Operator, "Range", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Both Range bounds are inclusive. Operators other than Equal and Range leave
                    // isHit true.
                    double startValue = double.Parse(condition.Value[0]);
                    double endValue = double.Parse(condition.Value[1]);
                    isHit = value >= startValue && value <= endValue;
                }
            }

            return isHit;
        }
        #endregion
    }
}
