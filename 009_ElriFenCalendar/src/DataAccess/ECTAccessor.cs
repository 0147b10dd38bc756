/*
 * Reads and writes calendar events kept as external content type items through the SharePoint
 * Business Data Connectivity catalog. Each operation that reaches the external system opens a
 * service context scope for the current site, resolves the entity named by the profile and uses
 * the first LOB system instance. It then enumerates, looks up, creates, updates or deletes
 * instances. Column names for the identifier, title, start, end, all-day flag and tooltip fields
 * all come from the profile. Start and end dates are stored in UTC externally and converted to and
 * from the regional time zone on read and write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.BusinessData.Infrastructure.SecureStoreService;
using Microsoft.BusinessData.MetadataModel;
using Microsoft.BusinessData.Runtime;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.BusinessData.SharedService;
using Microsoft.SharePoint.Utilities;
using ElriFen.Calendar.CalendarException;
using ElriFen.Calendar.Model;
namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Calendar accessor for an external content type; all entity and column mapping is taken from
    /// the profile given to the constructor.
    /// </summary>
    class ECTAccessor : CalendarAccessorBase
    {
        /// <summary>
        /// Leaves Profile null; every operation below dereferences Profile, so they need the
        /// profile constructor.
        /// </summary>
        public ECTAccessor()
        {
        }

        public ECTAccessor(ICalendarAccessorProfile profile)
           : base(profile)
        {
            // The as cast gives null for any other profile type, so a wrong profile only shows up
            // later as a null reference when an operation reads Profile.
            this.Profile = profile as ElriFen.Calendar.Model.ECTAccessorProfile;
        }

        /// <summary>
        /// Set only by the profile constructor; holds the entity and column names every operation
        /// reads.
        /// </summary>
        ECTAccessorProfile Profile { get; set; }

        /// <summary>
        /// Computes the visible range for the view, enumerates the external items through the
        /// read-list finder, keeps those overlapping the range, then applies the caller's filter
        /// conditions in memory. Access denial yields an empty or partial list; other failures
        /// become RetrieveEventFailedException.
        /// </summary>
        public override IList<ICalendarItem> Retrieve(DateTime selectedDate, CalendarViewType viewType, DateTime modified, IList<FilterCondition> conditions, FilterLogicType filterLogic)
        {
            IList<ICalendarItem> calendarItems = new List<ICalendarItem>();
            CalendarItem item = null;

            CalendarRange range = CalendarRange.CreateRange(viewType, selectedDate.ToString());
            SimpleDate start = range.StartDate;
            SimpleDate end = range.EndDate;
            // The range carries its bounds as Julian days; converting them into Gregorian
            // SimpleDates gives year, month and day values that can be built into DateTime below.
            JulianDayToGregorian(range.DateOptions, ref start, range.StartJulianDay);
            JulianDayToGregorian(range.DateOptions, ref end, range.EndJulianDay);

            DateTime startDate = new DateTime(start.Year, start.Month, start.Day);
            // Adding one day makes endDate an exclusive bound at midnight after the last visible
            // day: if the range ends on the 30th, items starting at any time on the 30th pass the
            // dtStart < endDate test, while items starting at 00:00 on the next day do not.
            DateTime endDate = new DateTime(end.Year, end.Month, end.Day).AddDays(1);


            try
            {
                // The scope makes SPServiceContext.Current refer to the current site's context,
                // which the catalog lookup reads; it needs a SharePoint request so that
                // SPContext.Current is set.
                using (new SPServiceContextScope(SPServiceContext.GetContext(SPContext.Current.Site)))
                {
                    IEntity vehicleMetadata = SPFarm.Local.Services.GetValue<BdcService>(string.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(this.Profile.ExternalContentTypeNamespace, this.Profile.ExternalContentTypeName);
                    // Only the first LOB system instance is used; any others are ignored.
                    KeyValuePair<string, ILobSystemInstance> lobSystemInstanceCollection = vehicleMetadata.GetLobSystem().GetLobSystemInstances()[0];
                    ILobSystemInstance lobSystemInstance = lobSystemInstanceCollection.Value;
                    IMethodInstance method = vehicleMetadata.GetMethodInstance(ECTOperations.ECTOperations_ReadList, MethodInstanceType.IdEnumerator);
                    // The finder's filters are passed without values set here, so only whatever
                    // their defaults impose limits the fetch, and the date-range test happens
                    // locally below.
                    using (IEntityInstanceEnumerator vehicleEntityEnumerator = vehicleMetadata.FindFiltered(method.GetFilters(), lobSystemInstance))
                    while (vehicleEntityEnumerator.MoveNext())
                    {
                        // A row whose dates or fields cannot be read is logged and skipped instead
                        // of aborting the whole retrieval.
                        try
                        {
                            // Values go through ToString before parsing, so the current thread
                            // culture decides how the text is read back as a date.
                            DateTime dtStart = Convert.ToDateTime(vehicleEntityEnumerator.Current[Profile.StartDateColumnName].ToString());
                            DateTime dtEnd = Convert.ToDateTime(vehicleEntityEnumerator.Current[Profile.EndDateColumnName].ToString());
                            
                            // External values are UTC; converting them to the regional time zone
                            // lets them be compared with the local range bounds.
                            dtStart = RegionalSettings.TimeZone.UTCToLocalTime(dtStart);
                            dtEnd = RegionalSettings.TimeZone.UTCToLocalTime(dtEnd);

                            // Overlap test: the item ends on or after the first visible midnight
                            // and starts before the exclusive end, and items whose end precedes
                            // their start are dropped. An item ending exactly at the first
                            // midnight is still kept because of >=.
                            if (dtEnd >= startDate && dtStart < endDate && dtStart <= dtEnd)
                            {
                                item = BuildCalendarItem(vehicleEntityEnumerator, dtStart, dtEnd, range.DateOptions);
                                calendarItems.Add(item);
                            }
                        }
                        catch (Exception ex)
                        {
                            ProjectGlobal.WriteTrace(ex);
                        }
                    }
                }
            }
            catch (Microsoft.BusinessData.Infrastructure.AccessDeniedException cex)
            {
                // Access denial is only traced, so the method falls through and returns whatever
                // items were gathered, possibly none.
                ProjectGlobal.WriteTrace(cex);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                // Any other failure is reported with the profile title in the message; the
                // original exception is only traced.
                throw new RetrieveEventFailedException(string.Format(CalendarAccessorBase.RetrieveEventsFailedMessageFormat, Profile.Title));
            }
            // Conditions are evaluated in memory, only on the items that passed the date test.
            return calendarItems.Where(i => IsHitCondition(i, conditions, filterLogic)).ToList();
        }

        /// <summary>
        /// Loads one item by identifier and maps it to a CalendarItem with regional start and end
        /// times plus date-only strings. Returns null when the lookup gives no instance; lookup
        /// errors, such as EventException for a missing item, reach the caller.
        /// </summary>
        public override ICalendarItem GetEvent(string id)
        {
            CalendarItem item = null;

            try
            {
                IEntityInstance entityInstance = GetEntityInstance(id);
                if (entityInstance != null)
                {
                    item = new CalendarItem();
                    item.ID = entityInstance[Profile.ExternalContentTypeIdentifier].ToString();
                    item.Title = entityInstance[Profile.TitleColumnName].ToString();
                    DateTime startDate = Convert.ToDateTime(entityInstance[Profile.StartDateColumnName].ToString());
                    DateTime endDate = Convert.ToDateTime(entityInstance[Profile.EndDateColumnName].ToString());
                    // Stored in UTC, shown in the regional time zone, the same as in Retrieve.
                    startDate = RegionalSettings.TimeZone.UTCToLocalTime(startDate);
                    endDate = RegionalSettings.TimeZone.UTCToLocalTime(endDate);
                    item.StartDateTime = startDate;
                    item.EndDateTime = endDate;
                    // The formatted strings are date only; full times remain in StartDateTime and
                    // EndDateTime.
                    item.StartDate = CalendarUtility.FormatDate(this.Web, startDate, SPDateFormat.DateOnly, false);
                    item.EndDate = CalendarUtility.FormatDate(this.Web, endDate, SPDateFormat.DateOnly, false);

                    // The all-day column is optional in the profile; without it IsAllDayEvent
                    // keeps its default.
                    if (!string.IsNullOrEmpty(Profile.IsAllDayColumnName))
                    {
                        // Convert.ToBoolean on a string accepts only "True" or "False", ignoring
                        // case and surrounding white space; other text throws FormatException,
                        // which reaches the caller.
                        item.IsAllDayEvent = Convert.ToBoolean(entityInstance[Profile.IsAllDayColumnName].ToString());
                        if (item.IsAllDayEvent)
                        {
                            item.IsStartTimeDateOnly = true;
                            item.IsEndTimeDateOnly = true;
                        }
                    }

                    item.CalendarType = CalendarType.ECT;
                    item.CalendarAccessorId = Profile.ID.ToString();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return item;
        }

        /// <summary>
        /// An empty or null id means create, anything else means update that identifier. Permission
        /// is checked first and a refusal returns false without calling the external system. Past
        /// that point true means success, and failures surface as exceptions from AddEvent or
        /// UpdateEvent.
        /// </summary>
        public override bool AddOrUpdateEvent(string id, string title, DateTime start, DateTime end, bool? allDayEvent)
        {
            bool result = string.IsNullOrEmpty(id) ? this.DoesUserCanAddEvent() : this.DoesUserCanEditEvent();
            if (!result)
            {
                return result;
            }

            try
            {
                if (string.IsNullOrEmpty(id))
                {
                    this.AddEvent(title, start, end, allDayEvent);
                    result = true;
                }
                else
                {
                    this.UpdateEvent(id, title, start, end, allDayEvent);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Returns false without calling the external system when delete permission is refused. A
        /// missing item surfaces as EventException from GetEntityInstance and is rethrown unchanged
        /// so its message survives; other errors become DeleteFailedException. When the lookup
        /// returns null nothing is deleted and true is returned.
        /// </summary>
        public override bool DeleteEvent(string id)
        {
            bool result = this.DoesUserCanDeleteEvent();
            if (!result)
            {
                return result;
            }

            try
            {
                IEntityInstance entityInstance = GetEntityInstance(id);
                if (entityInstance != null)
                {
                    entityInstance.Delete();
                }
            }
            catch (EventException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new DeleteFailedException(string.Format(CalendarAccessorBase.DeleteEventFailedMessageFormat, ex.Message));
            }

            return true;
        }

        /// <summary>
        /// Decides view permission by probing: it runs the read-list finder and disposes the
        /// enumerator without reading it. Getting through without an exception gives true; any
        /// exception, authentication or otherwise, is traced and gives false.
        /// </summary>
        public override bool DoesUserCanViewEvent()
        {
            bool result = false;

            try
            {
                using (new SPServiceContextScope(SPServiceContext.GetContext(SPContext.Current.Site)))
                {
                    IEntity vehicleMetadata = SPFarm.Local.Services.GetValue<BdcService>(string.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(this.Profile.ExternalContentTypeNamespace, this.Profile.ExternalContentTypeName);
                    KeyValuePair<string, ILobSystemInstance> lobSystemInstanceCollection = vehicleMetadata.GetLobSystem().GetLobSystemInstances()[0];
                    ILobSystemInstance lobSystemInstance = lobSystemInstanceCollection.Value;
                    IMethodInstance method = vehicleMetadata.GetMethodInstance(ECTOperations.ECTOperations_ReadList, MethodInstanceType.IdEnumerator);
                    IEntityInstanceEnumerator vehicleEntityEnumerator = vehicleMetadata.FindFiltered(method.GetFilters(), lobSystemInstance);
                    // Only whether FindFiltered threw matters, so the enumerator is closed at
                    // once.
                    vehicleEntityEnumerator.Dispose();
                }

                result = true;
            }
            catch (Microsoft.BusinessData.Runtime.AuthenticationException ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }

            return result;
        }

        /// <summary>
        /// Add permission needs both the base check and a successful read-list probe, the same
        /// probe as DoesUserCanViewEvent; failing either gives false.
        /// </summary>
        public override bool DoesUserCanAddEvent()
        {
            // The base check runs first, so a refusal there skips the external call.
            bool result = base.DoesUserCanAddEvent();
            if (!result)
            {
                return result;
            }

            try
            {
                using (new SPServiceContextScope(SPServiceContext.GetContext(SPContext.Current.Site)))
                {
                    IEntity vehicleMetadata = SPFarm.Local.Services.GetValue<BdcService>(string.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(this.Profile.ExternalContentTypeNamespace, this.Profile.ExternalContentTypeName);
                    KeyValuePair<string, ILobSystemInstance> lobSystemInstanceCollection = vehicleMetadata.GetLobSystem().GetLobSystemInstances()[0];
                    ILobSystemInstance lobSystemInstance = lobSystemInstanceCollection.Value;
                    IMethodInstance method = vehicleMetadata.GetMethodInstance(ECTOperations.ECTOperations_ReadList, MethodInstanceType.IdEnumerator);
                    IEntityInstanceEnumerator vehicleEntityEnumerator = vehicleMetadata.FindFiltered(method.GetFilters(), lobSystemInstance);
                    vehicleEntityEnumerator.Dispose();
                }

                result = true;
            }
            catch (Microsoft.BusinessData.Runtime.AuthenticationException ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }

            return result;
        }

        /// <summary>
        /// Maps the enumerator's current row to a CalendarItem. startDate and endDate arrive
        /// already in the regional time zone and feed invariant-culture full strings, short dates
        /// in the calendar of dateOptions, time strings honouring the 24-hour setting, and the
        /// tooltip and filter dictionaries.
        /// </summary>
        private CalendarItem BuildCalendarItem(IEntityInstanceEnumerator entityInstance, DateTime startDate, DateTime endDate, DateOptions dateOptions)
        {
            CalendarItem calendarItem = new CalendarItem();

            //Start Time
            SimpleDate startddmmyy = new SimpleDate(startDate.Year, startDate.Month, startDate.Day);
            SimpleDate endddmmyy = new SimpleDate(endDate.Year, endDate.Month, endDate.Day);
            // Only the date part goes through the Gregorian to Julian day to dateOptions calendar
            // round trip, so GetShortDateString renders the day in that calendar; the time strings
            // are taken from the original DateTime values.
            int jStart = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref startddmmyy);
            int jEnd = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref endddmmyy);
            JulianDayToLocal(dateOptions, ref startddmmyy, jStart);
            JulianDayToLocal(dateOptions, ref endddmmyy, jEnd);

            //Set ID
            calendarItem.ID = entityInstance.Current[Profile.ExternalContentTypeIdentifier].ToString();
            //Set Title
            calendarItem.Title = entityInstance.Current[Profile.TitleColumnName].ToString();
            //Set start date
            calendarItem.StartDate = startDate.ToString(CultureInfo.InvariantCulture);
            //Set end date
            calendarItem.EndDate = endDate.ToString(CultureInfo.InvariantCulture);
            //Set short start date
            calendarItem.StartShortDate = dateOptions.GetShortDateString(startddmmyy);
            //Set short end date
            calendarItem.EndShortDate = dateOptions.GetShortDateString(endddmmyy);
            //Set start time
            calendarItem.StartTime = dateOptions.GetTimeStringFromPattern(startDate, RegionalSettings.Time24);
            //Set end time
            calendarItem.EndTime = dateOptions.GetTimeStringFromPattern(endDate, RegionalSettings.Time24);

            if (!string.IsNullOrEmpty(Profile.IsAllDayColumnName))
            {
                // Same optional all-day mapping as in GetEvent, read from the current row.
                calendarItem.IsAllDayEvent = Convert.ToBoolean(entityInstance.Current[Profile.IsAllDayColumnName].ToString());
                if (calendarItem.IsAllDayEvent)
                {
                    calendarItem.IsStartTimeDateOnly = true;
                    calendarItem.IsEndTimeDateOnly = true;
                }
            }
            calendarItem.CalendarType = CalendarType.ECT;
            calendarItem.CalendarAccessorId = Profile.ID.ToString();
            // Filled through the out parameter of the five-argument BuildTooltipViewFields, so
            // tooltip and filter data come from a single pass over the view fields.
            Dictionary<string, FilterFieldItem> filterFields = null;
            //Build tooltip display content
            calendarItem.ViewFields = BuildTooltipViewFields(entityInstance, startDate, endDate, dateOptions, out filterFields);
            calendarItem.FilterFields = filterFields;

            return calendarItem;
        }

        /// <summary>
        /// Builds display strings keyed by view field name, the same way as the overload below but
        /// without filter items.
        /// </summary>
        private Dictionary<string, string> BuildTooltipViewFields(IEntityInstanceEnumerator entityInstance, DateTime startDate, DateTime endDate, DateOptions dateOptions)
        {
            Dictionary<string, string> tooltipViewFields = new Dictionary<string, string>();
            // A null ViewFields list yields an empty dictionary.
            if (this.Profile.ViewFields != null)
            {
                foreach (string fieldName in Profile.ViewFields)
                {
                    // Each field is handled on its own: a null value, where ToString throws, or a
                    // name listed twice, where Add throws, is logged and skipped while the other
                    // fields are kept.
                    try
                    {
                        if (fieldName == Profile.StartDateColumnName)
                        {
                            tooltipViewFields.Add(fieldName, CalendarUtility.FormatDate(this.Web, startDate, SPDateFormat.DateOnly, false));
                        }
                        else if (fieldName == Profile.EndDateColumnName)
                        {
                            tooltipViewFields.Add(fieldName, CalendarUtility.FormatDate(this.Web, endDate, SPDateFormat.DateOnly, false));
                        }
                        else if (entityInstance.Current[fieldName] is DateTime)
                        {
                            DateTime date = Convert.ToDateTime(entityInstance.Current[fieldName]);
                            SimpleDate spDate = new SimpleDate(date.Year, date.Month, date.Day);
                            int jd = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref spDate);
                            CalendarAccessorBase.JulianDayToLocal(dateOptions, ref spDate, jd);

                            string shortDate = dateOptions.GetShortDateString(spDate);
                            string time = dateOptions.GetTimeStringFromPattern(date, RegionalSettings.Time24);
                            tooltipViewFields.Add(fieldName, SPHttpUtility.HtmlEncode(shortDate + " " + time));
                        }
                        else
                        {
                            tooltipViewFields.Add(fieldName, SPHttpUtility.HtmlEncode(entityInstance.Current[fieldName].ToString()));
                        }
                    }
                    catch (Exception ex)
                    {
                        ProjectGlobal.WriteTrace(ex);
                    }
                }
            }

            return tooltipViewFields;
        }

        /// <summary>
        /// Produces the tooltip strings and, through filterFields, a typed FilterFieldItem for each
        /// view field. An item starts as Text and becomes DateTime for the profile's start and end
        /// columns, which hold the regionally converted dates, and for any other column whose value
        /// is a DateTime, which holds the raw value.
        /// </summary>
        private Dictionary<string, string> BuildTooltipViewFields(IEntityInstanceEnumerator entityInstance, DateTime startDate, DateTime endDate, DateOptions dateOptions, out Dictionary<string, FilterFieldItem> filterFields)
        {
            Dictionary<string, string> tooltipViewFields = new Dictionary<string, string>();
            // Assigned before the null check, so callers get a dictionary even when no view fields
            // are configured.
            filterFields = new Dictionary<string, FilterFieldItem>();
            FilterFieldItem item = null;
            if (this.Profile.ViewFields != null)
            {
                foreach (string fieldName in Profile.ViewFields)
                {
                    try
                    {
                        item = new FilterFieldItem();
                        item.Name = fieldName;
                        item.FieldType = FilterFieldType.Text;
                        // Start and end columns use the dates passed in, already converted to the
                        // regional time zone, not the raw row values.
                        if (fieldName == Profile.StartDateColumnName)
                        {
                            item.FieldType = FilterFieldType.DateTime;
                            item.Value = startDate;
                            tooltipViewFields.Add(fieldName, CalendarUtility.FormatDate(this.Web, startDate, SPDateFormat.DateOnly, false));
                        }
                        else if (fieldName == Profile.EndDateColumnName)
                        {
                            item.FieldType = FilterFieldType.DateTime;
                            item.Value = endDate;
                            tooltipViewFields.Add(fieldName, CalendarUtility.FormatDate(this.Web, endDate, SPDateFormat.DateOnly, false));
                        }
                        else if (entityInstance.Current[fieldName] is DateTime)
                        {
                            DateTime date = Convert.ToDateTime(entityInstance.Current[fieldName]);
                            SimpleDate spDate = new SimpleDate(date.Year, date.Month, date.Day);
                            int jd = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref spDate);
                            CalendarAccessorBase.JulianDayToLocal(dateOptions, ref spDate, jd);

                            string shortDate = dateOptions.GetShortDateString(spDate);
                            string time = dateOptions.GetTimeStringFromPattern(date, RegionalSettings.Time24);
                            // Encoded so that characters such as < and & from external data are
                            // shown as text.
                            tooltipViewFields.Add(fieldName, SPHttpUtility.HtmlEncode(shortDate + " " + time));
                            item.FieldType = FilterFieldType.DateTime;
                            item.Value = date;
                        }
                        else
                        {
                            // The filter item keeps the raw string and only the tooltip copy is
                            // encoded, so filtering compares against unencoded text.
                            var fieldValue = entityInstance.Current[fieldName].ToString();
                            item.Value = fieldValue;
                            tooltipViewFields.Add(fieldName, SPHttpUtility.HtmlEncode(fieldValue));
                        }

                        // Runs after the tooltip Add, which already rejects duplicate names, so
                        // both dictionaries end up holding the same field names.
                        filterFields.Add(fieldName, item);
                    }
                    catch (Exception ex)
                    {
                        ProjectGlobal.WriteTrace(ex);
                    }
                }
            }

            return tooltipViewFields;
        }

        /// <summary>
        /// Creates an external item from the creator view's default values, with the title, UTC
        /// start and end and the optional all-day flag set from the arguments. Any failure,
        /// including the Create call itself, becomes AddFailedException carrying the original
        /// message.
        /// </summary>
        private void AddEvent(string title, DateTime start, DateTime end, bool? allDayEvent)
        {
            try
            {
                using (new SPServiceContextScope(SPServiceContext.GetContext(SPContext.Current.Site)))
                {
                    IEntity vehicleMetadata = SPFarm.Local.Services.GetValue<BdcService>(string.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(this.Profile.ExternalContentTypeNamespace, this.Profile.ExternalContentTypeName);
                    KeyValuePair<string, ILobSystemInstance> lobSystemInstanceCollection = vehicleMetadata.GetLobSystem().GetLobSystemInstances()[0];
                    ILobSystemInstance lobSystemInstance = lobSystemInstanceCollection.Value;
                    IMethodInstance method = vehicleMetadata.GetMethodInstance(ECTOperations.ECTOperations_ReadList, MethodInstanceType.IdEnumerator);

                    // Starting from the creator view defaults keeps values for fields this method
                    // does not set.
                    IFieldValueDictionary creatorDefaultValues = vehicleMetadata.GetCreatorView(ECTOperations.ECTOperations_Create).GetDefaultValues();
                    creatorDefaultValues[Profile.TitleColumnName] = title;
                    // A null flag counts as not all-day. For an all-day event the end moves to one
                    // minute before the next midnight: an end of 00:00 on a day becomes 23:59 on
                    // that same day, so the event spans the whole day.
                    if (allDayEvent ?? false)
                    {
                        end = end.AddDays(1).AddMinutes(-1);
                    }
                    // The ticks are rewrapped with DateTimeKind.Utc so the written values carry an
                    // explicit UTC kind, whatever Kind the conversion returns.
                    DateTime utcStart = RegionalSettings.TimeZone.LocalTimeToUTC(start);
                    DateTime utcEnd = RegionalSettings.TimeZone.LocalTimeToUTC(end);
                    creatorDefaultValues[Profile.StartDateColumnName] = new DateTime(utcStart.Ticks, DateTimeKind.Utc);
                    creatorDefaultValues[Profile.EndDateColumnName] = new DateTime(utcEnd.Ticks, DateTimeKind.Utc);

                    if (!string.IsNullOrEmpty(Profile.IsAllDayColumnName))
                    {
                        // Written as passed, so a null argument stores null in that column.
                        creatorDefaultValues[Profile.IsAllDayColumnName] = allDayEvent;
                    }

                    ////indentifier need a GUID
                    try
                    {
                        // A fresh Guid is generated only when the default identifier value is
                        // already a Guid; otherwise the default is left as it is. Errors reading
                        // the identifier field are logged and creation goes on.
                        if (creatorDefaultValues[Profile.ExternalContentTypeIdentifier] is Guid)
                        {
                            creatorDefaultValues[Profile.ExternalContentTypeIdentifier] = Guid.NewGuid();
                        }
                    }
                    catch (Exception ex)
                    {
                        ProjectGlobal.WriteTrace(ex);
                    }

                    // Create sends the record; the first identifier value of the returned identity
                    // is read as a string.
                    var id = vehicleMetadata.Create(creatorDefaultValues, lobSystemInstance).GetIdentifierValues().GetValue(0).ToString();
                }
            }
            catch (Exception ex)
            {
                throw new AddFailedException(string.Format(CalendarAccessorBase.AddEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Loads the item, overwrites its title only when a non-empty title is given, always
        /// overwrites start and end and the optional all-day flag, then saves with Update. The end
        /// time is written as passed, with no end-of-day extension for all-day events.
        /// </summary>
        private void UpdateEvent(string id, string title, DateTime start, DateTime end, bool? allDayEvent)
        {
            try
            {
                IEntityInstance entityInstance = GetEntityInstance(id);
                if (entityInstance != null)
                {
                    if (!String.IsNullOrEmpty(title))
                    {
                        entityInstance[Profile.TitleColumnName] = title;
                    }
                    DateTime utcStart = RegionalSettings.TimeZone.LocalTimeToUTC(start);
                    DateTime utcEnd = RegionalSettings.TimeZone.LocalTimeToUTC(end);
                    entityInstance[Profile.StartDateColumnName] = new DateTime(utcStart.Ticks, DateTimeKind.Utc);
                    entityInstance[Profile.EndDateColumnName] = new DateTime(utcEnd.Ticks, DateTimeKind.Utc);
                    if (!string.IsNullOrEmpty(Profile.IsAllDayColumnName))
                    {
                        entityInstance[Profile.IsAllDayColumnName] = allDayEvent;
                    }
                    // Nothing reaches the external system before Update; a null lookup result
                    // means no update and no exception.
                    entityInstance.Update();
                }
            }
            catch (EventException ex)
            {
                // EventException from the lookup, such as a missing item, is rethrown as is;
                // everything else becomes UpdateFailedException with the original message.
                throw ex;
            }
            catch (Exception ex)
            {
                throw new UpdateFailedException(string.Format(CalendarAccessorBase.UpdateEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Finds one external item through the ReadItem specific finder. The id is used as a GUID
        /// when it parses as one and otherwise as a 32-bit integer, so these are the only
        /// identifier forms handled. Not found becomes EventException with the does-not-exist
        /// message; any other failure becomes EventException with the original message.
        /// </summary>
        private IEntityInstance GetEntityInstance(string id)
        {
            IEntityInstance entityInstance = null;

            try
            {
                using (new SPServiceContextScope(SPServiceContext.GetContext(SPContext.Current.Site)))
                {
                    IEntity vehicleMetadata = SPFarm.Local.Services.GetValue<BdcService>(string.Empty).GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(this.Profile.ExternalContentTypeNamespace, this.Profile.ExternalContentTypeName);
                    KeyValuePair<string, ILobSystemInstance> lobSystemInstanceCollection = vehicleMetadata.GetLobSystem().GetLobSystemInstances()[0];
                    ILobSystemInstance lobSystemInstance = lobSystemInstanceCollection.Value;
                    IMethodInstance method = vehicleMetadata.GetMethodInstance(ECTOperations.ECTOperations_ReadList, MethodInstanceType.IdEnumerator);

                    //indentifier need a GUID
                    Guid guid = Guid.Empty;
                    try
                    {
                        // For an id such as "42" the Guid constructor throws, guid stays empty and
                        // the integer branch below builds Identity(42).
                        guid = new Guid(id);
                    }
                    catch { }
                    Identity identity;
                    if (guid != Guid.Empty)
                    {
                        identity = new Identity(guid);
                    }
                    else
                    {
                        // Text that is neither a GUID nor an int makes Convert.ToInt32 throw
                        // FormatException or OverflowException, which the general catch below
                        // turns into EventException.
                        identity = new Identity(Convert.ToInt32(id));
                    }

                    // FindSpecific throws ObjectNotFoundException when no item has this identity,
                    // which is mapped below.
                    entityInstance = vehicleMetadata.FindSpecific(identity, ECTOperations.ECTOperations_ReadItem, lobSystemInstance);
                }
            }
            catch (Microsoft.BusinessData.Runtime.ObjectNotFoundException)
            {
                throw new EventException(CalendarAccessorBase.EventDoesNotExistMessage);
            }
            catch (Exception ex)
            {
                throw new EventException(ex.Message);
            }

            return entityInstance;
        }
    }
}
