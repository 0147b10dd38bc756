/*
 * Bridges one configured Google calendar into the SharePoint calendar rollup: it reads events for
 * a view range, converts them into calendar items, and adds, updates or deletes events on Google
 * on behalf of a SharePoint user. The constructor loads a service-account certificate from the
 * SharePoint web and builds the Google CalendarService that every later call relies on. Times pass
 * through two conversions: the site's regional zone and the server's local zone (ToLocalTime
 * before sending, ToServerTime after reading). Recurring series are listed once as masters,
 * expanded per master through an instances request, and described in readable text by
 * GetRecurrenceInfo.
 */
using System;
using System.Collections.Generic;
using ElriFen.Calendar.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Linq;
using ElriFen.SharePoint.Security;
using ElriFen.Calendar.CalendarException;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Google.Apis.Auth.OAuth2;
using Google.Apis.CalendarV3;
using Google.Apis.Services;
using Google.Apis.Http;
using System.Text;
using Google.Apis.CalendarV3.Data;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Calendar accessor backed by the Google Calendar API; Profile and Service are shared by every
    /// member and both must be set before any event call.
    /// </summary>
    class GoogleAccessor : CalendarAccessorBase
    {
        /// <summary>
        /// Leaves Profile and Service null, so calls that touch Google will fail until an instance
        /// is built through the profile constructor.
        /// </summary>
        public GoogleAccessor() { }

        public GoogleAccessor(ICalendarAccessorProfile profile) : base(profile)
        {
            // The profile is cast with 'as', so a profile of another type leaves Profile null and
            // InitCalendarService then throws a NullReferenceException while reading its site id.
            Profile = profile as GoogleAccessorProfile;
            // Must follow the Profile assignment because InitCalendarService reads the site, web,
            // key file and accounts from it.
            InitCalendarService();
        }

        private GoogleAccessorProfile Profile { get; set; }
        /// <summary>
        /// Authenticated Google client created once in InitCalendarService and reused by every
        /// request in this class.
        /// </summary>
        private Google.Apis.CalendarV3.CalendarService Service { get; set; }        
        private string calendarTimeZone;
        /// <summary>
        /// Lazily fetched time zone of the target Google calendar, used to stamp recurring events
        /// when they are added or updated.
        /// </summary>
        private string CalendarTimeZone
        {
            get
            {
                if (string.IsNullOrEmpty(calendarTimeZone))
                {
                    try
                    {
                        // One extra request to Google, made only while the cached value is still
                        // null or empty.
                        Google.Apis.CalendarV3.Data.Calendar c = Service.Calendars.Get(Profile.CalendarId).Execute();
                        calendarTimeZone = c.TimeZone;
                    }
                    catch (Exception)
                    {                       
                    }
                }
                // Any failure in the fetch is swallowed, so this returns null and the next read
                // tries Google again.
                return calendarTimeZone;
            }
        }
      
        /// <summary>
        /// Fetches the events for the range implied by the view type and selected date, expanding
        /// recurring series into instances, and returns only items that pass the given filter
        /// conditions. Work happens in two passes: the first sorts listed entries into single
        /// events, modified occurrences and series masters; the second asks Google for each
        /// master's occurrences inside the same window. A failure on a single event is traced and
        /// skipped, while a failure of the range setup or the main list request becomes a
        /// RetrieveEventFailedException naming the profile title.
        /// </summary>
        public override IList<ICalendarItem> Retrieve(DateTime selectedDate, CalendarViewType viewType, DateTime modified, IList<FilterCondition> conditions, FilterLogicType filterLogic)
        {
            IList<ICalendarItem> calendarItems = new List<ICalendarItem>();
            try
            {
                // The range is computed from the selected date's string form and carries start and
                // end Julian days plus the date options of the site calendar.
                CalendarRange range = CalendarRange.CreateRange(viewType, selectedDate.ToString());
                SimpleDate sStartDate = range.StartDate;
                SimpleDate sEndDate = range.EndDate;

                // Turns the range's Julian day numbers into Gregorian year, month and day so they
                // can build DateTime values for the Google request.
                JulianDayToGregorian(range.DateOptions, ref sStartDate, range.StartJulianDay);
                JulianDayToGregorian(range.DateOptions, ref sEndDate, range.EndJulianDay);
                DateTime startDate = new DateTime(sStartDate.Year, sStartDate.Month, sStartDate.Day);
                // The extra day makes the window end at midnight after the last visible day, so
                // events on that day are included; a one-day view therefore spans 24 hours.
                DateTime endDate = new DateTime(sEndDate.Year, sEndDate.Month, sEndDate.Day).AddDays(1);

                // Both bounds are treated as site regional times and shifted to the server's local
                // zone before Google receives them.
                startDate = ToLocalTime(startDate, RegionalSettings.TimeZone);
                endDate = ToLocalTime(endDate, RegionalSettings.TimeZone);

                //Search all events in range                
                Google.Apis.CalendarV3.EventsResource.ListRequest request = Service.Events.List(Profile.CalendarId);
                // TimeMin and TimeMax restrict the list to events that overlap the window;
                // ShowDeleted false leaves cancelled entries out.
                request.TimeMin = startDate;
                request.TimeMax = endDate;
                request.ShowDeleted = false;
                Google.Apis.CalendarV3.Data.Events events = request.Execute();

                //Parse events
                if (events != null)
                {
                    // recurringEvents maps each series master id to its recurrence text;
                    // recurringEventIds collects ids of modified occurrences already added, so the
                    // second pass does not add them again.
                    ICalendarItem item = null;
                    Dictionary<string, string> recurringEvents = new Dictionary<string, string>();
                    List<string> recurringEventIds = new List<string>();
                    foreach (Google.Apis.CalendarV3.Data.Event entry in events.Items)
                    {
                        try
                        {
                            // An entry carrying recurrence rules is a series master; it is not
                            // added itself, only remembered for expansion. An entry carrying
                            // RecurringEventId is a single modified occurrence of a series.
                            if (entry.Recurrence != null)
                            {
                                // Only RRULE lines are kept. If a master has none, the joined
                                // string is empty and GetRecurrenceInfo throws on its first index,
                                // so that master is traced and never expanded.
                                string recurrenceInfo = GetRecurrenceInfo(String.Join("\r\n", entry.Recurrence.Where(r => r.StartsWith("RRULE:"))));
                                // Dictionary.Add throws on a repeated id; the catch below traces
                                // it and the first text stays.
                                recurringEvents.Add(entry.Id, recurrenceInfo);
                            }
                            else if (!string.IsNullOrEmpty(entry.RecurringEventId))
                            {
                                // Marked as a recurrence exception, not as a recurrence, and
                                // without recurrence text.
                                item = BuildCalendarItem(entry, false, true, null, range.DateOptions);
                                calendarItems.Add(item);
                                recurringEventIds.Add(entry.Id);
                            }
                            else
                            {
                                item = BuildCalendarItem(entry, false, false, null, range.DateOptions);
                                calendarItems.Add(item);
                            }
                        }
                        catch (Exception innerEx)
                        {
                            // A bad entry is traced and dropped so the rest of the range still
                            // loads.
                            ProjectGlobal.WriteTrace(innerEx);
                        }
                    }

                    // Second pass: one instances request per master, bounded by the same window as
                    // the list request.
                    foreach (string eventId in recurringEvents.Keys)
                    {
                        try
                        {
                            string recurrenceInfo = recurringEvents[eventId];
                            Google.Apis.CalendarV3.EventsResource.InstancesRequest instancesRequest = Service.Events.Instances(Profile.CalendarId, eventId);
                            instancesRequest.TimeMin = startDate;
                            instancesRequest.TimeMax = endDate;
                            instancesRequest.ShowDeleted = false;
                            Google.Apis.CalendarV3.Data.Events instances = instancesRequest.Execute();
                            
                            foreach (Google.Apis.CalendarV3.Data.Event instance in instances.Items)
                            {
                                try
                                {
                                    // Skips an occurrence whose id was already added in the first
                                    // pass as a modified occurrence, so it appears once in the
                                    // result.
                                    if (recurringEventIds.Contains(instance.Id) == false)
                                    {
                                        item = BuildCalendarItem(instance, true, false, recurrenceInfo, range.DateOptions);
                                        calendarItems.Add(item);
                                    }
                                }
                                catch (Exception innerEx)
                                {
                                    ProjectGlobal.WriteTrace(innerEx);
                                }
                            }
                        }
                        catch (Exception innerEx)
                        {
                            // A failed instances request drops only that series; other series and
                            // single events are still returned.
                            ProjectGlobal.WriteTrace(innerEx);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);                
                // The original exception is traced above; callers only receive a message built
                // from the profile title.
                throw new RetrieveEventFailedException(string.Format(RetrieveEventsFailedMessageFormat, Profile.Title));
            }

            // Filtering happens after all items are built, using the base class condition check
            // with the given AND/OR logic.
            return calendarItems.Where(i => { return IsHitCondition(i, conditions, filterLogic); }).ToList();
        }

        public override ICalendarItem GetEvent(string id)
        {
            CalendarItem calendarItem = new CalendarItem();
            // Fetching the entry means an unknown or unreachable id surfaces as an EventException
            // from GetEventEntry.
            Google.Apis.CalendarV3.Data.Event entry = GetEventEntry(id);
            return calendarItem;
        }
              
        public override bool AddOrUpdateEvent(string id, string title, DateTime start, DateTime end, bool? isAllDay)
        {
            // An empty id means a new event and needs add permission; any other id needs edit
            // permission. On denial it returns false without contacting Google.
            bool result = string.IsNullOrEmpty(id) ? DoesUserCanAddEvent() : DoesUserCanEditEvent();
            if (!result)
            {
                return result;
            }

            try
            {
                // All-day values are sent as dates only, so only timed values are shifted from the
                // site zone to the server zone.
                if (isAllDay != true)
                {
                    start = ToLocalTime(start, RegionalSettings.TimeZone);
                    end = ToLocalTime(end, RegionalSettings.TimeZone);
                }

                // The id alone decides between insert and update; both helpers throw on failure,
                // so reaching the assignment means Google accepted the change.
                if (string.IsNullOrEmpty(id))
                {
                    //add
                    AddEvent(title, start, end, isAllDay);
                    result = true;
                }
                else
                {
                    //update                
                    UpdateEvent(id, title, start, end, isAllDay);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        public override bool DeleteEvent(string id)
        {
            // Returns false without contacting Google when the current user lacks delete
            // permission.
            bool result = DoesUserCanDeleteEvent();
            if (!result)
            {
                return result;
            }

            try
            {
                Service.Events.Delete(Profile.CalendarId, id).Execute();
                result = true;
            }
            catch (EventException eex)
            {
                // An EventException is rethrown as it is, while any other failure is wrapped in a
                // DeleteFailedException below.
                throw eex;
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred because it usually carries the
                // underlying HTTP error text.
                string errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage = ex.InnerException.Message;
                }              
                throw new DeleteFailedException(string.Format(DeleteEventFailedMessageFormat, errorMessage));
            }

            return result;
        }
      
        /// <summary>
        /// Interprets the value as a time in the SharePoint regional zone, converts it to UTC and
        /// then to the server's local zone. Example: site zone UTC+2, server on UTC, 10:00 becomes
        /// 08:00.
        /// </summary>
        public static DateTime ToLocalTime(DateTime datetime, SPTimeZone timeZone)
        {
            return TimeZoneInfo.ConvertTime(timeZone.LocalTimeToUTC(datetime), TimeZoneInfo.Utc, TimeZoneInfo.Local);
        }

        /// <summary>
        /// Inverse of ToLocalTime: server local time goes to UTC and then into the SharePoint
        /// regional zone. Example: server on UTC, site zone UTC+2, 08:00 becomes 10:00.
        /// </summary>
        public static DateTime ToServerTime(DateTime datetime, SPTimeZone timeZone)
        {
            DateTime result = TimeZoneInfo.ConvertTime(datetime, TimeZoneInfo.Local, TimeZoneInfo.Utc);
            result = timeZone.UTCToLocalTime(result);
            return result;
        }

        /// <summary>
        /// Builds Service from the profile: it opens the configured site and web, reads the private
        /// key file with system account rights, then creates the certificate and service-account
        /// credential under the process identity.
        /// </summary>
        private void InitCalendarService()
        {
            using (SPSite site = new SPSite(Profile.SiteId))
            {
                using (SPWeb web = site.OpenWeb(Profile.WebId))
                {
                    // Elevation is needed because the current user may not be allowed to read the
                    // key file stored in the web's root folder.
                    SecurityUtility.RunWithSystemAccountPrivileges(web, delegate(SPWeb delegateWeb)
                    {
                        // The key file is looked up by name in the root folder of the web; its
                        // whole content is read into memory.
                        SPFile file = delegateWeb.RootFolder.Files[Profile.PrivateKey.Name];
                        byte[] fileData = file.OpenBinary(SPOpenBinaryOptions.None);

                        // The certificate is loaded under the process identity with MachineKeySet
                        // and PersistKeySet, so its private key goes to the machine key store
                        // instead of the current user's profile.
                        ElriFen.SharePoint.Security.SecurityUtility.RunWithProcessIdentity(delegate()
                        {
                            X509Certificate2 certificate = new X509Certificate2(fileData, "notasecret", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                            ServiceAccountCredential credential;
                            // The service account signs in with the certificate and acts as
                            // Profile.UserAccount, with full read/write calendar scope.
                            ServiceAccountCredential.Initializer initializer = new ServiceAccountCredential.Initializer(Profile.ServiceAccount);
                            initializer.User = Profile.UserAccount;
                            initializer.Scopes = new[] { Google.Apis.CalendarV3.CalendarService.Scope.Calendar };
                            credential = new ServiceAccountCredential(initializer.FromCertificate(certificate));

                            // Service is assigned inside the nested delegates; if any step above
                            // throws, Service stays null and the exception escapes the
                            // constructor.
                            Service = new Google.Apis.CalendarV3.CalendarService(
                                new BaseClientService.Initializer()
                                {
                                    ApplicationName = "Calendar Rollup",
                                    HttpClientInitializer = credential
                                });
                        });
                    });
                }
            }                        
        }
        
        /// <summary>
        /// Converts one Google event into a CalendarItem with site-zone times, localized short
        /// dates and times, recurrence flags, and the tooltip and filter fields chosen in the
        /// profile.
        /// </summary>
        private ICalendarItem BuildCalendarItem(Google.Apis.CalendarV3.Data.Event @event, bool isRecurring, bool isRecurringException, string recurrenceInfo, DateOptions dateOptions)
        {
            CalendarItem calendarItem = new CalendarItem();

            // Timed events carry DateTime; all-day events carry only a date string, which is
            // parsed instead.
            DateTime startDateTime = !@event.Start.DateTime.HasValue ? Convert.ToDateTime(@event.Start.Date) : @event.Start.DateTime.Value;
            DateTime endDateTime = !@event.End.DateTime.HasValue ? Convert.ToDateTime(@event.End.Date) : @event.End.DateTime.Value;
            // An event is all-day exactly when its start has no time part.
            bool isAllDayEvent = !@event.Start.DateTime.HasValue;
            if (!isAllDayEvent)
            {
                // Google times come back as server local times and are shifted into the site's
                // regional zone for display.
                startDateTime = ToServerTime(startDateTime, RegionalSettings.TimeZone);
                endDateTime = ToServerTime(endDateTime, RegionalSettings.TimeZone);
            }
            else
            {
                // The all-day end from Google is the day after the last day; subtracting one
                // minute puts it at 23:59 on the last day, so a one-day event starts and ends on
                // the same date.
                endDateTime = endDateTime.AddMinutes(-1);
            }

            SimpleDate sStartDate = new SimpleDate(startDateTime.Year, startDateTime.Month, startDateTime.Day);
            SimpleDate sEndDate = new SimpleDate(endDateTime.Year, endDateTime.Month, endDateTime.Day);
            // The Gregorian dates are turned into Julian day numbers and then into the site's
            // calendar system, so short date strings follow the regional calendar.
            Int32 startJulianDay = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref sStartDate);
            Int32 endJulianDay = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref sEndDate);

            JulianDayToLocal(dateOptions, ref sStartDate, startJulianDay);
            JulianDayToLocal(dateOptions, ref sEndDate, endJulianDay);

            calendarItem.ID = @event.Id;
            calendarItem.Title = @event.Summary;
            calendarItem.StartDateTime = startDateTime;
            calendarItem.EndDateTime = endDateTime;
            // StartDate and EndDate use the invariant culture so their text form does not depend
            // on the server culture.
            calendarItem.StartDate = startDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
            calendarItem.EndDate = endDateTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
            calendarItem.StartShortDate = dateOptions.GetShortDateString(sStartDate);
            calendarItem.EndShortDate = dateOptions.GetShortDateString(sEndDate);
            // Time strings follow the site's 24-hour setting.
            calendarItem.StartTime = dateOptions.GetTimeStringFromPattern(startDateTime, RegionalSettings.Time24);
            calendarItem.EndTime = dateOptions.GetTimeStringFromPattern(endDateTime, RegionalSettings.Time24);
            calendarItem.IsAllDayEvent = isAllDayEvent;
            calendarItem.IsRecurrence = isRecurring;
            calendarItem.IsRecurrenceException = isRecurringException;
            calendarItem.CalendarType = CalendarType.Google;
            calendarItem.CalendarAccessorId = Profile.ID.ToString();
            // Events with private visibility are marked read-only.
            calendarItem.ReadOnly = @event.Visibility == "private";
            if (calendarItem.IsAllDayEvent)
            {
                calendarItem.IsStartTimeDateOnly = true;
                calendarItem.IsEndTimeDateOnly = true;
            }

            //Add view field values
            Dictionary<string, string> viewFields = null;
            Dictionary<string, FilterFieldItem> filterFields = null;
            // Builds both the display fields and the matching filter values in one pass over the
            // profile's view fields.
            viewFields = BuildTooltipViewFields(@event, isRecurring, null, recurrenceInfo, calendarItem, out filterFields);

            Dictionary<string, object> collection = new Dictionary<string, object>();
            collection.Add("ViewFields", viewFields);
            collection.Add("FilterFields", filterFields);
            calendarItem.ViewFields = viewFields;
            calendarItem.FilterFields = filterFields;

            return calendarItem;
        }

        /// <summary>
        /// Produces a display dictionary of HTML-encoded or formatted values keyed by column name
        /// and, through the out parameter, a filter dictionary with the same keys holding raw
        /// values and field types. Each configured view field name must parse as an EventColumn;
        /// names that fail to parse, and duplicate names that make Add throw, are traced and
        /// skipped without stopping the other fields. With no configured view fields both
        /// dictionaries come back empty.
        /// </summary>
        private Dictionary<string, string> BuildTooltipViewFields(Google.Apis.CalendarV3.Data.Event entry, bool isRecurrence, Google.Apis.CalendarV3.Data.Event recurringEntry, string recurrenceInfo, CalendarItem calendarItem,
                                                                      out Dictionary<string, FilterFieldItem> filterFields)
        {
            Dictionary<string, string> displayViewFields = new Dictionary<string, string>();
            filterFields = new Dictionary<string, FilterFieldItem>();
            FilterFieldItem filterField = null;
            if (Profile.ViewFields != null)
            {
                // All-day events show and filter start and end as dates only; timed events use
                // date and time.
                Microsoft.SharePoint.Utilities.SPDateFormat dateFormat = calendarItem.IsAllDayEvent ?
                    Microsoft.SharePoint.Utilities.SPDateFormat.DateOnly : Microsoft.SharePoint.Utilities.SPDateFormat.DateTime;
                foreach (string viewFeild in Profile.ViewFields)
                {
                    try
                    {
                        // A new filter item per field; the default Text type is kept for every
                        // column except Start and End.
                        filterField = new FilterFieldItem();
                        filterField.Name = viewFeild;
                        filterField.FieldType = FilterFieldType.Text;

                        // Enum.Parse is case-sensitive here, so the configured name must match an
                        // EventColumn member exactly.
                        EventColumn viewFieldColumn = (EventColumn)Enum.Parse(typeof(EventColumn), viewFeild);
                        switch (viewFieldColumn)
                        {
                            case EventColumn.Subject:
                                filterField.Name = ColumnNameTitle;
                                filterField.Value = calendarItem.Title;
                                filterFields.Add(ColumnNameTitle, filterField);

                                // Display values are HTML-encoded because they go into tooltip
                                // markup; filter values stay raw.
                                displayViewFields.Add(ColumnNameTitle, SPHttpUtility.HtmlEncode((calendarItem.Title)));
                                break;
                            case EventColumn.Start:
                                filterField.Name = ColumnNameStartTime;
                                filterField.FieldType = dateFormat == Microsoft.SharePoint.Utilities.SPDateFormat.DateOnly ?
                                    FilterFieldType.DateOnly : FilterFieldType.DateTime;
                                filterField.Value = calendarItem.StartDateTime;
                                filterFields.Add(ColumnNameStartTime, filterField);
                                // Dates are formatted against the current web and the date-only or
                                // date-time format chosen above.
                                displayViewFields.Add(ColumnNameStartTime, CalendarUtility.FormatDate(Web, calendarItem.StartDateTime, dateFormat, false));
                                break;
                            case EventColumn.End:
                                filterField.Name = ColumnNameEndTime;
                                filterField.FieldType = dateFormat == Microsoft.SharePoint.Utilities.SPDateFormat.DateOnly ?
                                    FilterFieldType.DateOnly : FilterFieldType.DateTime;                               
                                filterField.Value = calendarItem.EndDateTime;
                                filterFields.Add(ColumnNameEndTime, filterField);
                                displayViewFields.Add(ColumnNameEndTime, CalendarUtility.FormatDate(Web, calendarItem.EndDateTime, dateFormat, false));
                                break;
                            case EventColumn.Location:                               
                                // An event with no location adds neither a display nor a filter
                                // entry for that column.
                                if (entry.Location != null)
                                {
                                    string location = entry.Location;                                    
                                    displayViewFields.Add(ColumnNameLocation, SPHttpUtility.HtmlEncode(location));

                                    filterField.Name = ColumnNameLocation;                                    
                                    filterField.Value = location;
                                    filterFields.Add(ColumnNameLocation, filterField);
                                }
                                break;
                            case EventColumn.Description:
                                filterField.Name = ColumnNameDescription;
                                filterField.Value = entry.Description;
                                filterFields.Add(ColumnNameDescription, filterField);
                                displayViewFields.Add(ColumnNameDescription, SPHttpUtility.HtmlEncode(entry.Description));
                                break;
                            case EventColumn.AllDayEvent:                                
                                // Yes and No come from the core resource file, so display and
                                // filter values use the same localized text.
                                string allDayEvent = calendarItem.IsAllDayEvent ? ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes) : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No);
                                filterField.Name = ColumnNameAllDayEvent;                                
                                filterField.Value = allDayEvent;
                                filterFields.Add(ColumnNameAllDayEvent, filterField);
                                displayViewFields.Add(ColumnNameAllDayEvent, allDayEvent);
                                break;
                            case EventColumn.Recurrence:
                                // recurrenceInfo is null for single events and modified
                                // occurrences, so this column then holds null.
                                displayViewFields.Add(ColumnNameRecurrence, recurrenceInfo);
                                filterField.Name = ColumnNameRecurrence;
                                filterField.Value = recurrenceInfo;
                                filterFields.Add(ColumnNameRecurrence, filterField);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing field is traced and skipped; fields added before the failure
                        // remain.
                        ProjectGlobal.WriteTrace(ex);                        
                    }
                }
            }

            return displayViewFields;
        }

        /// <summary>
        /// Inserts a new single event with only a title and times.
        /// </summary>
        private void AddEvent(string title, DateTime start, DateTime end, bool? isAllDay)
        {
            try
            {
                //One-time event
                Google.Apis.CalendarV3.Data.Event newEvent = new Google.Apis.CalendarV3.Data.Event()
                {
                    Kind = "calendar#event",
                    Summary = title,
                    Status = "confirmed"
                };

                if (isAllDay == true)
                {
                    // The end day is moved forward one day before the date-only value is built,
                    // matching the one-minute rollback applied when events are read.
                    end = end.AddDays(1);
                    newEvent.Start = new EventDateTime() { Date = start.Date.ToString("yyyy-MM-dd") };
                    newEvent.End = new EventDateTime() { Date = end.Date.ToString("yyyy-MM-dd") };
                }
                else
                {
                    // Timed values arrive already in server local time from AddOrUpdateEvent.
                    newEvent.Start = new EventDateTime() { DateTime = start };
                    newEvent.End = new EventDateTime() { DateTime = end };
                }

                newEvent = Service.Events.Insert(newEvent, Profile.CalendarId).Execute();
            }
            catch (Exception ex)
            {
                string errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage = ex.InnerException.Message;
                }
                // Every failure, including one from Google, is reported as an AddFailedException
                // carrying the inner message when there is one.
                throw new AddFailedException(string.Format(AddEventFailedMessageFormat, errorMessage));
            }
        }

        /// <summary>
        /// Like the shorter overload, but also sends location, description and optional recurrence
        /// lines.
        /// </summary>
        private void AddEvent(string title, DateTime start, DateTime end, string location, string description, bool? isAllDay, IList<string> recurrence)
        {
            try
            {
                Google.Apis.CalendarV3.Data.Event newEvent  = new Google.Apis.CalendarV3.Data.Event()
                {
                    Kind = "calendar#event",
                    Summary = title,
                    Status = "confirmed",
                    Location = location,
                    Description = description,
                };

                if (isAllDay == true)
                {
                    end = end.AddDays(1);
                    newEvent.Start = new EventDateTime() { Date = start.Date.ToString("yyyy-MM-dd") };
                    newEvent.End = new EventDateTime() { Date = end.Date.ToString("yyyy-MM-dd") };
                }
                else
                {
                    newEvent.Start = new EventDateTime() { DateTime = start };
                    newEvent.End = new EventDateTime() { DateTime = end };
                }

                // When recurrence lines are sent, both ends get the calendar's own zone from
                // CalendarTimeZone, which costs one extra request the first time.
                if (recurrence != null)
                {
                    newEvent.Recurrence = recurrence;
                    newEvent.Start.TimeZone = newEvent.End.TimeZone = CalendarTimeZone;
                }
                                
                newEvent = Service.Events.Insert(newEvent, Profile.CalendarId).Execute();
            }
            catch (Exception ex)
            {
                string errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage = ex.InnerException.Message;
                }
                throw new AddFailedException(string.Format(AddEventFailedMessageFormat, errorMessage));
            }
        }

        /// <summary>
        /// Reads the current event, replaces its times and, if one is given, its title, and writes
        /// the whole event back; other fields on the entry are kept from the fetched copy.
        /// </summary>
        private void UpdateEvent(string id, string title, DateTime start, DateTime end, bool? isAllDay)
        {
            try
            {
                // GetEventEntry throws EventException for a missing event; that exception reaches
                // the caller unwrapped through the catch below.
                Google.Apis.CalendarV3.Data.Event entry = GetEventEntry(id);
                if (entry != null)
                {
                    // An empty title keeps the existing summary instead of clearing it.
                    if (string.IsNullOrEmpty(title) == false)
                    {
                        entry.Summary = title;
                    }

                    if (isAllDay == true)
                    {
                        end = end.AddDays(1);
                        entry.Start = new EventDateTime() { Date = start.Date.ToString("yyyy-MM-dd") };
                        entry.End = new EventDateTime() { Date = end.Date.ToString("yyyy-MM-dd") };
                    }
                    else
                    {
                        entry.Start = new EventDateTime() { DateTime = start };
                        entry.End = new EventDateTime() { DateTime = end };
                    }

                    // A full update sends the fetched entry back with its changed fields to the
                    // same event id.
                    entry = Service.Events.Update(entry, Profile.CalendarId, id).Execute();
                }
            }
            catch (EventException eex)
            {
                throw eex;
            }
            catch (Exception ex)
            {
                string errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage = ex.InnerException.Message;
                }               
                throw new UpdateFailedException(string.Format(UpdateEventFailedMessageFormat, errorMessage));
            }
        }

        /// <summary>
        /// Full edit: summary, description, location, times and recurrence are all replaced, even
        /// when the new values are null.
        /// </summary>
        private void UpdateEvent(string id, string title, DateTime start, DateTime end, string location, string description, bool? isAllDay, IList<string> recurrence)
        {
            try
            {
                Google.Apis.CalendarV3.Data.Event entry = GetEventEntry(id);
                if (entry != null)
                {
                    entry.Summary = title;
                    entry.Description = description;
                    entry.Location = location;

                    if (isAllDay == true)
                    {
                        end = end.AddDays(1);
                        entry.Start = new EventDateTime() { Date = start.Date.ToString("yyyy-MM-dd") };
                        entry.End = new EventDateTime() { Date = end.Date.ToString("yyyy-MM-dd") };
                    }
                    else
                    {
                        entry.Start = new EventDateTime() { DateTime = start };
                        entry.End = new EventDateTime() { DateTime = end };
                    }

                    // A series saved with its recurrence cleared loses its rules.
                    entry.Recurrence = recurrence;
                    if (recurrence != null)
                    {
                        // Stamps both ends with the calendar's zone only when recurrence lines are
                        // sent; a null recurrence leaves the zones unset.
                        entry.Start.TimeZone = entry.End.TimeZone = CalendarTimeZone;
                    }

                    entry = Service.Events.Update(entry, Profile.CalendarId, id).Execute();
                }
            }
            catch (EventException eex)
            {
                throw eex;
            }
            catch (Exception ex)
            {
                string errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage = ex.InnerException.Message;
                }               
                throw new UpdateFailedException(string.Format(UpdateEventFailedMessageFormat, errorMessage));
            }
        }
        
        /// <summary>
        /// Maps a BYDAY ordinal to localized text: -1 is last and 1 to 4 are first to fourth; any
        /// other value gives an empty string.
        /// </summary>
        public static string GetDayIndexInfo(int index)
        {
            string dayIndexInfo = string.Empty;
            switch (index)
            {
                case -1:
                    dayIndexInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalLast);
                    break;
                case 1:
                    dayIndexInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalFirst);;
                    break;
                case 2:
                    dayIndexInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalSecond);
                    break;
                case 3:
                    dayIndexInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalThird);
                    break;
                case 4:
                    dayIndexInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalFourth);
                    break;
            }
            return dayIndexInfo;
        }

        /// <summary>
        /// Maps a two-letter weekday code to its localized name; unknown codes give an empty
        /// string.
        /// </summary>
        public static string GetWeekDay(string weekday)
        {
            string week = string.Empty;
            switch (weekday)
            {
                case "SU":
                    week = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Sunday);
                    break;
                case "MO":
                    week = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Monday);
                    break;
                case "TU":
                    week = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Tuesday);
                    break;
                case "WE":
                    week = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Wednesday);
                    break;
                case "TH":
                    week = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Thursday);
                    break;
                case "FR":
                    week = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Friday);
                    break;
                case "SA":
                    week = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Saturday);
                    break;
            }
            return week;
        }

        /// <summary>
        /// Turns a BYDAY list into readable text. Example: "MO,WE" becomes the Monday and Wednesday
        /// names separated by a comma and a space.
        /// </summary>
        public static string GetWeekDayInfo(string simpleWeekDay)
        {
            string weekDay = string.Empty;
            // The two whole-list matches are exact string comparisons, so the same days in another
            // order fall through to the name replacement below.
            if (simpleWeekDay == "MO,TU,WE,TH,FR")
            {
                weekDay = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleWeeklyByWeekday);
            }
            else if (simpleWeekDay == "SU,MO,TU,WE,TH,FR,SA")
            {
                weekDay = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleWeeklyByAllday);
            }
            else
            {
                weekDay = simpleWeekDay.Replace("SU", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Sunday)).Replace("MO", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Monday))
                                       .Replace("TU", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Tuesday)).Replace("WE", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Wednesday))
                                       .Replace("TH", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Thursday)).Replace("FR", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Friday))
                                       .Replace("SA", ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Saturday)).Replace(",", ", ");
            }
            return weekDay;

        }

        /// <summary>
        /// Reshapes a compact date or date-time string into a parseable form by inserting
        /// separators at fixed positions, then parses it with the current culture.
        /// </summary>
        public static DateTime ConverToDateTime(string dateTimeValue)
        {
            StringBuilder dateBuilder = new StringBuilder();
            char[] c = dateTimeValue.ToCharArray();
            int length = c.Length;
            for (int i = 0; i < length; i++)
            {
                dateBuilder.Append(c[i]);
                // Dashes go after the fourth and sixth characters and colons after the eleventh
                // and thirteenth, so YYYYMMDDTHHMMSSZ becomes YYYY-MM-DDTHH:MM:SSZ and an
                // eight-character YYYYMMDD gets only the two dashes.
                if (i == 3 || i == 5) dateBuilder.Append("-");
                if (i == 10 || i == 12) dateBuilder.Append(":");
            }

            return Convert.ToDateTime(dateBuilder.ToString());
        }

        /// <summary>
        /// Builds a localized sentence for a recurrence rule: a base phrase from FREQ and INTERVAL,
        /// refined by BYDAY, BYMONTHDAY or START, then extended by COUNT or UNTIL.
        /// </summary>
        public string GetRecurrenceInfo(string recurringValue)
        {
            string recurrenceInfo = string.Empty;
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            string[] keyValue;
            // Only the first non-empty line is read; the part after the first colon is split into
            // key=value pairs. Example: "RRULE:FREQ=WEEKLY;BYDAY=MO,WE" gives FREQ=WEEKLY and
            // BYDAY=MO,WE.
            string[] vals = recurringValue.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)[0].Split(':')[1].Split(';');
            foreach (string val in vals)
            {
                keyValue = val.Split('=');
                // A pair without '=' throws an index error and a repeated key throws on Add; both
                // end the call.
                keyValues.Add(keyValue[0], keyValue[1]);
            }

            // A rule without FREQ throws KeyNotFoundException; an unknown FREQ leaves the base
            // text empty before COUNT and UNTIL are applied.
            string freq = keyValues["FREQ"];
            String interval;
            switch (freq)
            {
                case "DAILY":
                    recurrenceInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleDailyOneDay);
                    if (keyValues.ContainsKey("INTERVAL"))
                    {
                        interval = keyValues["INTERVAL"];
                        if (!string.IsNullOrEmpty(interval))
                        {
                            // The interval format replaces the one-day text rather than adding to
                            // it.
                            recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleDailyTwoOrMoreDaysFormat), interval);
                        }
                    }
                    break;
                case "WEEKLY":
                    recurrenceInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleWeeklyOneWeek);
                    if (keyValues.ContainsKey("INTERVAL"))
                    {
                        interval = keyValues["INTERVAL"];
                        if (!string.IsNullOrEmpty(interval))
                        {
                            recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleWeeklyTwoOrMoreWeeksFormat), interval);
                        }
                    }

                    if (keyValues.ContainsKey("BYDAY"))
                    {
                        string days = keyValues["BYDAY"];
                        if (!string.IsNullOrEmpty(days))
                        {
                            // The weekday phrase wraps the frequency text already built, so
                            // interval and days appear together.
                            recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleWeeklyBydayFormat), recurrenceInfo, GetWeekDayInfo(days));
                        }
                    }
                    break;
                case "MONTHLY":
                    recurrenceInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleMonthlyOneMonth);
                    if (keyValues.ContainsKey("INTERVAL"))
                    {
                        interval = keyValues["INTERVAL"];
                        if (!string.IsNullOrEmpty(interval))
                        {
                            recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleMonthlyTwoOrMoreMonths), interval);
                        }
                    }


                    // When both BYMONTHDAY and BYDAY are present, the BYDAY phrase wraps the
                    // month-day phrase.
                    if (keyValues.ContainsKey("BYMONTHDAY"))
                    {
                        string monthDay = keyValues["BYMONTHDAY"];
                        if (!string.IsNullOrEmpty(monthDay))
                        {
                            recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleMonthlyByMonthDayFormat), recurrenceInfo, monthDay);
                        }
                    }

                    if (keyValues.ContainsKey("BYDAY"))
                    {
                        string days = keyValues["BYDAY"];
                        if (!string.IsNullOrEmpty(days))
                        {
                            int dayIndex = 0;
                            // A leading minus is read as the last occurrence in the month;
                            // example: "-1FR" gives index -1 and day code FR.
                            if (days.StartsWith("-"))
                            {
                                dayIndex = -1;
                            }
                            else
                            {
                                // Otherwise the first character is the ordinal; example: "2TU"
                                // gives index 2 and day code TU.
                                dayIndex = Convert.ToInt32(days.Substring(0, 1));
                            }
                            // Skips two characters after a minus sign and one after a single
                            // digit, leaving the weekday code.
                            string day = days.Substring(dayIndex == -1 ? 2 : 1);
                            recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleMonthlyByDayFormat), recurrenceInfo, GetDayIndexInfo(dayIndex), GetWeekDay(day));
                        }
                    }
                    break;
                case "YEARLY":
                    recurrenceInfo = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleYearlyOneYear);
                    if (keyValues.ContainsKey("INTERVAL"))
                    {
                        interval = keyValues["INTERVAL"];
                        if (!string.IsNullOrEmpty(interval))
                        {
                            recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleYearlyTwoOrMoreYears), interval);
                        }
                    }

                    // The yearly date is read from a START key and reformatted through
                    // ConverToDateTime as a short date.
                    if (keyValues.ContainsKey("START"))
                    {
                        string startDate = keyValues["START"];
                        if (!string.IsNullOrEmpty(startDate))
                        {
                            recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleYearlyByDateFormat), recurrenceInfo, ConverToDateTime(startDate).ToShortDateString());
                        }
                    }
                    break;
            }

            // COUNT and UNTIL are checked for every frequency and wrap whatever text has been
            // built so far.
            if (keyValues.ContainsKey("COUNT"))
            {
                string count = keyValues["COUNT"];
                if (!string.IsNullOrEmpty(count))
                {
                    recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleEngRangeOccurrenceFormat), recurrenceInfo, count);
                }
            }

            // UNTIL is reformatted with ConverToDateTime and shown as a short date; if both COUNT
            // and UNTIL are present, both phrases are added.
            if (keyValues.ContainsKey("UNTIL"))
            {
                string endDateTime = keyValues["UNTIL"];

                if (!string.IsNullOrEmpty(endDateTime))
                {
                    recurrenceInfo = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceGoogleEngRangeUntilFormat), recurrenceInfo, ConverToDateTime(endDateTime).ToShortDateString());
                }
            }

            return recurrenceInfo;
        }

        /// <summary>
        /// Fetches one event by id from the profile's calendar; every failure becomes an
        /// EventException.
        /// </summary>
        public Google.Apis.CalendarV3.Data.Event GetEventEntry(string id)
        {
            Google.Apis.CalendarV3.Data.Event entry = null;
            try
            {
                entry = Service.Events.Get(Profile.CalendarId, id).Execute();
            }
            catch (Exception ex)
            {
                string errorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    errorMessage = ex.InnerException.Message;
                }
                // A message containing 404 is reported with the standard does-not-exist text;
                // other failures keep the original message.
                if (errorMessage.Contains("404"))
                {
                    throw new EventException(EventDoesNotExistMessage);
                }
                throw new EventException(errorMessage);
            }

            return entry;
        }

        /// <summary>
        /// Public entry point for full edits with location, description and recurrence; same
        /// permission check, time conversion and add/update choice as the shorter overload.
        /// </summary>
        public bool AddOrUpdateEvent(string id, string title, DateTime start, DateTime end, string location, string description, bool? isAllDay, IList<string> recurrence)
        {
            bool result = string.IsNullOrEmpty(id) ? DoesUserCanAddEvent() : DoesUserCanEditEvent();
            if (!result)
            {
                return result;
            }

            try
            {
                // Only timed values are shifted from the site zone to server time; all-day values
                // are sent as dates.
                if (isAllDay != true)
                {
                    start = ToLocalTime(start, RegionalSettings.TimeZone);
                    end = ToLocalTime(end, RegionalSettings.TimeZone);
                }

                if (string.IsNullOrEmpty(id))
                {
                    //add
                    AddEvent(title, start, end, location, description, isAllDay, recurrence);
                    result = true;
                }
                else
                {
                    //update                
                    UpdateEvent(id, title, start, end, location, description, isAllDay, recurrence);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        private bool IsRecurrenceExceptionEvent(Google.Apis.CalendarV3.Data.Event entry, Google.Apis.CalendarV3.Data.Event recurringEntry)
        {
            return false;
        }
    }
}
