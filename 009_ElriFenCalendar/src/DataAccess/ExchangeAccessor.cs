/*
 * Reads and writes appointments in an Exchange mailbox through EWS and turns them into calendar
 * items shown by a SharePoint calendar. The constructor builds one ExchangeService from the
 * accessor profile (version, SharePoint regional time zone, URL and credentials), and every other
 * method goes through that shared service and profile. Retrieve works out a date window, and
 * BuildCalendarItems fetches appointments through GetAppointments and converts each one. It uses
 * BuildTooltipViewFields for display and filter values and ProcessCategoryColor for style rules,
 * and Retrieve then filters the result by the caller's conditions. Write paths first ask the base
 * class permission checks, then bind by id and add, update or hard-delete the EWS item without
 * sending invitations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.SharePoint;
using System.Net;
using System.Globalization;
using ElriFen.Calendar.CalendarException;
using ElriFen.Calendar.Model;
using System.Text;
using Microsoft.SharePoint.Utilities;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using ElriFen.Calendar.DataAccess;
using ExchangeVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion;

namespace ElriFen.Calendar.DataAccess
{
    /// <summary>
    /// Exchange-backed calendar accessor. It must be built with the profile constructor before any
    /// other member is used, because Service, Profile, Version and TimeZoneId are only assigned
    /// there.
    /// </summary>
    internal class ExchangeAccessor : CalendarAccessorBase
    {
        /// <summary>
        /// Leaves Profile and Service unset, so any data method called on an instance built this
        /// way fails on a null reference.
        /// </summary>
        public ExchangeAccessor()
        {
        }

        /// <summary>
        /// The profile must be an ExchangeAccessorProfile. The cast below uses "as", so any other
        /// profile type leaves Profile null and the next line throws.
        /// </summary>
        public ExchangeAccessor(ICalendarAccessorProfile profile)
            : base(profile)
        {
            // ServicePointManager is static, so this callback applies to every HTTPS connection in
            // the process, not just EWS calls. It accepts a server certificate only when there are
            // no policy errors.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationCallBack);
            // The OR keeps whatever protocols were already enabled and only adds TLS 1.2.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            this.Profile = profile as ExchangeAccessorProfile;
            this.Version = GetExchangeVersion(this.Profile.Version);
            // Maps the SharePoint regional time zone ID to a system time zone id. The indexer
            // throws when the regional zone has no entry in TimeZoneMappingInfo.
            this.TimeZoneId = TimeZoneMappingInfo[RegionalSettings.TimeZone.ID.ToString()];
            // All appointment times read and written through this service are expressed in this
            // time zone. That is why update methods copy Service.TimeZone onto the appointment.
            this.Service = new ExchangeService(Version, TimeZoneInfo.FindSystemTimeZoneById(this.TimeZoneId));
            this.Service.Url = new Uri(this.Profile.ServiceUrl);
            if (this.Profile.UseDefaultCredentials)
            {
                this.Service.UseDefaultCredentials = true;
            }
            else
            {
                // Exchange Online logs in with a user@domain name, built from the profile's
                // UserName and DomainName. On-premises servers use Windows network credentials
                // instead.
                if (this.Profile.Version == Model.ExchangeVersion.ExchangeOnline)
                {
                    if (this.Profile.UseOauth)
                    {
                        // Obtains a token for the configured tenant and application from the
                        // shared token manager, passing the user's principal name and password.
                        // Only the raw token string is given to EWS.
                        var token = OEWSTokenManager.Default.GetValidToken(this.Profile.TenantId, ProjectGlobal.AzureADAppId, this.Profile.UserName + "@" + this.Profile.DomainName, this.Profile.Password);
                        this.Service.Credentials = new OAuthCredentials(token.Raw);
                    }
                    else
                    {
                        this.Service.Credentials = new WebCredentials(this.Profile.UserName + "@" + this.Profile.DomainName, this.Profile.Password);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.Profile.DomainName))
                    {
                        this.Service.Credentials = new NetworkCredential(this.Profile.UserName, this.Profile.Password, this.Profile.DomainName);
                    }
                    else
                    {
                        this.Service.Credentials = new NetworkCredential(this.Profile.UserName, this.Profile.Password);
                    }
                }
            }
        }

        /// <summary>
        /// Cast of the base profile. It holds the service URL, mailbox, view fields and style rules
        /// that every method below reads.
        /// </summary>
        private ExchangeAccessorProfile Profile
        {
            get;
            set;
        }

        /// <summary>
        /// Single EWS connection shared by all reads and writes of this accessor.
        /// </summary>
        private ExchangeService Service
        {
            get;
            set;
        }

        /// <summary>
        /// Compared with Exchange2007_SP1 in the write methods to decide which time zone properties
        /// may be set.
        /// </summary>
        private ExchangeVersion Version
        {
            get;
            set;
        }

        private string TimeZoneId
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the items of the view window around selectedDate, optionally limited to items
        /// not modified after modified, then keeps only those matching the filter conditions. A
        /// failure while fetching is logged and surfaced as RetrieveEventFailedException naming the
        /// profile title.
        /// </summary>
        public override IList<ICalendarItem> Retrieve(DateTime selectedDate, CalendarViewType viewType, DateTime modified, IList<FilterCondition> conditions, FilterLogicType filterLogic)
        {
            IList<ICalendarItem> calendarItems = new List<ICalendarItem>();
            try
            {
                // The range is built from the view type and the selected date's string form, so
                // the culture-dependent ToString must be parseable by CalendarRange.
                var range = CalendarRange.CreateRange(viewType, selectedDate.ToString());

                SimpleDate startDate = range.StartDate;
                SimpleDate endDate = range.EndDate;

                // The range start and end are Julian day numbers; they are converted back to
                // Gregorian year, month and day before DateTime values are built from them.
                JulianDayToGregorian(range.DateOptions, ref startDate, range.StartJulianDay);
                JulianDayToGregorian(range.DateOptions, ref endDate, range.EndJulianDay);

                DateTime appStart = new DateTime(startDate.Year, startDate.Month, startDate.Day);
                // One day is added so the window ends at midnight after the last visible day and
                // appointments on that day are included. For example, a range ending on day 30
                // gives an end of day 31 00:00.
                DateTime appEnd = new DateTime(endDate.Year, endDate.Month, endDate.Day).AddDays(1);

                calendarItems = BuildCalendarItems(range.DateOptions, modified, appStart, appEnd);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                throw new RetrieveEventFailedException(string.Format(RetrieveEventsFailedMessageFormat, this.Profile.Title));
            }
            // Filtering runs outside the try block, so exceptions from IsHitCondition are not
            // turned into RetrieveEventFailedException.
            return calendarItems.Where(i => this.IsHitCondition(i, conditions, filterLogic)).ToList();
        }

        /// <summary>
        /// Loads one appointment by EWS item id into a plain CalendarItem for display. Private
        /// appointments keep their times and location but replace subject and body with the
        /// localized busy text and are marked read-only.
        /// </summary>
        public override ICalendarItem GetEvent(string id)
        {
            CalendarItem item = new CalendarItem();
            try
            {
                Appointment appointment = Appointment.Bind(this.Service, new ItemId(id));
                if (appointment != null)
                {
                    if (appointment.Sensitivity == Sensitivity.Private)
                    {
                        item.ReadOnly = true;
                        item.Title = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Busy);
                    }
                    else
                    {
                        item.Title = appointment.Subject;
                        item.Description = appointment.Body;
                    }
                    // Start and End are formatted with the current culture's default DateTime
                    // format, unlike BuildCalendarItems, which uses the invariant culture.
                    item.StartDate = appointment.Start.ToString();
                    item.EndDate = appointment.End.ToString();
                    item.Location = appointment.Location;
                    item.IsAllDayEvent = appointment.IsAllDayEvent;
                    // All-day items are flagged so the UI shows dates without times.
                    if (item.IsAllDayEvent)
                    {
                        item.IsStartTimeDateOnly = true;
                        item.IsEndTimeDateOnly = true;
                    }
                    item.IsRecurrence = appointment.IsRecurring;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return item;
        }

        /// <summary>
        /// Creates an event when id is null or empty, otherwise updates the event with that id.
        /// Returns false without contacting Exchange when the matching add or edit permission check
        /// fails. Otherwise it returns true, or throws the add or update exception.
        /// </summary>
        public override bool AddOrUpdateEvent(string id, string title, DateTime start, DateTime end, bool? isAllDay)
        {
            // The same empty-id test picks both the permission check here and the add or update
            // branch below, so the two stay in step.
            bool success = string.IsNullOrEmpty(id) ? this.DoesUserCanAddEvent() : this.DoesUserCanEditEvent();
            if (!success)
            {
                return success;
            }
            try
            {
                if (string.IsNullOrEmpty(id))
                {
                    this.AddAppointment(title, start, end, isAllDay);
                    success = true;
                }
                else
                {
                    this.UpdateAppointment(id, title, start, end, isAllDay);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Permanently deletes the appointment with the given id after the delete permission check.
        /// A missing item surfaces as EventException from GetAppointmentById, and other failures
        /// become DeleteFailedException carrying the original message.
        /// </summary>
        public override bool DeleteEvent(string id)
        {
            bool success = DoesUserCanDeleteEvent();
            if (!success)
            {
                return success;
            }
            try
            {
                // HardDelete removes the item outright instead of moving it to Deleted Items.
                this.GetAppointmentById(id).Delete(DeleteMode.HardDelete);
                success = true;
            }
            catch (EventException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new DeleteFailedException(string.Format(DeleteEventFailedMessageFormat, ex.Message));
            }
            return success;
        }

        /// <summary>
        /// Loads an appointment for editing and wraps it with recurrence details. The wrapped EWS
        /// object is adjusted in memory only: nothing here saves it back. A missing id surfaces as
        /// EventException.
        /// </summary>
        public ExchangeAppointment GetAppointment(string id)
        {
            ExchangeAppointment appointment = null;
            try
            {
                Appointment ewsAppointment = this.GetAppointmentById(id);
                if (ewsAppointment != null)
                {
                    appointment = new ExchangeAppointment();
                    if (ewsAppointment.IsAllDayEvent)
                    {
                        // An item flagged all-day whose start and end both carry a time of day is
                        // treated as a timed event.
                        if (ewsAppointment.Start != ewsAppointment.Start.Date && ewsAppointment.End != ewsAppointment.End.Date)
                        {
                            ewsAppointment.IsAllDayEvent = false;
                        }
                        else
                        {
                            // A true all-day item ends at midnight after its last day. Moving the
                            // end back one minute shows the last day itself: start 00:00 day 5 and
                            // end 00:00 day 6 become start 00:00 day 5 and end 23:59 day 5.
                            ewsAppointment.End = ewsAppointment.End.Date.AddMinutes(-1);
                        }
                    }
                    appointment.Appointment = ewsAppointment;
                    // Single items carry no master id or recurrence text; only series masters,
                    // occurrences and exceptions get them.
                    if (ewsAppointment.AppointmentType != AppointmentType.Single)
                    {
                        if (ewsAppointment.AppointmentType == AppointmentType.RecurringMaster)
                        {
                            appointment.MasterAppointmentId = ewsAppointment.Id.UniqueId;
                            appointment.RecurrenceInfo = this.GetRecurrenceInfo(ewsAppointment);
                        }
                        else
                        {
                            // Occurrences and exceptions do not hold the pattern themselves, so
                            // the series master is bound from the occurrence id and the text is
                            // built from it.
                            var masterObj = this.GetRecurringMasterAppointment(id);
                            appointment.MasterAppointmentId = masterObj.Id.UniqueId;
                            appointment.RecurrenceInfo = this.GetRecurrenceInfo(masterObj);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return appointment;
        }

        /// <summary>
        /// Builds the localized one-line description of a series from the master's recurrence
        /// pattern. It fills four parts (repeat text, first date, until text, occurrence text) and
        /// formats them with RecurrenceExchangeMainFormat. Without a recurrence it returns Boolean
        /// false's string form instead of a description.
        /// </summary>
        public string  GetRecurrenceInfo(Appointment masterAppointment)
        {
            string output = string.Empty;
            if (masterAppointment.Recurrence != null)
            {
                // EndDate is set for series ending on a date. Series limited by a count have
                // HasEnd true but no EndDate, and each pattern branch below then derives the end
                // from NumberOfOccurrences.
                DateTime? endDate = masterAppointment.Recurrence.EndDate;
                bool hasEnd = masterAppointment.Recurrence.HasEnd;
                int? nOccurrences = masterAppointment.Recurrence.NumberOfOccurrences;
                DateTime startDate = masterAppointment.Recurrence.StartDate;

                if (endDate.HasValue)
                {
                    endDate = masterAppointment.Recurrence.EndDate.Value;
                }

                string repeat = string.Empty;
                // Start date of the series, formatted date-only through the site's regional
                // settings. It fills the second slot of the main format.
                string every = CalendarUtility.FormatDate(Web, startDate, SPDateFormat.DateOnly, false);
                string until = string.Empty;
                string occ = string.Empty;

                if (masterAppointment.Recurrence is Recurrence.DailyPattern)
                {
                    Recurrence.DailyPattern p = masterAppointment.Recurrence as Recurrence.DailyPattern;
                    // Intervals 1 and 2 have their own phrases; any other interval is inserted
                    // into a format, for example 3 gives the every-N-days text with 3.
                    switch (p.Interval)
                    {
                        case 1:
                            repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeDailyEveryDay);
                            break;
                        case 2:
                            repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeDailyEveryOtherDay);
                            break;
                        default:
                            repeat = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeDailyEveryDaysFormat), p.Interval);
                            break;
                    }

                    if (hasEnd)
                    {
                        // Count-limited series: the last occurrence is start plus (count - 1)
                        // intervals. For interval 2 and 5 occurrences, that is startDate plus 8
                        // days.
                        if (!endDate.HasValue)
                        {
                            if (nOccurrences.HasValue)
                            {
                                if (nOccurrences.Value >= 1)
                                {
                                    endDate = startDate.AddDays((nOccurrences.Value - 1) * p.Interval);
                                }

                                if (nOccurrences.Value > 1)
                                {
                                    // The count shown is one less than NumberOfOccurrences. With 5
                                    // occurrences the text receives 4, and a single occurrence
                                    // adds no count text.
                                    occ = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeOccurrenceFormat), nOccurrences.Value - 1);
                                }
                            }
                        }

                        // endDate.Value is read here, so it must have been set either by the
                        // pattern's EndDate or by the count calculation above.
                        until = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeUntilFormat), CalendarUtility.FormatDate(Web, endDate.Value, SPDateFormat.DateOnly, false));
                    }
                }
                else if (masterAppointment.Recurrence is Recurrence.WeeklyPattern)
                {
                    Recurrence.WeeklyPattern p = masterAppointment.Recurrence as Recurrence.WeeklyPattern;
                    switch (p.Interval)
                    {
                        case 1:
                            repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeWeeklyEveryWeek);
                            break;
                        case 2:
                            repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeWeeklyEveryOtherWeek);
                            break;
                        default:
                            repeat = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeWeeklyEveryWeeksFormat), p.Interval);
                            break;
                    }
                    // Builds the "on <days>" part. Separators go between middle days and the
                    // AndSpace text goes before the last day. For Monday, Wednesday, Friday:
                    // Monday has no separator; Wednesday (index 1 of 3) gets the CommaAndSpace
                    // text; Friday gets the AndSpace text.
                    DayOfTheWeekCollection daysOfTheWeek = p.DaysOfTheWeek;
                    StringBuilder s = new StringBuilder();
                    int index = 0;
                    int daysOfTheWeekCnt = daysOfTheWeek.Count;
                    if (daysOfTheWeekCnt > 0)
                    {
                        s.Append(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceOnAndSpace));

                        foreach (DayOfTheWeek day in daysOfTheWeek)
                        {
                            // The comma is skipped before the first day and before the last day,
                            // because the last day gets the AndSpace text instead.
                            if (index > 0 && index < (daysOfTheWeekCnt - 1))
                            {
                                s.Append(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceCommaAndSpace));
                            }

                            index++;
                            // index has already been incremented, so this is true only on the
                            // final day, and only when there is more than one day.
                            if (index == daysOfTheWeekCnt && daysOfTheWeekCnt != 1)
                            {
                                s.Append(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceAndSpace));
                            }

                            // Gets a localized weekday name by moving today by the difference
                            // between the two numeric weekday values. If today is Wednesday (3)
                            // and day is Monday (1), today minus 2 days is a Monday, formatted
                            // with "dddd" in the UI culture.
                            string dayOfTheWeek = DateTime.Now.AddDays(((int)day) - ((int)DateTime.Now.DayOfWeek)).ToString("dddd", CultureInfo.CurrentUICulture);
                            s.Append(dayOfTheWeek);
                        }

                        s.Append(" ");
                    }

                    // Japanese and Chinese UIs put the interval phrase before the day list; other
                    // languages put the day list first.
                    if (ProjectGlobal.IsJPUI || ProjectGlobal.IsZHUI)
                    {
                        repeat = string.Format("{1}{0}", s.ToString(), repeat);
                    }
                    else
                    {
                        repeat = string.Format("{0}{1}", s.ToString(), repeat);
                    }

                    // Exactly Monday to Friday replaces the whole weekly phrase, day list
                    // included, with the every-weekday text.
                    if (daysOfTheWeekCnt == 5 && daysOfTheWeek.Contains(DayOfTheWeek.Monday) &&
                        daysOfTheWeek.Contains(DayOfTheWeek.Tuesday) &&
                        daysOfTheWeek.Contains(DayOfTheWeek.Wednesday) &&
                        daysOfTheWeek.Contains(DayOfTheWeek.Thursday) &&
                        daysOfTheWeek.Contains(DayOfTheWeek.Friday))
                    {
                        repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeWeeklyEveryWeekDay);
                    }

                    if (hasEnd)
                    {
                        if (!endDate.HasValue)
                        {
                            if (nOccurrences.HasValue)
                            {
                                if (nOccurrences.Value >= 1)
                                {
                                    // Each weekly interval spans 7 days. For interval 2 and 3
                                    // occurrences, the end is startDate plus 28 days.
                                    endDate = startDate.AddDays((nOccurrences.Value - 1) * 7 * p.Interval);
                                }

                                if (nOccurrences.Value > 1)
                                {
                                    occ = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeOccurrenceFormat), nOccurrences.Value - 1);
                                }
                            }
                        }

                        until = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeUntilFormat), CalendarUtility.FormatDate(Web, endDate.Value, SPDateFormat.DateOnly, false));
                    }
                }
                else if (masterAppointment.Recurrence is Recurrence.MonthlyPattern)
                {
                    Recurrence.MonthlyPattern p = masterAppointment.Recurrence as Recurrence.MonthlyPattern;
                    switch (p.Interval)
                    {
                        case 1:
                            repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMontlyEveryMonth);
                            break;
                        case 2:
                            repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMonthlyEveryOtherMonth);
                            break;
                        default:
                            repeat = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMonthlyEveryMonthsFormat), p.Interval);
                            break;
                    }

                    // The month phrase is wrapped with the fixed day of the month, for example the
                    // every-month text together with day 15.
                    repeat = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMonthlyEveryMonthDayFormat), repeat, p.DayOfMonth);
                    if (hasEnd)
                    {
                        if (!endDate.HasValue)
                        {
                            if (nOccurrences.HasValue)
                            {
                                if (nOccurrences.Value >= 1)
                                {
                                    // Count-limited monthly series end (count - 1) × interval
                                    // months after the start. For 4 occurrences every 2 months,
                                    // that is 6 months.
                                    endDate = startDate.AddMonths((nOccurrences.Value - 1) * p.Interval);
                                }

                                if (nOccurrences.Value > 1)
                                {
                                    occ = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeOccurrenceFormat), nOccurrences.Value - 1);
                                }
                            }
                        }

                        until = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeUntilFormat), CalendarUtility.FormatDate(Web, endDate.Value, SPDateFormat.DateOnly, false));
                    }
                }
                else if (masterAppointment.Recurrence is Recurrence.RelativeMonthlyPattern)
                {
                    Recurrence.RelativeMonthlyPattern p = masterAppointment.Recurrence as Recurrence.RelativeMonthlyPattern;
                    switch (p.Interval)
                    {
                        case 1:

                            repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMontlyEveryMonth);
                            break;
                        case 2:
                            repeat = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMonthlyEveryOtherMonth);
                            break;
                        default:
                            repeat = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMonthlyEveryMonthsFormat), p.Interval);
                            break;
                    }

                    // Relative monthly patterns add the ordinal (first to fourth, or last) and the
                    // day kind, both localized through the helper methods below.
                    repeat = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMonthlyEveryDayOfWeekFormat), repeat, this.GetDayOfTheWeekIndex(p.DayOfTheWeekIndex), this.GetDayOfTheWeek(p.DayOfTheWeek));
                    if (hasEnd)
                    {
                        if (!endDate.HasValue)
                        {
                            if (nOccurrences.HasValue)
                            {
                                if (nOccurrences.Value >= 1)
                                {
                                    endDate = startDate.AddMonths((nOccurrences.Value - 1) * p.Interval);
                                }

                                if (nOccurrences.Value > 1)
                                {
                                    occ = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeOccurrenceFormat), nOccurrences.Value - 1);
                                }
                            }
                        }

                        until = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeUntilFormat), CalendarUtility.FormatDate(Web, endDate.Value, SPDateFormat.DateOnly, false));
                    }
                }
                else if (masterAppointment.Recurrence is Recurrence.YearlyPattern)
                {
                    Recurrence.YearlyPattern p = masterAppointment.Recurrence as Recurrence.YearlyPattern;
                    // Yearly patterns have no interval in this text; they name the month and day
                    // of the month.
                    repeat = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeYearlyEveryMonthDayFormat), GetMonth(p.Month), p.DayOfMonth);
                    if (hasEnd)
                    {
                        if (!endDate.HasValue)
                        {
                            if (nOccurrences.HasValue)
                            {
                                if (nOccurrences.Value >= 1)
                                {
                                    // Yearly counts step one year per occurrence: 3 occurrences
                                    // end 2 years after the start.
                                    endDate = startDate.AddYears((nOccurrences.Value - 1));
                                }

                                if (nOccurrences.Value > 1)
                                {
                                    occ = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeOccurrenceFormat), nOccurrences.Value - 1);
                                }
                            }
                        }

                        until = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeUntilFormat), CalendarUtility.FormatDate(Web, endDate.Value, SPDateFormat.DateOnly, false));
                    }
                }
                else if (masterAppointment.Recurrence is Recurrence.RelativeYearlyPattern)
                {
                    Recurrence.RelativeYearlyPattern p = masterAppointment.Recurrence as Recurrence.RelativeYearlyPattern;
                    repeat = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeYearlyEveryDayOfWeekFormat), GetDayOfTheWeekIndex(p.DayOfTheWeekIndex), GetDayOfTheWeek(p.DayOfTheWeek), GetMonth(p.Month));

                    if (hasEnd)
                    {
                        if (!endDate.HasValue)
                        {
                            if (nOccurrences.HasValue)
                            {
                                if (nOccurrences.Value >= 1)
                                {
                                    endDate = startDate.AddYears((nOccurrences.Value - 1));
                                }

                                if (nOccurrences.Value > 1)
                                {
                                    occ = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeOccurrenceFormat), nOccurrences.Value - 1);
                                }
                            }
                        }

                        until = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeEndRangeUntilFormat), CalendarUtility.FormatDate(Web, endDate.Value, SPDateFormat.DateOnly, false));
                    }
                }

                // Slot order is repeat, first date, until, occurrence count. Parts not set for the
                // pattern stay empty strings.
                output = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.RecurrenceExchangeMainFormat), repeat, every, until, occ);
            }
            else
            {
                // Callers receive the text "False" when the master has no recurrence pattern.
                output = false.ToString();
            }

            return output;
        }

        /// <summary>
        /// Full add or update used by the edit form, with location, body and an optional
        /// recurrence. Uses the same permission gate and id rule as the short overload. Timed
        /// series have the event's clock time merged into the recurrence dates before saving.
        /// </summary>
        public bool AddOrUpdateEvent(string id, string title, DateTime start, DateTime end, string location, string description, bool? isAllDay, Recurrence recurrence)
        {
            bool success = string.IsNullOrEmpty(id) ? this.DoesUserCanAddEvent() : this.DoesUserCanEditEvent();
            if (!success)
            {
                return success;
            }
            try
            {
                if (recurrence != null)
                {
                    // The recurrence dates arrive as dates only. For timed events, the start's
                    // hour and minute are added, so a series starting on day D at 09:30 gets
                    // StartDate D 09:30. The caller's Recurrence object is changed in place.
                    if (!(isAllDay ?? false))
                    {
                        recurrence.StartDate = recurrence.StartDate.AddHours(start.Hour).AddMinutes(start.Minute);
                    }

                    // Only series with an explicit end date get the end time merged; count-limited
                    // and open-ended series have no EndDate.
                    if (recurrence.EndDate.HasValue)
                    {
                        if (!(isAllDay ?? false))
                        {
                            recurrence.EndDate = recurrence.EndDate.Value.AddHours(end.Hour).AddMinutes(end.Minute);
                        }
                    }
                }

                if (string.IsNullOrEmpty(id))
                {
                    this.AddAppointment(title, start, end, location, description, isAllDay, recurrence);
                    success = true;
                }
                else
                {
                    this.UpdateAppointment(id, title, start, end, location, description, isAllDay, recurrence);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return success;
        }

        /// <summary>
        /// Days per request when a calendar view has to be split after EWS reports too many
        /// results.
        /// </summary>
        private const int DayChunkSize = 10;
        /// <summary>
        /// Result cap given to each chunked CalendarView, so no single request asks for more than
        /// this many items.
        /// </summary>
        private const int MaxCountLimit = 1000;

        // Split a date range into chunks of dayChunkSize size (excluding the last one)
        private static IEnumerable<Tuple<DateTime, DateTime>> SplitDateRange(DateTime start, DateTime end,
            int dayChunkSize)
        {
            var chunkEnd = start;
            // Advances in whole chunks while a full chunk still ends before end, then yields the
            // remainder. For a 25-day span and chunk size 10, this gives days 0–10, 10–20 and
            // 20–25. A span of 10 days or less yields one pair covering it all.
            while ((chunkEnd = start.AddDays(dayChunkSize)) < end)
            {
                yield return Tuple.Create(start, chunkEnd);
                start = chunkEnd;
            }
            yield return Tuple.Create(start, end);
        }

        /// <summary>
        /// Fetches all appointments (occurrences expanded by CalendarView) between the two times
        /// from the profile mailbox's calendar, or the service account's own calendar when no
        /// mailbox is set. Properties are loaded before the items are added to the list.
        /// </summary>
        private List<Appointment> GetAppointments(DateTime startDate, DateTime endDate)
        {
            List<Appointment> appointments = new List<Appointment>();
            CalendarView view = new CalendarView(startDate, endDate);
            FindItemsResults<Appointment> results = null;
            if (!string.IsNullOrEmpty(this.Profile.MailBox))
            {
                //mailbox to connect;
                try
                {
                    // A FolderId with a mailbox targets another user's calendar, which the
                    // signed-in account must be able to open.
                    results = this.Service.FindAppointments(new FolderId(WellKnownFolderName.Calendar, this.Profile.MailBox), view);
                    this.LoadPropertiesForItems(results);
                    if (results != null)
                    {
                        appointments.AddRange(results.Items);
                    }
                }
                catch (ServiceResponseException sex)
                {
                    ProjectGlobal.WriteTrace(sex);
                    // Only the too-many-items error triggers the chunked retry. Other service
                    // errors are traced and the method returns an empty list. Nothing from the
                    // failed call was added, because AddRange runs only after loading succeeds.
                    if (sex.ErrorCode == ServiceError.ErrorMaximumValueExceeded)
                    {
                        //When more than 1000 Item, EWS got the error. So split days only to get less than 1000 items.
                        foreach (var pair in SplitDateRange(startDate, endDate, DayChunkSize))
                        {
                            CalendarView newView = new CalendarView(pair.Item1, pair.Item2, MaxCountLimit);
                            // Exceptions inside the chunk loop are not caught here and propagate
                            // to Retrieve, which reports them as a retrieve failure.
                            FindItemsResults<Appointment> chunkResults = this.Service.FindAppointments(new FolderId(WellKnownFolderName.Calendar, this.Profile.MailBox), newView);
                            this.LoadPropertiesForItems(chunkResults);
                            appointments.AddRange(chunkResults.Items);
                        }
                    }
                }
            }
            else
            {
                try
                {
                    results = this.Service.FindAppointments(WellKnownFolderName.Calendar, view);
                    this.LoadPropertiesForItems(results);
                    if (results != null)
                    {
                        appointments.AddRange(results.Items);
                    }
                }
                catch (ServiceResponseException sex)
                {
                    ProjectGlobal.WriteTrace(sex);
                    if (sex.ErrorCode == ServiceError.ErrorMaximumValueExceeded)
                    {
                        //When more than 1000 Item, EWS got the error. So split days only to get less than 1000 items.
                        foreach (var pair in SplitDateRange(startDate, endDate, DayChunkSize))
                        {
                            CalendarView newView = new CalendarView(pair.Item1, pair.Item2, MaxCountLimit);
                            FindItemsResults<Appointment> chunkResults = this.Service.FindAppointments(WellKnownFolderName.Calendar, newView);
                            this.LoadPropertiesForItems(chunkResults);
                            appointments.AddRange(chunkResults.Items);
                        }
                    }
                }
            }
            return appointments;
        }

        /// <summary>
        /// FindAppointments returns items with a limited property set. This second call fetches the
        /// fields BuildCalendarItems and BuildTooltipViewFields read, such as Body, Organizer,
        /// attendees, Recurrence and Sensitivity.
        /// </summary>
        private void LoadPropertiesForItems(FindItemsResults<Appointment> results)
        {
            // An empty result skips the extra round trip.
            if (results.Items.Count > 0)
            {
                this.Service.LoadPropertiesForItems(results,
new PropertySet(
    AppointmentSchema.Start,
    AppointmentSchema.End,
    ItemSchema.Subject,
    ItemSchema.Body,
    AppointmentSchema.IsAllDayEvent,
    AppointmentSchema.Location,
    AppointmentSchema.Organizer,
    AppointmentSchema.Recurrence,
    AppointmentSchema.IsRecurring,
    AppointmentSchema.RequiredAttendees,
    AppointmentSchema.OptionalAttendees,
    AppointmentSchema.AppointmentType,
    ItemSchema.Sensitivity));
            }
        }

        //Get Attendees, optimizes performance 
        private IEnumerable<Appointment> GetAppointmentAttendees(DateTime startDate, DateTime endDate)
        {
            try
            {
                CalendarView view = new CalendarView(startDate, endDate)
                {
                    PropertySet = PropertySet.IdOnly
                };

                FindItemsResults<Appointment> itemsResult = null;
                if (!string.IsNullOrEmpty(Profile.MailBox))
                {
                    itemsResult = this.Service.FindAppointments(new FolderId(WellKnownFolderName.Calendar, Profile.MailBox), view);
                }
                else
                {
                    itemsResult = this.Service.FindAppointments(WellKnownFolderName.Calendar, view);
                }
                if (itemsResult != null)
                {
                    this.Service.LoadPropertiesForItems((from item in itemsResult
                                                         select (Item)item),
                        new PropertySet
                        {
                            AppointmentSchema.OptionalAttendees,
                            AppointmentSchema.RequiredAttendees
                        });
                    return itemsResult;
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            return new List<Appointment>();
        }

        /// <summary>
        /// Binds to the series master of an occurrence or exception. Every failure is traced and
        /// yields null, so callers must check the result.
        /// </summary>
        private Appointment GetRecurringMasterAppointment(string occurrenceIdOrExceptionId)
        {
            Appointment appointment = null;
            try
            {
                appointment = Appointment.BindToRecurringMaster(this.Service, new ItemId(occurrenceIdOrExceptionId));
            }
            catch (ServiceRequestException ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            catch (WebException ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            return appointment;
        }

        /// <summary>
        /// Converts fetched appointments into calendar items. Per item it fixes the all-day end,
        /// converts dates to the site calendar, copies core fields, fills attendees before building
        /// view and filter fields, and applies style colors. Any exception for one appointment is
        /// traced and that appointment is skipped, so one bad item never empties the whole list.
        /// </summary>
        private IList<ICalendarItem> BuildCalendarItems(DateOptions dateOptions, DateTime modified, DateTime appStart, DateTime appEnd)
        {
            List<Appointment> appointments = GetAppointments(appStart, appEnd);
            // appointmentAttendees is the same list as appointments, so the attendee lookup below
            // finds the very appointment being converted and reads the attendee lists loaded by
            // LoadPropertiesForItems.
            var appointmentAttendees = appointments;
            IList<ICalendarItem> calendarItems = new List<ICalendarItem>();
            if (appointments != null)
            {
                // Recurrence text keyed by master id, shared across all items of this call so each
                // series' text is built once, not once per occurrence.
                Dictionary<string, string> recurringInfos = new Dictionary<string, string>();
                foreach (Appointment appointment in appointments)
                {
                    try
                    {
                        // When a modified cut-off is given, appointments changed after it are left
                        // out; MinValue disables the check.
                        if (modified != DateTime.MinValue && modified < appointment.LastModifiedTime)
                        {
                            continue;
                        }
                        var calendarItem = new CalendarItem();
                        DateTime start = appointment.Start;
                        DateTime end = appointment.End;
                        // Same rule as GetAppointment: an all-day flag on an item whose start and
                        // end both have a time of day is dropped, and the item is treated as
                        // timed.
                        if (appointment.IsAllDayEvent && start != start.Date && end != end.Date)
                        {
                            appointment.IsAllDayEvent = false;
                        }
                        //because sp server will add 1 for date
                        if (appointment.IsAllDayEvent)
                        {
                            // The exclusive midnight end becomes 23:59 of the last day, so a
                            // one-day event shows its short end date as the same day, not the
                            // next.
                            end = end.AddMinutes(-1);
                        }

                        SimpleDate startDate = new SimpleDate(start.Year, start.Month, start.Day);
                        SimpleDate endDate = new SimpleDate(end.Year, end.Month, end.Day);
                        // Gregorian dates go through a Julian day number and then into the site's
                        // configured calendar, so the short date strings follow the regional
                        // calendar type.
                        int s_Julian = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref startDate);
                        int e_Julian = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref endDate);
                        JulianDayToLocal(dateOptions, ref startDate, s_Julian);
                        JulianDayToLocal(dateOptions, ref endDate, e_Julian);

                        calendarItem.ID = appointment.Id.UniqueId;
                        // Invariant culture keeps these strings parseable on the client whatever
                        // the server culture is.
                        calendarItem.StartDate = start.ToString(CultureInfo.InvariantCulture);
                        calendarItem.EndDate = end.ToString(CultureInfo.InvariantCulture);
                        calendarItem.StartShortDate = dateOptions.GetShortDateString(startDate);
                        calendarItem.EndShortDate = dateOptions.GetShortDateString(endDate);
                        calendarItem.StartTime = dateOptions.GetTimeStringFromPattern(start, RegionalSettings.Time24);
                        calendarItem.EndTime = dateOptions.GetTimeStringFromPattern(end, RegionalSettings.Time24);
                        calendarItem.IsAllDayEvent = appointment.IsAllDayEvent;
                        calendarItem.IsRecurrence = appointment.IsRecurring;
                        calendarItem.IsRecurrenceException = appointment.AppointmentType == AppointmentType.Exception;
                        calendarItem.CalendarType = 2;
                        calendarItem.CalendarAccessorId = Profile.ID.ToString();
                        if (calendarItem.IsAllDayEvent)
                        {
                            calendarItem.IsStartTimeDateOnly = true;
                            calendarItem.IsEndTimeDateOnly = true;
                        }
                        if (appointment.Sensitivity != Sensitivity.Private)
                        {
                            //full item
                            calendarItem.Title = appointment.Subject;
                            // Items read from another user's mailbox are read-only unless the
                            // mailbox name equals the login name.
                            calendarItem.ReadOnly = !string.IsNullOrEmpty(Profile.MailBox) && Profile.MailBox != Profile.UserName;
                            calendarItem.Location = appointment.Location;
                            calendarItem.Organizer = appointment.Organizer == null ? null : new MailAddressItem()
                            {
                                Address = FilterNoEmailString(appointment.Organizer.Address),
                                Name = appointment.Organizer.Name
                            };

                            // Attendee lists are set before BuildTooltipViewFields runs, because
                            // the attendee columns read them from calendarItem.
                            if (appointmentAttendees.Any(attendee => object.Equals(attendee.Id, appointment.Id)))
                            {
                                var attendeeAppointment = appointmentAttendees.FirstOrDefault(attendee => object.Equals(attendee.Id, appointment.Id));
                                calendarItem.RequiredAttendees = attendeeAppointment.RequiredAttendees != null && attendeeAppointment.RequiredAttendees.Count > 0 ?
                                    attendeeAppointment.RequiredAttendees.Select(attende => new MailAddressItem()
                                {
                                    Address = FilterNoEmailString(attende.Address),
                                    Name = attende.Name
                                }).ToList() : null;
                                calendarItem.OptionalAttendees = attendeeAppointment.OptionalAttendees != null && attendeeAppointment.OptionalAttendees.Count > 0 ? attendeeAppointment.OptionalAttendees.Select(attende => new MailAddressItem()
                                {
                                    Address = FilterNoEmailString(attende.Address),
                                    Name = attende.Name
                                }).ToList() : null;
                            }

                            // View fields shown in tooltips and filter fields used by conditions
                            // and style rules are built together for every item.
                            Dictionary<string, FilterFieldItem> filterFields = null;
                            calendarItem.ViewFields = this.BuildTooltipViewFields(appointment, calendarItem, start, end, ref recurringInfos, out filterFields);
                            calendarItem.FilterFields = filterFields;
                        }
                        else
                        {
                            // Private items show the busy text as title and keep ReadOnly true.
                            // The title, location and attendee fields are never copied to the
                            // item.
                            calendarItem.Title = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Busy);
                            Dictionary<string, FilterFieldItem> filterFields = null;
                            calendarItem.ViewFields = this.BuildTooltipViewFields(appointment, calendarItem, start, end, ref recurringInfos, out filterFields);
                            calendarItem.FilterFields = filterFields;

                            // For private items, the view fields the profile would show are
                            // masked: the title entry is replaced with the busy text and the other
                            // sensitive entries are removed. A field name that is not an
                            // EventColumn makes Enum.Parse throw, which skips the item.
                            foreach (string field in Profile.ViewFields)
                            {
                                switch ((EventColumn)Enum.Parse(typeof(EventColumn), field))
                                {
                                    case EventColumn.Subject:
                                        calendarItem.ViewFields[CalendarAccessorBase.ColumnNameTitle] = calendarItem.Title;
                                        break;
                                    case EventColumn.Location:
                                        calendarItem.ViewFields.Remove(CalendarAccessorBase.ColumnNameLocation);
                                        break;
                                    case EventColumn.Description:
                                        calendarItem.ViewFields.Remove(CalendarAccessorBase.ColumnNameDescription);
                                        break;
                                    case EventColumn.Organizer:
                                        calendarItem.ViewFields.Remove(CalendarAccessorBase.ColumnNameOrganizer);
                                        break;
                                    case EventColumn.RequiredAttendees:
                                        calendarItem.ViewFields.Remove(CalendarAccessorBase.ColumnNameRequiredAttendees);
                                        break;
                                    case EventColumn.OptionalAttendees:
                                        calendarItem.ViewFields.Remove(CalendarAccessorBase.ColumnNameOptionalAttendees);
                                        break;
                                }

                            }
                            calendarItem.ReadOnly = true;
                        }
                        calendarItems.Add(calendarItem);
                        // Colors are applied after FilterFields is assigned, because rule matching
                        // reads those fields.
                        this.ProcessCategoryColor(calendarItem);
                    }
                    catch (Exception ex)
                    {
                        ProjectGlobal.WriteTrace(ex);
                        continue;
                    }
                }
            }
            return calendarItems;
        }

        /// <summary>
        /// Keeps null, empty and anything containing "@"; any other value is replaced by an empty
        /// string, so only values that look like mail addresses reach mailto links.
        /// </summary>
        private string FilterNoEmailString(string address)
        {
            if (string.IsNullOrEmpty(address) || address.IndexOf("@") >= 0)
            {
                return address;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Builds two dictionaries from one pass over every EventColumn value. filterFields always
        /// gets an entry for each column, so filters and style rules can test columns that are not
        /// shown. The returned dictionary holds only columns listed in Profile.ViewFields,
        /// formatted and HTML-encoded for display. recurringInfos is the caller's per-call cache of
        /// series text.
        /// </summary>
        private Dictionary<string, string> BuildTooltipViewFields(Appointment appointment, CalendarItem calendarItem, DateTime start, DateTime end, ref Dictionary<string, string> recurringInfos, out Dictionary<string, FilterFieldItem> filterFields)
        {
            var result = new Dictionary<string, string>();
            filterFields = new Dictionary<string, FilterFieldItem>();
            FilterFieldItem fieldItem = null;
            // With no configured view fields, both dictionaries stay empty, so no style rule or
            // filter can match this item.
            if (this.Profile.ViewFields != null)
            {
                // All-day items are formatted and filtered as dates only; timed items keep their
                // times.
                SPDateFormat dateFormat = appointment.IsAllDayEvent ? SPDateFormat.DateOnly : SPDateFormat.DateTime;

                foreach (EventColumn column in Enum.GetValues(typeof(EventColumn)))
                {
                    // Each column has its own try block, so a failure in one column, such as an
                    // appointment with no loaded body, skips only that column.
                    try
                    {
                        fieldItem = new FilterFieldItem();
                        switch (column)
                        {
                            case EventColumn.Subject:
                                fieldItem.Name = ColumnNameTitle;
                                fieldItem.Value = appointment.Subject;
                                fieldItem.FieldType = FilterFieldType.Text;

                                // Dictionary.Add throws on duplicate keys. Each column name is
                                // added once per call, because filterFields is created new above.
                                filterFields.Add(ColumnNameTitle, fieldItem);

                                if (this.Profile.ViewFields.Contains("Subject"))
                                {
                                    result.Add(ColumnNameTitle, SPHttpUtility.HtmlEncode(appointment.Subject));
                                }
                                break;
                            case EventColumn.Start:
                                fieldItem.Name = ColumnNameStartTime;
                                fieldItem.FieldType = dateFormat == SPDateFormat.DateOnly ? FilterFieldType.AllDayEvent : FilterFieldType.DateTime;
                                fieldItem.Value = start;

                                filterFields.Add(ColumnNameStartTime, fieldItem);

                                if (this.Profile.ViewFields.Contains("Start"))
                                {
                                    result.Add(ColumnNameStartTime, CalendarUtility.FormatDate(this.Web, start, dateFormat, false));
                                }
                                break;
                            case EventColumn.End:
                                // end is a local copy, so the minute subtracted here affects only
                                // the End column's value and text.
                                if (appointment.IsAllDayEvent)
                                {
                                    end = end.AddMinutes(-1);
                                }
                                fieldItem.Name = ColumnNameEndTime;
                                fieldItem.FieldType = dateFormat == SPDateFormat.DateOnly ? FilterFieldType.AllDayEvent : FilterFieldType.DateTime;
                                fieldItem.Value = end;

                                filterFields.Add(ColumnNameEndTime, fieldItem);

                                if (this.Profile.ViewFields.Contains("End"))
                                {
                                    result.Add(ColumnNameEndTime, CalendarUtility.FormatDate(this.Web, end, dateFormat, false));
                                }
                                break;
                            case EventColumn.Location:
                                fieldItem.Name = ColumnNameLocation;
                                fieldItem.Value = appointment.Location;
                                fieldItem.FieldType = FilterFieldType.Text;

                                filterFields.Add(ColumnNameLocation, fieldItem);

                                if (this.Profile.ViewFields.Contains("Location"))
                                {
                                    result.Add(ColumnNameLocation, SPHttpUtility.HtmlEncode(appointment.Location));
                                }
                                break;
                            case EventColumn.Description:
                                fieldItem.Name = ColumnNameDescription;
                                // Body.Text is stored raw for filtering and HTML-encoded only for
                                // display.
                                fieldItem.Value = appointment.Body.Text;
                                fieldItem.FieldType = FilterFieldType.RichText;

                                filterFields.Add(ColumnNameDescription, fieldItem);

                                if (this.Profile.ViewFields.Contains("Description"))
                                {
                                    result.Add(ColumnNameDescription, SPHttpUtility.HtmlEncode(appointment.Body.Text));
                                }
                                break;
                            case EventColumn.AllDayEvent:
                                string isAllDay = appointment.IsAllDayEvent ? ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Yes) : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No);
                                fieldItem.Name = ColumnNameAllDayEvent;
                                fieldItem.Value = isAllDay;
                                fieldItem.FieldType = FilterFieldType.AllDayEvent;
                                fieldItem.IsAllDayEvent = appointment.IsAllDayEvent;

                                filterFields.Add(ColumnNameAllDayEvent, fieldItem);

                                if (this.Profile.ViewFields.Contains("AllDayEvent"))
                                {
                                    result.Add(ColumnNameAllDayEvent, isAllDay);
                                }

                                break;
                            case EventColumn.Organizer:
                                string organizer = "";
                                string organizerValue = "";
                                // Display text is a mailto link when the address contains "@": the
                                // name is the link text when present, otherwise the address
                                // itself. When there is only a name, it is shown encoded as plain
                                // text. The filter value is the plain name or address.
                                if (appointment.Organizer != null)
                                {
                                    if (!string.IsNullOrEmpty(appointment.Organizer.Address)
                                        && !string.IsNullOrEmpty(appointment.Organizer.Name)
                                        && appointment.Organizer.Address.IndexOf("@") > -1)
                                    {
                                        organizer = string.Format("<a href=\"mailto:{0}\">{1}</a>", SPEncode.HtmlEncode(appointment.Organizer.Address), SPEncode.HtmlEncode(appointment.Organizer.Name));
                                        organizerValue = appointment.Organizer.Name;
                                    }
                                    else if (!string.IsNullOrEmpty(appointment.Organizer.Address) && appointment.Organizer.Address.IndexOf("@") > -1)
                                    {
                                        organizer = string.Format("<a href=\"mailto:{0}\">{0}</a>", SPEncode.HtmlEncode(appointment.Organizer.Address));
                                        organizerValue = appointment.Organizer.Address;
                                    }
                                    else if (!string.IsNullOrEmpty(appointment.Organizer.Name))
                                    {
                                        organizer = SPEncode.HtmlEncode(appointment.Organizer.Name);
                                        organizerValue = appointment.Organizer.Name;
                                    }
                                }

                                if (this.Profile.ViewFields.Contains("Organizer"))
                                {
                                    result.Add(ColumnNameOrganizer, organizer);
                                }

                                fieldItem.Name = ColumnNameOrganizer;
                                fieldItem.Value = organizerValue;
                                fieldItem.FieldType = FilterFieldType.User;

                                filterFields.Add(ColumnNameOrganizer, fieldItem);
                                break;
                            case EventColumn.RequiredAttendees:
                                string requiredAttendeesFilterValue = "";
                                // Reads the attendee list set on calendarItem by
                                // BuildCalendarItems. For private items that list is null, so the
                                // output and the filter value are empty.
                                string requiredAttendees = GetMailAddressItemOutput(calendarItem.RequiredAttendees, out requiredAttendeesFilterValue);

                                fieldItem.Name = ColumnNameRequiredAttendees;
                                fieldItem.FieldType = FilterFieldType.User;
                                fieldItem.Value = requiredAttendeesFilterValue;

                                filterFields.Add(ColumnNameRequiredAttendees, fieldItem);

                                if (this.Profile.ViewFields.Contains("RequiredAttendees"))
                                {
                                    result.Add(ColumnNameRequiredAttendees, requiredAttendees);
                                }
                                break;
                            case EventColumn.OptionalAttendees:
                                string optionalAttendeesFilterValue = "";
                                string optionalAttendees = GetMailAddressItemOutput(calendarItem.OptionalAttendees, out optionalAttendeesFilterValue);

                                fieldItem.Name = ColumnNameOptionalAttendees;
                                fieldItem.FieldType = FilterFieldType.User;
                                fieldItem.Value = optionalAttendeesFilterValue;

                                filterFields.Add(ColumnNameOptionalAttendees, fieldItem);

                                if (this.Profile.ViewFields.Contains("OptionalAttendees"))
                                {
                                    result.Add(ColumnNameOptionalAttendees, optionalAttendees);
                                }
                                break;
                            case EventColumn.Recurrence:
                                string recurring = string.Empty;
                                // Occurrences look up their master first in the shared
                                // CacheManager, keyed by occurrence id, and only bind over EWS on
                                // a cache miss. The master's id then keys the per-call text cache.
                                if (appointment.IsRecurring)
                                {
                                    Appointment masterAppointment = null;
                                    if (appointment.AppointmentType != AppointmentType.RecurringMaster)
                                    {
                                        if (CacheManager.Contain(appointment.Id.UniqueId))
                                        {
                                            masterAppointment = CacheManager.Retrieval(appointment.Id.UniqueId) as Appointment;
                                        }
                                        else
                                        {
                                            masterAppointment = this.GetRecurringMasterAppointment(appointment.Id.UniqueId);
                                            CacheManager.Add(appointment.Id.UniqueId, masterAppointment);
                                        }
                                    }
                                    else
                                    {
                                        masterAppointment = appointment;
                                    }

                                    // If the master could not be bound, the recurrence column
                                    // keeps an empty string.
                                    if (masterAppointment != null)
                                    {
                                        if (recurringInfos.ContainsKey(masterAppointment.Id.UniqueId))
                                        {
                                            recurring = recurringInfos[masterAppointment.Id.UniqueId];
                                        }
                                        else
                                        {
                                            recurring = this.GetRecurrenceInfo(masterAppointment);
                                            recurringInfos.Add(masterAppointment.Id.UniqueId, recurring);
                                        }
                                    }
                                }
                                else
                                {
                                    recurring = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.No);
                                }

                                if (this.Profile.ViewFields.Contains("Recurrence"))
                                {
                                    result.Add(ColumnNameRecurrence, recurring);
                                }

                                fieldItem.Name = ColumnNameRecurrence;
                                fieldItem.Value = recurring;
                                fieldItem.FieldType = FilterFieldType.User;

                                filterFields.Add(ColumnNameRecurrence, fieldItem);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        ProjectGlobal.WriteTrace(ex);
                        continue;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Joins addresses into HTML separated by " ; ", using mailto links where an address
        /// exists. filterValue is overwritten for every non-empty item, so it ends as the last
        /// one's name or address. For A (name and address) followed by B (address only), it is B's
        /// address.
        /// </summary>
        private static string GetMailAddressItemOutput(IEnumerable<MailAddressItem> items, out string filterValue)
        {
            StringBuilder outputString = new StringBuilder();
            int index = 0;
            filterValue = "";
            if (items != null)
            {
                foreach (MailAddressItem item in items)
                {
                    if (index > 0)
                    {
                        outputString.Append(" ; ");
                    }

                    // Name and address give a link titled with the name; address only gives a link
                    // showing the address; name only gives encoded plain text; an item with
                    // neither adds nothing but still counts toward the separator.
                    if (!string.IsNullOrEmpty(item.Address) && !string.IsNullOrEmpty(item.Name))
                    {
                        outputString.AppendFormat("<a href=\"mailto:{0}\" title=\"{1}\">{1}</a>", SPEncode.HtmlEncode(item.Address), SPEncode.HtmlEncode(item.Name));
                        filterValue = item.Name;
                    }
                    else if (!string.IsNullOrEmpty(item.Address))
                    {
                        outputString.AppendFormat("<a href=\"mailto:{0}\" title=\"{0}\">{0}</a>", SPEncode.HtmlEncode(item.Address));
                        filterValue = item.Address;
                    }
                    else if (!string.IsNullOrEmpty(item.Name))
                    {
                        outputString.Append(SPEncode.HtmlEncode(item.Name));
                        filterValue = item.Name;
                    }

                    index++;
                }
            }
            return outputString.ToString();
        }

        /// <summary>
        /// Walks style rules from last to first and stops at the first match, so the highest-index
        /// matching rule wins. If rules 0 and 2 both match, rule 2's colors are used. With no
        /// match, the colors stay unset.
        /// </summary>
        private void ProcessCategoryColor(ICalendarItem calendarItem)
        {
            if (calendarItem != null)
            {
                for (int i = this.Profile.StyleRules.Count - 1; i >= 0; i--)
                {
                    var rule = this.Profile.StyleRules[i];
                    if (this.IsHitCategoryColor(calendarItem, rule.Condition))
                    {
                        calendarItem.ForegroundColor = rule.ForeColor;
                        calendarItem.BackgroundColor = rule.BackgroundColor;

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A condition matches only when its display name is a key in the item's filter fields.
        /// All-day fields compare the boolean flag, and every other type compares the stored value.
        /// </summary>
        private bool IsHitCategoryColor(ICalendarItem calendarItem, FilterCondition condition)
        {
            bool isHit = false;
            if (calendarItem.FilterFields.Keys.Contains(condition.DisplayName))
            {
                FilterFieldItem fieldItem = calendarItem.FilterFields[condition.DisplayName];
                if (fieldItem.FieldType == FilterFieldType.AllDayEvent)
                {
                    isHit = condition.IsValueMeet(fieldItem.IsAllDayEvent);
                }
                else
                {
                    isHit = condition.IsValueMeet(fieldItem.Value);
                }
            }
            return isHit;
        }

        /// <summary>
        /// Creates a simple appointment from the calendar's quick add path. All-day events get an
        /// end one day later, so an all-day event on day 5 ends at day 6. The new item is saved to
        /// the profile mailbox's calendar, or the account's own, without sending invitations. Any
        /// failure becomes AddFailedException carrying the original message.
        /// </summary>
        private void AddAppointment(string title, DateTime start, DateTime end, bool? isAllDay)
        {
            try
            {
                Appointment appointment = new Appointment(this.Service);
                appointment.Subject = title;
                if (isAllDay ?? false)
                {
                    end = end.AddDays(1);
                }
                appointment.Start = start;
                appointment.End = end;
                appointment.IsAllDayEvent = isAllDay ?? false;

                // This comparison relies on ExchangeVersion values being ordered by release. Only
                // servers at Exchange2007_SP1 or older get StartTimeZone set explicitly here.
                if (this.Version <= ExchangeVersion.Exchange2007_SP1)
                {
                    appointment.StartTimeZone = this.Service.TimeZone;
                }
                appointment.Save(string.IsNullOrEmpty(this.Profile.MailBox) ? new FolderId(WellKnownFolderName.Calendar) : new FolderId(WellKnownFolderName.Calendar, this.Profile.MailBox), SendInvitationsMode.SendToNone);
            }
            catch (Exception ex)
            {
                throw new AddFailedException(string.Format(AddEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Creates an appointment with location, body and optional recurrence. For all-day events
        /// with a recurrence, Start and End are not set here; the timing comes from the recurrence
        /// pattern. Failures become AddFailedException.
        /// </summary>
        public void AddAppointment(string title, DateTime start, DateTime end, string location, string description, bool? isAllDay, Recurrence recurrence)
        {
            try
            {
                Appointment appointment = new Appointment(this.Service);
                appointment.Subject = title;
                appointment.Location = location;
                appointment.Body = description;
                appointment.IsAllDayEvent = isAllDay ?? false;
                appointment.Recurrence = recurrence;
                if (appointment.IsAllDayEvent)
                {
                    end = end.AddDays(1);
                    if (recurrence == null)
                    {
                        appointment.Start = start;
                        appointment.End = end;
                    }
                }
                else
                {
                    appointment.Start = start;
                    appointment.End = end;
                }
                if (this.Version <= ExchangeVersion.Exchange2007_SP1)
                {
                    appointment.StartTimeZone = this.Service.TimeZone;
                }
                appointment.Save(string.IsNullOrEmpty(this.Profile.MailBox) ? new FolderId(WellKnownFolderName.Calendar) : new FolderId(WellKnownFolderName.Calendar, this.Profile.MailBox), SendInvitationsMode.SendToNone);
            }
            catch (Exception ex)
            {
                throw new AddFailedException(string.Format(AddEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Updates subject and times of an existing appointment. A missing id surfaces as
        /// EventException; other failures become UpdateFailedException. An empty title leaves the
        /// current subject unchanged.
        /// </summary>
        private void UpdateAppointment(string id, string title, DateTime startTime, DateTime endTime, bool? isAllDay)
        {
            try
            {
                Appointment appointment = this.GetAppointmentById(id);
                if (appointment != null)
                {
                    DateTime startDate = startTime;
                    DateTime endDate = endTime;
                    // All-day updates snap to whole days: start moves to its midnight and end to
                    // the midnight after the end day. An end of 14:00 on day 7 becomes 00:00 on
                    // day 8.
                    if (isAllDay ?? false)
                    {
                        startDate = startDate.Date;
                        endDate = endTime.AddDays(1).Date;
                    }
                    if (!string.IsNullOrEmpty(title))
                    {
                        appointment.Subject = title;
                    }

                    appointment.Start = startDate;
                    appointment.End = endDate;
                    appointment.IsAllDayEvent = isAllDay ?? false;
                    // Start and end are interpreted in the service time zone. EndTimeZone is only
                    // set on versions newer than Exchange2007_SP1.
                    appointment.StartTimeZone = this.Service.TimeZone;
                    if (this.Version > ExchangeVersion.Exchange2007_SP1)
                    {
                        appointment.EndTimeZone = this.Service.TimeZone;
                    }

                    // AlwaysOverwrite replaces the server's values even when the item changed
                    // since it was bound. No update notices are sent to attendees.
                    appointment.Update(ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
                }
            }
            catch (EventException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new UpdateFailedException(string.Format(UpdateEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Full update used by the edit form. Unlike the short overload, it always overwrites
        /// subject, location and body, even with empty values. It replaces the recurrence only when
        /// one is supplied.
        /// </summary>
        public void UpdateAppointment(string id, string title, DateTime startTime, DateTime endTime, string location, string description, bool? isAllDay, Recurrence recurrence)
        {
            try
            {
                Appointment appointment = this.GetAppointmentById(id);
                if (appointment != null)
                {
                    DateTime startDate = startTime;
                    DateTime endDate = endTime;
                    if (isAllDay ?? false)
                    {
                        startDate = startDate.Date;
                        endDate = endTime.AddDays(1).Date;
                    }

                    appointment.Subject = title;
                    appointment.Start = startDate;
                    appointment.End = endDate;
                    appointment.Location = location;
                    appointment.Body = description;
                    appointment.IsAllDayEvent = isAllDay ?? false;
                    appointment.StartTimeZone = this.Service.TimeZone;
                    if (recurrence != null)
                    {
                        appointment.Recurrence = recurrence;
                    }
                    if (this.Version > ExchangeVersion.Exchange2007_SP1)
                    {
                        appointment.EndTimeZone = this.Service.TimeZone;
                    }

                    appointment.Update(ConflictResolutionMode.AlwaysOverwrite, SendInvitationsOrCancellationsMode.SendToNone);
                }
            }
            catch (EventException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new UpdateFailedException(string.Format(UpdateEventFailedMessageFormat, ex.Message));
            }
        }

        /// <summary>
        /// Maps the product's version setting to the EWS request version. Any value not listed,
        /// ExchangeOnline included, falls back to Exchange2013.
        /// </summary>
        internal static ExchangeVersion GetExchangeVersion(Model.ExchangeVersion version)
        {
            ExchangeVersion targetVersion = ExchangeVersion.Exchange2013;
            switch (version)
            {
                case Model.ExchangeVersion.Exchange2007SP1:
                    targetVersion = ExchangeVersion.Exchange2007_SP1;
                    break;
                case Model.ExchangeVersion.Exchange2010:
                    targetVersion = ExchangeVersion.Exchange2010;
                    break;
                case Model.ExchangeVersion.Exchange2010SP1:
                    targetVersion = ExchangeVersion.Exchange2010_SP1;
                    break;
                case Model.ExchangeVersion.Exchange2010SP2:
                    targetVersion = ExchangeVersion.Exchange2010_SP2;
                    break;
                case Model.ExchangeVersion.Exchange2013:
                    targetVersion = ExchangeVersion.Exchange2013;
                    break;
            }
            return targetVersion;
        }

        /// <summary>
        /// Linear search of the system time zones for an exact display name match; returns UTC when
        /// none matches.
        /// </summary>
        internal static TimeZoneInfo GetTimeZoneInfoByDisplayName(string timeZoneDispName)
        {
            TimeZoneInfo timeZoneInfo = TimeZoneInfo.Utc;
            foreach (var systemTimeZone in TimeZoneInfo.GetSystemTimeZones())
            {
                if (systemTimeZone.DisplayName == timeZoneDispName)
                {
                    timeZoneInfo = systemTimeZone;
                    break;
                }
            }
            return timeZoneInfo;
        }

        /// <summary>
        /// Accepts a server certificate only when the chain and name checks reported no errors.
        /// </summary>
        internal static bool CertificateValidationCallBack(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Binds an appointment by EWS id and turns every failure into EventException. A service
        /// response error, such as an unknown id, gets the does-not-exist message; other errors
        /// keep their own message. Delete and update paths let EventException through unchanged.
        /// </summary>
        private Appointment GetAppointmentById(string id)
        {
            Appointment appointment = null;
            try
            {
                appointment = Appointment.Bind(this.Service, new ItemId(id));
            }
            catch (ServiceResponseException ex)
            {
                ProjectGlobal.WriteTrace(ex);
                throw new EventException(EventDoesNotExistMessage);
            }
            catch (Exception ex)
            {
                throw new EventException(ex.Message);
            }

            return appointment;
        }

        /// <summary>
        /// Returns the localized month name from resources, or an empty string for a value not
        /// listed.
        /// </summary>
        private string GetMonth(Month month)
        {
            string getMonth = string.Empty;
            switch (month)
            {
                case Month.April:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.April);
                    break;
                case Month.August:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.August);
                    break;
                case Month.December:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.December);
                    break;
                case Month.February:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.February);
                    break;
                case Month.January:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.January);
                    break;
                case Month.July:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.July);
                    break;
                case Month.June:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.June);
                    break;
                case Month.March:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.March);
                    break;
                case Month.May:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.May);
                    break;
                case Month.November:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.November);
                    break;
                case Month.October:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.October);
                    break;
                case Month.September:
                    getMonth = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.September);
                    break;
            }
            return getMonth;
        }

        /// <summary>
        /// Returns localized text for a relative-pattern day kind: a single weekday, or the day,
        /// weekday or weekend-day groupings. Unlisted values give an empty string.
        /// </summary>
        private string GetDayOfTheWeek(DayOfTheWeek dayOfTheWeek)
        {
            string getDayOfTheWeek = string.Empty;
            switch (dayOfTheWeek)
            {
                case DayOfTheWeek.Day:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Day);
                    break;
                case DayOfTheWeek.Monday:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Monday);
                    break;
                case DayOfTheWeek.Tuesday:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Tuesday);
                    break;
                case DayOfTheWeek.Wednesday:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Wednesday);
                    break;
                case DayOfTheWeek.Thursday:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Thursday);
                    break;
                case DayOfTheWeek.Friday:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Friday);
                    break;
                case DayOfTheWeek.Saturday:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Saturday);
                    break;
                case DayOfTheWeek.Sunday:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Sunday);
                    break;
                case DayOfTheWeek.Weekday:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Weekday);
                    break;
                case DayOfTheWeek.WeekendDay:
                    getDayOfTheWeek = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.WeekendDay);
                    break;
            }
            return getDayOfTheWeek;
        }

        /// <summary>
        /// Returns the localized ordinal (first to fourth, or last) for relative recurrence
        /// patterns, or an empty string for any other value.
        /// </summary>
        private string GetDayOfTheWeekIndex(DayOfTheWeekIndex dayOfTheWeekIndex)
        {
            string getDayOfTheWeekIndex = string.Empty;
            switch (dayOfTheWeekIndex)
            {
                case DayOfTheWeekIndex.First:
                    getDayOfTheWeekIndex = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalFirst);
                    break;
                case DayOfTheWeekIndex.Fourth:
                    getDayOfTheWeekIndex = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalFourth);
                    break;
                case DayOfTheWeekIndex.Last:
                    getDayOfTheWeekIndex = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalLast);
                    break;
                case DayOfTheWeekIndex.Second:
                    getDayOfTheWeekIndex = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalSecond);
                    break;
                case DayOfTheWeekIndex.Third:
                    getDayOfTheWeekIndex = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.OrdinalThird);
                    break;
            }
            return getDayOfTheWeekIndex;
        }
    }
}
