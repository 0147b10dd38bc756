/*
 * Static helpers for a SharePoint calendar web part. They render calendar views, date pickers and
 * navigator labels as HTML strings, and convert dates between the site's calendar system and
 * Gregorian through Julian day numbers. They also decode recurrence-style event ids and forward
 * event add, update, get and delete calls to accessors built by CalendarAccessorManager. Other
 * helpers load and save the web part's XML profile, check permissions and read filter cookies. The
 * usual rendering path is GetRegionalSettings, then CreateDateOptions, then GenerateTable,
 * GenerateDatePicker or GenerateCalendarNavigatorInfo. The class keeps no mutable state, but many
 * members read SPContext.Current and so need a SharePoint request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using Google.Apis.CalendarV3.Data;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration.Claims;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.Calendar.DataAccess;
using ElriFen.Calendar.Model;
using ElriFen.Calendar.WebControls;
using ElriFen.Common.Xml;
using ElriFen.SharePoint;
using ElriFen.SharePoint.Security;

namespace ElriFen.Calendar
{
    internal static class CalendarUtility
    {
        /// <summary>
        /// CSS class handed to both date picker overloads so the renderer marks the selected day
        /// with it.
        /// </summary>
        private const string CssSelectedDay = "ms-picker-dayselected";

        /// <summary>
        /// Builds the grid for the Day, Week or Month view with the matching renderer and returns
        /// the markup the renderer writes into a StringBuilder. Agenda views are handled by the
        /// overload below, which calls back into this one for all other view types.
        /// </summary>
        internal static string GenerateTable(SPRegionalSettings settings, DateOptions dateOptions, CalendarViewType viewType, SimpleDate selectedDate)
        {
            CalendarRenderer renderer = null;
            switch (viewType)
            {
                case CalendarViewType.Day:
                    // The regional settings store the work day start and end as minutes from
                    // midnight, so they are divided by 60 with integer division. For example, a
                    // start of 510 minutes becomes hour 8, and the half hour is dropped.
                    renderer = new DailyCalendarRenderer(dateOptions, (SPCalendarType)settings.AlternateCalendarType, selectedDate)
                    {
                        Time24 = settings.Time24,
                        WorkDayStartHour = settings.WorkDayStartHour / 60,
                        WorkDayEndHour = settings.WorkDayEndHour / 60
                    };
                    break;
                case CalendarViewType.Week:
                    renderer = new WeeklyCalendarRenderer(dateOptions, (SPCalendarType)settings.AlternateCalendarType, selectedDate)
                    {
                        Time24 = settings.Time24,
                        WorkDayStartHour = settings.WorkDayStartHour / 60,
                        WorkDayEndHour = settings.WorkDayEndHour / 60
                    };
                    break;
                case CalendarViewType.Month:
                    // The month renderer takes only the date options, the alternate calendar type
                    // and the selected date. It gets no time or work-hour settings because the
                    // month grid shows no hours.
                    renderer = new MonthlyCalendarRenderer(dateOptions, (SPCalendarType)settings.AlternateCalendarType, selectedDate);
                    break;
            }
            // Webs with a UI version below 4 get the older markup through the V3UI flag. The flag
            // is set after construction and before Render, so the renderer sees it when it writes.
            if (SPContext.Current.Web.UIVersion < 4)
            {
                renderer.V3UI = true;
            }
            StringBuilder stringBuilder = new StringBuilder();
            renderer.Render(stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// The agenda view types need the event list, the profile and the calendar id, so they get
        /// their own renderer here. Every other view type falls through to the simpler overload,
        /// which ignores those three arguments.
        /// </summary>
        internal static string GenerateTable(SPRegionalSettings settings, DateOptions dateOptions, CalendarViewType viewType, SimpleDate selectedDate, IList<ICalendarItem> eventItems, CalendarProfile profile, string calendarId)
        {
            if (viewType == CalendarViewType.Agenda
                || viewType == CalendarViewType.AgendaWeek
                || viewType == CalendarViewType.AgendaDay)
            {
                AgendaCalendarRenderer renderer = new AgendaCalendarRenderer(dateOptions, (SPCalendarType)settings.AlternateCalendarType, selectedDate, eventItems, profile, calendarId);
                if (SPContext.Current.Web.UIVersion < 4)
                {
                    renderer.V3UI = true;
                }

                StringBuilder stringBuilder = new StringBuilder();
                renderer.Render(stringBuilder);
                return stringBuilder.ToString();
            }
            else
            {
                return GenerateTable(settings, dateOptions, viewType, selectedDate);
            }
        }

        /// <summary>
        /// Packs regional settings into the string-based DateOptions. Locale, first day of week and
        /// Hijri adjustment are written with the invariant culture so the digits do not depend on
        /// the thread culture. Work days become a 7-character bit string, and the time zone becomes
        /// its offset from SPUtility.GetTimeSpanFromTimeZone as text.
        /// </summary>
        internal static DateOptions CreateDateOptions(SPRegionalSettings settings, SPCalendarType calendarType, string selectedDate)
        {
            return new DateOptions(settings.LocaleId.ToString(CultureInfo.InvariantCulture)
                                  , calendarType
                                  , BitsToString(settings.WorkDays, 7)
                                  , settings.FirstDayOfWeek.ToString(CultureInfo.InvariantCulture)
                                  , settings.AdjustHijriDays.ToString(CultureInfo.InvariantCulture)
                                  , SPUtility.GetTimeSpanFromTimeZone(settings.TimeZone).ToString()
                                  , selectedDate);
        }

        /// <summary>
        /// Prefers the current user's personal regional settings, then falls back to the web's
        /// settings when the user has none. SPContext is used only when no web is passed, so a null
        /// web needs a live SharePoint request.
        /// </summary>
        internal static SPRegionalSettings GetRegionalSettings(SPWeb web)
        {
            SPRegionalSettings regionalSettings = null;
            if (web != null)
            {
                if (web.CurrentUser != null)
                {
                    regionalSettings = web.CurrentUser.RegionalSettings;
                }
                if (regionalSettings == null)
                {
                    regionalSettings = web.RegionalSettings;
                }
            }
            else
            {
                regionalSettings = SPContext.Current.RegionalSettings;
            }
            return regionalSettings;
        }

        /// <summary>
        /// Parses the text with the current culture as a Gregorian date, keeping only year, month
        /// and day. For other calendar types it maps the date to a Julian day number and back into
        /// the target calendar, applying the Hijri adjustment. Text that cannot be parsed makes
        /// DateTime.Parse throw.
        /// </summary>
        internal static SimpleDate ConvertToSimpleDate(string seletectDateInfo, DateOptions dateOptions)
        {
            DateTime dateTime = DateTime.Parse(seletectDateInfo, CultureInfo.CurrentCulture);
            SimpleDate sdate = new SimpleDate(dateTime.Year, dateTime.Month, dateTime.Day);
            if (dateOptions.CalendarType != SPCalendarType.Gregorian)
            {
                // SimpleDate is passed by ref. The first call reads it as a Gregorian date, and
                // the second call overwrites it in place with the date in the target calendar.
                int days = SPIntlCal.LocalToJulianDay(SPCalendarType.Gregorian, ref sdate);
                SPIntlCal.JulianDayToLocal(dateOptions.CalendarType, days, ref sdate, dateOptions.HijriAdjustment, days);
            }
            return sdate;
        }

        /// <summary>
        /// Renders a date picker without a fixed id or selection. Only the Month view uses the
        /// month picker; every other view gets the day picker.
        /// </summary>
        internal static string GenerateDatePicker(CalendarViewType viewType, DateOptions dateOptions, SPRegionalSettings settings)
        {
            DatePickerRenderer picker = viewType == CalendarViewType.Month ? new MonthPickerRenderer() : new DatePickerRenderer();
            // Both offsets are 0, so the range runs from the current month to the current month.
            picker.StartMonthOffset = 0;
            picker.EndMonthOffset = 0;
            // The picker language follows the thread's UI culture, while the dates themselves
            // follow the regional settings held in DateOptions.
            picker.LangId = Thread.CurrentThread.CurrentUICulture.LCID;
            picker.DateTimeOptions = dateOptions;
            picker.FirstWeekOfYear = settings.FirstWeekOfYear;
            picker.ShowWeekNumber = settings.ShowWeeks;
            //For calendar webpart, does not need to attach the postback script to the date
            picker.SuppressPostbackScript = true;
            picker.SelectedDayStyle = CssSelectedDay;
            StringBuilder stringBuilder = new StringBuilder();
            picker.RenderAsHtml(stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Like the overload above, but the picker gets an id, the view type and the selected date,
        /// both parsed and as raw text. Agenda joins Month in using the month picker, while
        /// AgendaWeek and AgendaDay use the day picker.
        /// </summary>
        internal static string GenerateDatePicker(string datePickerId, CalendarViewType viewType, string selectedDateString, DateOptions dateOptions, SPRegionalSettings settings)
        {
            // Parsing happens first, so a selected date string that cannot be read throws before
            // any picker is built.
            SimpleDate selectedDate = ConvertToSimpleDate(selectedDateString, dateOptions);
            DatePickerRenderer picker =
                viewType == CalendarViewType.Month || viewType == CalendarViewType.Agenda
                ? new MonthPickerRenderer(datePickerId,
                    viewType,
                    selectedDate,
                    selectedDateString)
                : new DatePickerRenderer(datePickerId,
                    viewType,
                    selectedDate,
                    selectedDateString);
            picker.StartMonthOffset = 0;
            picker.EndMonthOffset = 0;
            picker.LangId = Thread.CurrentThread.CurrentUICulture.LCID;
            picker.DateTimeOptions = dateOptions;
            picker.FirstWeekOfYear = settings.FirstWeekOfYear;
            picker.ShowWeekNumber = settings.ShowWeeks;
            //For calendar webpart, does not need to attach the postback script to the date
            picker.SuppressPostbackScript = true;
            picker.SelectedDayStyle = CssSelectedDay;
            StringBuilder stringBuilder = new StringBuilder();
            picker.RenderAsHtml(stringBuilder);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Returns the previous-period date, the next-period date and the header text, in that
        /// order, so callers must read the array by position. The alternate calendar options are
        /// built only when the alternate calendar differs from the main one.
        /// </summary>
        internal static string[] GenerateCalendarNavigatorInfo(SPRegionalSettings regionalSettings
            , DateOptions dateOptions, CalendarViewType viewType, string selectedDate)
        {
            DateOptions alternateDateOptions = null;
            SPCalendarType alternativeCalendarType = SPCalendarType.None;

            // When the two calendar types are equal, the alternate options stay null and the
            // alternate type stays None, so no second calendar line is requested.
            if (regionalSettings.AlternateCalendarType != regionalSettings.CalendarType)
            {
                alternativeCalendarType = (SPCalendarType)regionalSettings.AlternateCalendarType;
                alternateDateOptions = CreateDateOptions(regionalSettings, (SPCalendarType)regionalSettings.AlternateCalendarType, selectedDate);
            }
            CalendarNavigationProperty navigateProperty
                = new CalendarNavigationProperty(regionalSettings, dateOptions, alternateDateOptions
                , dateOptions.CalendarType, alternativeCalendarType, SPResource.GetString("DirectionDirValue"), viewType, selectedDate);

            return new string[] { navigateProperty.PreviousDate, navigateProperty.NextDate, navigateProperty.HeaderDate };
        }

        #region Generate DateOptions

        /// <summary>
        /// Turns the low len bits of a number into a text of '0' and '1' characters, with the
        /// highest of those bits first. For example, 62 with len 7 gives "0111110": bit 0 is 0 and
        /// ends up rightmost, bits 1 to 5 are 1, and bit 6 is 0. Bits at position len and above are
        /// ignored.
        /// </summary>
        internal static string BitsToString(short bits, int len)
        {
            string bitString = string.Empty;
            for (int i = 0; i < len; i++)
            {
                // Each new bit is prepended, which is why bit 0 ends up as the last character.
                bitString = (bits >> i & 1) > 0 ? "1" + bitString : "0" + bitString;
            }
            return bitString;
        }

        #endregion Generate DateOptions

        #region IsEastAsiaCalendar

        /// <summary>
        /// Reads the calendar type and locale from the current SharePoint context and applies the
        /// same rule as the overload below.
        /// </summary>
        internal static bool IsEastAsiaCalendar()
        {
            SPRegionalSettings regionalSettings = SPContext.Current.RegionalSettings;
            SPCalendarType calender = (SPCalendarType)regionalSettings.CalendarType;
            int localeId = (int)regionalSettings.LocaleId;
            // The Japan, Taiwan and Korea calendar types count as East Asian whatever the locale.
            // A Gregorian calendar counts only for the seven listed locale ids, and any other
            // calendar type returns false.
            if (calender != SPCalendarType.Japan && calender != SPCalendarType.Taiwan && calender != SPCalendarType.Korea)
            {
                if (calender != SPCalendarType.Gregorian)
                {
                    return false;
                }
                if (localeId != 1041 && localeId != 1042 && localeId != 1028 && localeId != 2052 && localeId != 4100 && localeId != 5124 && localeId != 3076)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same decision as the context-based overload, but with the calendar type and locale
        /// supplied by the caller. This makes it usable outside a request, and both copies must
        /// change together.
        /// </summary>
        internal static bool IsEastAsiaCalendar(SPCalendarType calendarType, int localeId)
        {
            if (calendarType != SPCalendarType.Japan && calendarType != SPCalendarType.Taiwan && calendarType != SPCalendarType.Korea)
            {
                if (calendarType != SPCalendarType.Gregorian)
                {
                    return false;
                }
                if (localeId != 1041 && localeId != 1042 && localeId != 1028 && localeId != 2052 && localeId != 4100 && localeId != 5124 && localeId != 3076)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion IsEastAsiaCalendar

        /// <summary>
        /// Converts a date from the site's calendar type, taken from the current context rather
        /// than from any DateOptions, to Gregorian. It then formats the result as yyyy-MM-dd with
        /// zero padding, so year 987, month 3, day 5 becomes "0987-03-05".
        /// </summary>
        internal static string GetISO8601DateString(SimpleDate simpleDate)
        {
            SPRegionalSettings regionalSettings = SPContext.Current.RegionalSettings;
            SPCalendarType calendarType = (SPCalendarType)regionalSettings.CalendarType;
            if (calendarType != SPCalendarType.Gregorian)
            {
                // The round trip through a Julian day number converts between calendar systems.
                // The simpleDate parameter is a local copy that is overwritten in place.
                int julianDay = SPIntlCal.LocalToJulianDay(calendarType, ref simpleDate);
                SPIntlCal.JulianDayToLocal(SPCalendarType.Gregorian, julianDay, ref simpleDate, regionalSettings.AdjustHijriDays);
            }
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(simpleDate.Year.ToString("0000", CultureInfo.InvariantCulture));
            stringBuilder.Append('-');
            stringBuilder.Append(simpleDate.Month.ToString("00", CultureInfo.InvariantCulture));
            stringBuilder.Append('-');
            stringBuilder.Append(simpleDate.Day.ToString("00", CultureInfo.InvariantCulture));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Drops the time part of the date and, for non-Gregorian calendar types, reads its year,
        /// month and day as a date in that calendar and converts them to Gregorian.
        /// </summary>
        internal static DateTime ToGregorianDate(DateTime date, DateOptions dateOptions)
        {
            // This time-stripped copy is also the fallback result. If the conversion throws, the
            // error is traced and the caller gets the unconverted date instead of an exception.
            DateTime result = new DateTime(date.Year, date.Month, date.Day);
            if (SPCalendarType.Gregorian != dateOptions.CalendarType)
            {
                try
                {
                    SimpleDate simpleDate = new SimpleDate(date.Year, date.Month, date.Day);
                    int days = SPIntlCal.LocalToJulianDay(dateOptions.CalendarType, ref simpleDate);
                    SimpleDate simpleGregorianDate = new SimpleDate();
                    SPIntlCal.JulianDayToLocal(SPCalendarType.Gregorian, days, ref simpleGregorianDate);
                    result = new DateTime(simpleGregorianDate.Year, simpleGregorianDate.Month, simpleGregorianDate.Day);
                }
                catch (Exception ex)
                {
                    ProjectGlobal.WriteTrace(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the invariant culture so the result is always a Gregorian yyyy-MM-dd string,
        /// whatever the thread culture.
        /// </summary>
        internal static string ToGregorianDateString(DateTime date, DateOptions dateOptions)
        {
            return ToGregorianDate(date, dateOptions).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Recognises ids made of digits, one character, a 0, one character and a UTC timestamp in
        /// the form yyyy-MM-ddTHH:mm:ssZ. Because the regex dots match any character, the
        /// separators are not limited to periods. Pure numeric ids are rejected first.
        /// </summary>
        internal static bool IsRecurrenceInstanceID(string itemId)
        {
            if (IsNumber(itemId))
            {
                return false;
            }
            return SPUtility.IsValidStringInput(@"^\d+.0.\d\d\d\d-\d\d-\d\dT\d\d:\d\d:\d\dZ$", itemId);
        }

        /// <summary>
        /// Recognises ids made of digits, one character, a 1, one character and more digits, such
        /// as "5.1.12". Pure numeric ids are rejected first.
        /// </summary>
        internal static bool IsRecurrenceExceptionID(string itemId)
        {
            if (IsNumber(itemId))
            {
                return false;
            }
            return SPUtility.IsValidStringInput(@"^\d+.1.\d+$", itemId);
        }

        /// <summary>
        /// Returns false for null or empty text. char.IsNumber accepts any Unicode numeric
        /// character, not only 0 to 9, so the check is wider than an ASCII digit test.
        /// </summary>
        internal static bool IsNumber(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            for (int i = 0; i < s.Length; i++)
            {
                if (!char.IsNumber(s[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Shortcut that asks for the plain item id.
        /// </summary>
        internal static string GetEventID(string eventId)
        {
            return GetEventID(eventId, EventIdType.ItemId);
        }

        /// <summary>
        /// Picks out one part of an event id according to the requested kind. For the exception id
        /// "5.1.12", ItemId and RecurrenceInstanceId give "5", and MasterSeriesId gives "12". For
        /// an instance id that starts with "7.0.", ItemId and MasterSeriesId give "7", and
        /// RecurrenceInstanceId returns the whole id. A plain number is returned as is for ItemId
        /// and MasterSeriesId, but gives null for RecurrenceInstanceId. Any id of an unrecognised
        /// form gives null for every kind.
        /// </summary>
        internal static string GetEventID(string eventId, EventIdType typeId)
        {
            string newEventId = null;
            if ((typeId == EventIdType.ItemId || typeId == EventIdType.MasterSeriesId) && IsNumber(eventId))
            {
                newEventId = eventId;
            }
            else
            {
                bool isRecurrenceInstance = false;
                bool isRecurrenceException = false;
                // The instance check runs first. The exception pattern is tried only when the
                // instance pattern fails.
                if (IsRecurrenceInstanceID(eventId))
                {
                    DateTime occuranceTime = SPUtility.CreateDateTimeFromISO8601DateTimeString(eventId.Substring(eventId.LastIndexOf('.') + 1));
                    isRecurrenceInstance = true;
                }
                else
                {
                    isRecurrenceException = IsRecurrenceExceptionID(eventId);
                }
                switch (typeId)
                {
                    case EventIdType.ItemId:
                        if (isRecurrenceInstance || isRecurrenceException)
                        {
                            // Everything before the first dot is the leading number of the id.
                            newEventId = eventId.Substring(0, eventId.IndexOf('.'));
                        }
                        break;

                    case EventIdType.RecurrenceInstanceId:
                        if (isRecurrenceInstance)
                        {
                            newEventId = eventId;
                        }
                        else if (isRecurrenceException)
                        {
                            newEventId = eventId.Substring(0, eventId.IndexOf('.'));
                        }
                        break;

                    case EventIdType.MasterSeriesId:
                        if (isRecurrenceInstance)
                        {
                            newEventId = eventId.Substring(0, eventId.IndexOf('.'));
                        }
                        else if (isRecurrenceException)
                        {
                            // For an exception id, the master series id is the text after the last
                            // dot.
                            newEventId = eventId.Substring(eventId.LastIndexOf('.') + 1);
                        }
                        break;
                }
            }
            return newEventId;
        }

        /// <summary>
        /// Builds an accessor for the profile through a new CalendarAccessorManager and fetches the
        /// event with the given id from it.
        /// </summary>
        internal static ICalendarItem GetEvent(CalendarAccessorProfileBase accessorProfile, string id)
        {
            return CalendarAccessorManager.Create().CreateAccessor(accessorProfile).GetEvent(id);
        }

        /// <summary>
        /// Finds the first profile whose ID, as a string, equals accessorId. If none matches, a
        /// null profile is passed on to the overload below.
        /// </summary>
        internal static bool AddEvent(List<CalendarAccessorProfileBase> accessorProfiles, string accessorId
            , string title, DateTime startTime, DateTime endTime, bool isAllDay)
        {
            ICalendarAccessorProfile accessorProfile = null;
            foreach (CalendarAccessorProfileBase profile in accessorProfiles)
            {
                if (profile.ID.ToString() == accessorId)
                {
                    accessorProfile = profile;
                    break;
                }
            }
            return AddEvent(accessorProfile, title, startTime, endTime, isAllDay);
        }

        /// <summary>
        /// Adding goes through the same AddOrUpdateEvent call as updating, with an empty id in
        /// place of an existing one.
        /// </summary>
        internal static bool AddEvent(ICalendarAccessorProfile accessorProfile, string title, DateTime startTime, DateTime endTime, bool isAllDay)
        {
            return CalendarAccessorManager.Create().CreateAccessor(accessorProfile)
                .AddOrUpdateEvent(string.Empty, title, startTime, endTime, isAllDay);
        }

        /// <summary>
        /// Looks up the profile by ID with the same first-match search as AddEvent, then updates
        /// the event's time span and all-day flag.
        /// </summary>
        internal static bool UpdateEvent(List<CalendarAccessorProfileBase> accessorProfiles
            , string accessorId, string id, DateTime startTime, DateTime endTime, bool isAllDayEvent)
        {
            ICalendarAccessorProfile accessorProfile = null;
            foreach (CalendarAccessorProfileBase profile in accessorProfiles)
            {
                if (profile.ID.ToString() == accessorId)
                {
                    accessorProfile = profile;
                    break;
                }
            }
            return UpdateEvent(accessorProfile, id, startTime, endTime, isAllDayEvent);
        }

        /// <summary>
        /// Passes a null title to the full overload, so only the times and the all-day flag are
        /// supplied for the change.
        /// </summary>
        internal static bool UpdateEvent(ICalendarAccessorProfile accessorProfile, string id
            , DateTime startTime, DateTime endTime, bool isAllDayEvent)
        {
            return UpdateEvent(accessorProfile, id, null, startTime, endTime, isAllDayEvent);
        }

        /// <summary>
        /// Calls AddOrUpdateEvent with the existing id, unlike AddEvent, which passes an empty one.
        /// </summary>
        internal static bool UpdateEvent(ICalendarAccessorProfile accessorProfile, string id
            , string title, DateTime startTime, DateTime endTime, bool isAllDayEvent)
        {
            return CalendarAccessorManager.Create().CreateAccessor(accessorProfile)
                .AddOrUpdateEvent(id, title, startTime, endTime, isAllDayEvent);
        }

        /// <summary>
        /// Looks up the profile by ID with the same first-match search as AddEvent and deletes the
        /// event through that accessor.
        /// </summary>
        internal static bool DeleteEvent(List<CalendarAccessorProfileBase> accessorProfiles
            , string accessorId, string eventId)
        {
            ICalendarAccessorProfile accessorProfile = null;
            foreach (CalendarAccessorProfileBase profile in accessorProfiles)
            {
                if (profile.ID.ToString() == accessorId)
                {
                    accessorProfile = profile;
                    break;
                }
            }
            return DeleteEvent(accessorProfile, eventId);
        }

        internal static bool DeleteEvent(ICalendarAccessorProfile accessorProfile, string eventId)
        {
            return CalendarAccessorManager.Create().CreateAccessor(accessorProfile)
                .DeleteEvent(eventId);
        }

        /// <summary>
        /// The accessor built for the Exchange profile is cast to ExchangeAccessor to reach its
        /// overload with location, description, a nullable all-day flag and an EWS Recurrence. An
        /// empty id asks for a new item.
        /// </summary>
        internal static bool AddExchangeEvent(ExchangeAccessorProfile profile, string title
            , DateTime startTime, DateTime endTime, string location, string description
            , bool? isAllDay, Recurrence recurrence)
        {
            return (CalendarAccessorManager.Create().CreateAccessor(profile) as ExchangeAccessor)
                .AddOrUpdateEvent(string.Empty, title, startTime, endTime, location, description, isAllDay, recurrence);
        }

        /// <summary>
        /// Same call as AddExchangeEvent, but with an existing id.
        /// </summary>
        internal static bool UpdateExchangeEvent(ExchangeAccessorProfile profile, string id, string title
            , DateTime startTime, DateTime endTime, string location, string description
            , bool? isAllDay, Recurrence recurrence)
        {
            return (CalendarAccessorManager.Create().CreateAccessor(profile) as ExchangeAccessor)
                .AddOrUpdateEvent(id, title, startTime, endTime, location, description, isAllDay, recurrence);
        }

        /// <summary>
        /// Returns the Exchange-specific appointment object instead of the common ICalendarItem.
        /// </summary>
        internal static ExchangeAppointment GetExchangeEvent(ExchangeAccessorProfile profile, string id)
        {
            return (CalendarAccessorManager.Create().CreateAccessor(profile) as ExchangeAccessor)
                .GetAppointment(id);
        }

        /// <summary>
        /// Returns the Google Calendar API Event for the id, through the accessor cast to
        /// GoogleAccessor.
        /// </summary>
        internal static Event GetGoogleEvent(GoogleAccessorProfile profile, string id)
        {
            return (CalendarAccessorManager.Create().CreateAccessor(profile) as GoogleAccessor)
                .GetEventEntry(id);
        }

        /// <summary>
        /// Google events take their recurrence as a list of strings, unlike the Exchange Recurrence
        /// object. The id chooses between add and update inside the accessor.
        /// </summary>
        internal static bool AddOrUpdateGoogleEvent(GoogleAccessorProfile profile, string id, string title
            , DateTime startTime, DateTime endTime, string location, string description
            , bool? isAllDay, IList<string> recurrence)
        {
            return (CalendarAccessorManager.Create().CreateAccessor(profile) as GoogleAccessor)
                .AddOrUpdateEvent(id, title, startTime, endTime, location, description, isAllDay, recurrence);
        }

        /// <summary>
        /// Passes the recurrence value to the Google accessor and returns its text.
        /// </summary>
        internal static string GetRecurrenceInfo(GoogleAccessorProfile profile, string recurrenceValue)
        {
            return (CalendarAccessorManager.Create().CreateAccessor(profile) as GoogleAccessor)
                .GetRecurrenceInfo(recurrenceValue);
        }

        /// <summary>
        /// Builds a server-relative service path. A trailing slash is added first so the web path
        /// and _vti_bin join correctly. For example, "/sites/a" gives
        /// "/sites/a/_vti_bin/&lt;ProjectName&gt;/&lt;CalendarServiceName&gt;", and the root "/"
        /// gives "/_vti_bin/...".
        /// </summary>
        internal static string GetServiceRelativeUrl(SPWeb web)
        {
            var siteRelativeUrl = web.ServerRelativeUrl;
            if (!siteRelativeUrl.EndsWith("/", StringComparison.Ordinal))
            {
                siteRelativeUrl += "/";
            }
            return string.Format("{0}_vti_bin/{1}/{2}",
                SPHttpUtility.UrlPathEncode(siteRelativeUrl, false),
                ProjectGlobal.ProjectName,
                ProjectGlobal.CalendarServiceName);
        }

        /// <summary>
        /// Absolute form of the service URL, built from web.Url with a slash inserted before
        /// _vti_bin.
        /// </summary>
        internal static string GetServiceUrl(SPWeb web)
        {
            return string.Format("{0}/_vti_bin/{1}/{2}",
                    SPHttpUtility.UrlPathEncode(web.Url, false),
                ProjectGlobal.ProjectName,
                ProjectGlobal.CalendarServiceName);
        }

        /// <summary>
        /// Reads the profile XML stored on the web part and deserialises it. A null web part or a
        /// deserialisation error gives null, and errors are traced instead of thrown.
        /// </summary>
        internal static CalendarProfile LoadCalendarProfile(CalendarWebPart webpart)
        {
            CalendarProfile profile = null;
            try
            {
                if (webpart != null)
                {
                    try
                    {

                        profile = XmlSerializerT<CalendarProfile>.Deserialize(webpart.ProfileInfo);
                    }
                    catch (Exception ex)
                    {
                        ProjectGlobal.WriteTrace(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            return profile;
        }

        /// <summary>
        /// Opens the page's shared-scope web part manager to find the web part by id and read its
        /// stored profile. A missing part or any failure returns null, and the using block disposes
        /// the manager.
        /// </summary>
        internal static CalendarProfile LoadCalendarProfile(SPWeb web, string webpartId, string webpartUrl)
        {
            CalendarProfile profile = null;

            try
            {
                using (SPLimitedWebPartManager manager = web.GetLimitedWebPartManager(webpartUrl, PersonalizationScope.Shared))
                {
                    System.Web.UI.WebControls.WebParts.WebPart wp = manager.WebParts[webpartId];
                    if (wp != null)
                    {
                        var calendarPart = wp as CalendarWebPart;

                        try
                        {
                            profile = XmlSerializerT<CalendarProfile>.Deserialize(calendarPart.ProfileInfo);
                        }
                        catch (Exception ex)
                        {
                            ProjectGlobal.WriteTrace(ex);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            return profile;
        }

        /// <summary>
        /// Serialises the profile back into the web part's ProfileInfo and saves it under system
        /// account privileges. A null profile saves nothing, and all errors are traced instead of
        /// thrown.
        /// </summary>
        internal static void SaveProfile(CalendarProfile profile, SPWeb web, string webpartId, string webpartUrl)
        {
            try
            {
                if (profile != null)
                {
                    SecurityUtility.RunWithSystemAccountPrivileges(web.Site, delegate (SPSite delegateSite)
                    {
                        // The web is reopened by ID from the elevated site, so the save runs with
                        // the elevated context and not the caller's.
                        using (SPWeb delegateWeb = delegateSite.OpenWeb(web.ID))
                        {
                            using (SPLimitedWebPartManager manager = delegateWeb.GetLimitedWebPartManager(webpartUrl, PersonalizationScope.Shared))
                            {
                                // Unsafe updates are switched on so the save works during a GET
                                // request, and the finally block switches them off again even when
                                // saving throws.
                                delegateSite.AllowUnsafeUpdates = true;
                                delegateWeb.AllowUnsafeUpdates = true;
                                try
                                {
                                    System.Web.UI.WebControls.WebParts.WebPart wp = manager.WebParts[webpartId];
                                    if (wp != null)
                                    {
                                        var calendarPart = wp as CalendarWebPart;
                                        calendarPart.ProfileInfo = XmlSerializerT<CalendarProfile>.Serialize(profile);
                                        // SaveChanges stores the web part's personalisation, and
                                        // the web is then updated as well.
                                        manager.SaveChanges(calendarPart);
                                        delegateWeb.Update();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ProjectGlobal.WriteTrace(ex);
                                }
                                finally
                                {
                                    delegateSite.AllowUnsafeUpdates = false;
                                    delegateWeb.AllowUnsafeUpdates = false;
                                }
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
        }

        /// <summary>
        /// Keeps, in their original order, the profiles that are enabled and whose accessor says
        /// the user can view events. A profile whose accessor throws is traced and skipped, so one
        /// failing source does not hide the others.
        /// </summary>
        internal static List<CalendarAccessorProfileBase> GetAvailableCalendarAccessorProfiles(List<CalendarAccessorProfileBase> accessorProfiles)
        {
            List<CalendarAccessorProfileBase> availableProfiles = new List<CalendarAccessorProfileBase>();

            ICalendarAccessorManager manager = CalendarAccessorManager.Create();

            foreach (CalendarAccessorProfileBase profile in accessorProfiles)
            {
                try
                {
                    if (profile.Enabled)
                    {
                        ICalendarAccessor accessor = manager.CreateAccessor(profile);
                        if (accessor != null && accessor.DoesUserCanViewEvent())
                        {
                            availableProfiles.Add(profile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ProjectGlobal.WriteTrace(ex);
                }
            }

            return availableProfiles;
        }

        /// <summary>
        /// Adding is allowed only when the profile is enabled, not read-only, and its accessor
        /// agrees. Any exception, including one from a null profile, is traced and the result stays
        /// false.
        /// </summary>
        internal static bool DoesUserCanAddEvent(CalendarAccessorProfileBase accessorProfile)
        {
            bool isAuthorizedUser = false;

            ICalendarAccessorManager manager = CalendarAccessorManager.Create();

            try
            {
                if (accessorProfile.Enabled && !accessorProfile.Readonly)
                {
                    ICalendarAccessor accessor = manager.CreateAccessor(accessorProfile);
                    if (accessor != null)
                    {
                        isAuthorizedUser = accessor.DoesUserCanAddEvent();
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }

            return isAuthorizedUser;
        }

        /// <summary>
        /// With no profile, or a profile set to the default permission, the user needs
        /// AddAndCustomizePages on the web. Otherwise the user needs that permission and must also
        /// be the system account, the profile author (an exact, case-sensitive match), or in the
        /// profile's people list.
        /// </summary>
        internal static bool DoesUserHaveManageWebPartPermission(CalendarProfile profile, SPWeb web)
        {
            bool isAuthorizedUser = false;

            SPUser currentUser = web.CurrentUser;

            if (profile != null)
            {
                if (profile.Permission.ByDefault)
                {
                    isAuthorizedUser = web.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages);
                }
                else if (web.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages)
                    && currentUser != null)
                {
                    if (currentUser.LoginName == @"SHAREPOINT\system"
                        || currentUser.LoginName.Equals(profile.Author))
                    {
                        isAuthorizedUser = true;
                    }
                    else
                    {
                        isAuthorizedUser = DoesContainCurrentUser(profile.Permission.People, web);
                    }
                }
            }
            else
            {
                isAuthorizedUser = web.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages);
            }

            return isAuthorizedUser;
        }

        /// <summary>
        /// Returns true on the first login that covers the current user. A SharePoint group must
        /// contain the user. A domain group is checked as described below, and any other principal
        /// must have the same login name as the user. Logins that cannot be resolved are skipped.
        /// </summary>
        internal static bool DoesContainCurrentUser(IEnumerable<string> logins, SPWeb web)
        {
            bool isAuthorizedUser = false;

            SPUser currentUser = web.CurrentUser;

            foreach (string username in logins)
            {
                SPPrincipal principal = PeopleUtility.EnsurePeople(web, username);
                if (principal == null)
                {
                    continue;
                }

                if (principal is SPGroup)
                {
                    SPGroup group = principal as SPGroup;
                    if (!group.ContainsCurrentUser)
                    {
                        continue;
                    }

                    isAuthorizedUser = true;
                    break;
                }

                // Principals that are not SharePoint groups are used as SPUser from this point.
                SPUser user = principal as SPUser;

                // The Windows principal is built from the identity of the current thread.
                WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
                IPrincipal currentWindowsUser = new WindowsPrincipal(currentIdentity);

                // Domain groups are checked by role membership. For a login without a claim
                // prefix, a Windows role check is used. For a claims login, only a Windows group
                // claim paired with a Windows user claim is checked, through the directory. The
                // loop stops as soon as a domain group matches.
                if (user.IsDomainGroup && currentWindowsUser != null && currentWindowsUser.Identity != null)
                {
                    // The delegate writes to the captured isAuthorizedUser local, so its result is
                    // seen by the check after the call returns.
                    SecurityUtility.RunWithProcessIdentity(delegate
                    {
                        if (!currentUser.LoginName.Contains('|'))
                        {
                            isAuthorizedUser = currentWindowsUser.IsInRole(user.LoginName);
                        }
                        else
                        {
                            if (user.LoginName.Contains("c:0+.w|") && currentUser.LoginName.Contains("i:0#.w|"))
                            {
                                string userIdentifier = GetIdentifier(user);

                                isAuthorizedUser = ADUserUtility.DoesGroupContainUsers(userIdentifier, new string[] { currentUser.LoginName });
                            }
                        }
                    });
                    if (isAuthorizedUser)
                    {
                        break;
                    }
                }
                else
                {
                    if (user.LoginName == currentUser.LoginName)
                    {
                        isAuthorizedUser = true;
                        break;
                    }
                }
            }

            return isAuthorizedUser;
        }

        /// <summary>
        /// Tries a chain of conversions to get a claim identifier for the user, and each one
        /// swallows its own errors. The direct claim conversion runs first. Then the SID or
        /// SAM-name step runs and overwrites the result whenever it succeeds. The simple-name step,
        /// the UPN step and the raw login fallback run only while the identifier is still empty.
        /// </summary>
        internal static string GetIdentifier(SPUser user)
        {
            string identifier = string.Empty;

            SPClaimProviderManager claimProviderManager = SPClaimProviderManager.Local;

            try
            {
                SPClaim userClaim = claimProviderManager.ConvertSPUserToClaim(user);
                identifier = claimProviderManager.ConvertClaimToIdentifier(userClaim.ToEncodedString());
            }
            catch (Exception) { }

            // With no SID, the text after the first '|' in the login is treated as a Windows SAM
            // account name. With a SID, that SID is converted as a security group SID.
            if (String.IsNullOrEmpty(user.Sid))
            {
                if (user.LoginName.IndexOf("|") != -1)
                {
                    string domainGroup = user.LoginName.Substring(user.LoginName.IndexOf("|") + 1);
                    try
                    {
                        SPClaim group = claimProviderManager.ConvertIdentifierToClaim(domainGroup, SPIdentifierTypes.WindowsSamAccountName);
                        identifier = claimProviderManager.ConvertClaimToIdentifier(group.ToEncodedString());
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                try
                {
                    SPClaim identifierClaim = claimProviderManager.ConvertIdentifierToClaim(user.Sid, SPIdentifierTypes.WindowsSecurityGroupSid);
                    identifier = claimProviderManager.ConvertClaimToIdentifier(identifierClaim.ToEncodedString());
                }
                catch (Exception) { }
            }

            if (String.IsNullOrEmpty(identifier))
            {
                try
                {
                    SPClaim identifierClaim = claimProviderManager.ConvertIdentifierToClaim(user.Name, SPIdentifierTypes.WindowsSimpleName);
                    identifier = claimProviderManager.ConvertClaimToIdentifier(identifierClaim.ToEncodedString());
                }
                catch (Exception) { }
            }

            if (String.IsNullOrEmpty(identifier))
            {
                try
                {
                    SPClaim identifierClaim = claimProviderManager.ConvertIdentifierToClaim(user.LoginName, SPIdentifierTypes.WindowsUserPrincipalName);
                    identifier = claimProviderManager.ConvertClaimToIdentifier(identifierClaim.ToEncodedString());
                }
                catch (Exception) { }
            }

            // As a last resort the login itself is used. When it contains a backslash, any prefix
            // up to the first '|' is cut off, so "i:0#.w|DOM\name" gives "DOM\name". A login with
            // no backslash is kept whole, prefix included.
            if (String.IsNullOrEmpty(identifier))
            {
                if (user.LoginName.IndexOf("\\") != -1)
                {
                    if (user.LoginName.IndexOf("|") != -1)
                    {
                        identifier = user.LoginName.Substring(user.LoginName.IndexOf("|") + 1);
                    }
                    else
                    {
                        identifier = user.LoginName;
                    }
                }
                else
                {
                    identifier = user.LoginName;
                }
            }
            return identifier;
        }

        /// <summary>
        /// Splits a login into domain and user name. Of the claim-style logins, only the "i:0#.w|"
        /// form with text after the prefix is accepted. For example, "i:0#.w|DOM\name" gives the
        /// domain "DOM" and the user "name".
        /// </summary>
        private static bool ResolveLoginName(string loginName, out string domainName, out string username)
        {
            bool success = true;
            domainName = null;
            username = null;

            // Strip down the name
            // Claim names start with 'i:0' or 'c:0'

            if (loginName.StartsWith("i:0") || loginName.StartsWith("c:0"))
            {
                // Users in 'i:0#.w|' form
                if (loginName.StartsWith("i:0#.w|") && loginName.Length > "i:0#.w|".Length)
                {
                    // Strip down 'i:0#.w|' part
                    loginName = loginName.Substring("i:0#.w|".Length);
                }
                else
                {
                    // Any other claim prefix, or a bare "i:0#.w|" with nothing after it, makes the
                    // method report failure with both outputs null.
                    success = false;
                }
            }

            if (success)
            {
                if (loginName.Contains(@"\"))
                {
                    // The presence of a backslash selects this branch, but the split uses both '\'
                    // and '/'. Exactly two segments are required, so "DOM\name/x" fails.
                    string[] segments = loginName.Split(@"\/".ToCharArray());

                    if (segments.Length == 2)
                    {
                        domainName = segments[0];
                        username = segments[1];
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    // No domain presented in the login name
                    domainName = null; // Resolve with current forest
                    username = loginName;
                }
            }

            return success;
        }

        /// <summary>
        /// Maps a client field type name, compared in lower case, to the NumberStyles used for
        /// parsing. Both "number" and "decimal" map to Number, and any other name, "datetime"
        /// included, maps to None. clientType must not be null, because ToLower is called on it.
        /// </summary>
        internal static NumberStyles GetNumStyleByType(string clientType)
        {
            switch (clientType.ToLower())
            {
                case "number":
                    return NumberStyles.Number;
                case "decimal":
                    return NumberStyles.Number;
                case "integer":
                    return NumberStyles.Integer;
                case "currency":
                    return NumberStyles.Currency;
                default:
                    return NumberStyles.None;
            }
        }

        /// <summary>
        /// Returns the localised validation message for the same type names, plus "datetime".
        /// Unknown names give an empty string.
        /// </summary>
        internal static string GetTypeErrorMsg(string clientType)
        {
            switch (clientType.ToLower())
            {
                case "number":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Number");
                case "decimal":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Decimal");
                case "integer":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Integer");
                case "currency":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_Currency");
                case "datetime":
                    return ProjectGlobal.ResourceManager.Core.GetText("WebPartSetting_CalendarFilterPage_DateTime");
                default:
                    return "";
            }
        }

        #region utilities for get localized time

        /// <summary>
        /// Chooses the culture in this order: the current user's regional locale, the current web's
        /// locale, the thread culture when there is no SharePoint context, and finally the
        /// context's regional settings. The last case is reached when a context exists but its web
        /// is null or does not exist.
        /// </summary>
        internal static CultureInfo GetCultureInfo()
        {
            if (SPContext.Current != null
                && SPContext.Current.Web != null
                && SPContext.Current.Web.Exists
                && SPContext.Current.Web.CurrentUser != null
                && SPContext.Current.Web.CurrentUser.RegionalSettings != null)
            {
                return new CultureInfo((int)SPContext.Current.Web.CurrentUser.RegionalSettings.LocaleId);
            }

            if (SPContext.Current != null
                && SPContext.Current.Web != null
                && SPContext.Current.Web.Exists)
            {
                return new CultureInfo((int)SPContext.Current.Web.RegionalSettings.LocaleId);
            }

            if (SPContext.Current == null)
            {
                return Thread.CurrentThread.CurrentCulture;
            }

            return new CultureInfo((int)SPContext.Current.RegionalSettings.LocaleId);
        }

        /// <summary>
        /// Formats the date as date-only, without converting it to the web's local time.
        /// </summary>
        internal static string FormatDateTime(DateTime date)
        {
            return CalendarUtility.FormatDate(SPContext.Current.Web, date, SPDateFormat.DateOnly, false);
        }

        /// <summary>
        /// SPUtility.FormatDate is not public, so it is called through reflection with the
        /// arguments in this exact order. If no member matches, InvokeMember throws. A null result
        /// becomes an empty string.
        /// </summary>
        internal static string FormatDate(SPWeb web, DateTime date, SPDateFormat fmt, bool toWebLocalTime)
        {
            object[] paramValues = new object[] { web, date, fmt, toWebLocalTime };
            object value = typeof(SPUtility).InvokeMember("FormatDate", (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.InvokeMethod), null, null, paramValues);
            if (value == null)
            {
                return string.Empty;
            }
            return value.ToString();
        }

        /// <summary>
        /// Only the DateTimeFormat of the DateOptions is read, so work days, time zone and selected
        /// date are passed as null.
        /// </summary>
        public static DateTimeFormatInfo GetDateTimeFormatInfo(SPRegionalSettings regionalSettings)
        {
            DateOptions dateOptions = new DateOptions(regionalSettings.LocaleId.ToString(CultureInfo.InvariantCulture)
                                  , (SPCalendarType)regionalSettings.CalendarType
                                  , null
                                  , regionalSettings.FirstDayOfWeek.ToString(CultureInfo.InvariantCulture)
                                  , regionalSettings.AdjustHijriDays.ToString(CultureInfo.InvariantCulture)
                                  , null, null);
            return dateOptions.DateTimeFormat;
        }

        #endregion utilities for get localized time

        /// <summary>
        /// The text is encoded as UTF-16 bytes before DataContractJsonSerializer reads it. Null or
        /// empty text gives default(T), which is null for reference types, without touching the
        /// serializer.
        /// </summary>
        public static T Deserialise<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            using (var stream = new System.IO.MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                var serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// True only when the field is a DateTime field whose display format is DateOnly. Every
        /// other field type gives false.
        /// </summary>
        public static bool EnsureDateOnly(SPField field)
        {
            bool result = false;
            if (field.Type == SPFieldType.DateTime)
            {
                SPFieldDateTime fd = field as SPFieldDateTime;
                if (fd != null)
                {
                    result = fd.DisplayFormat.Equals(SPDateTimeFieldFormatType.DateOnly);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a "; "-separated list of HTML links, one for each attachment. The href is the
        /// attachment URL prefix plus the file name, and the link text is the file name without its
        /// last extension, both HTML-encoded. For example, "report.v2.pdf" shows "report.v2", a
        /// name with no dot shows whole, and ".notes" shows empty text.
        /// </summary>
        internal static string GetAttachmentInfo(SPListItem item)
        {
            StringBuilder stringBuilder = new StringBuilder();
            SPAttachmentCollection attachments = item.Attachments;
            if (attachments.Count > 0)
            {
                int index = 0;
                foreach (string filename in attachments)
                {
                    if (index > 0)
                    {
                        stringBuilder.Append("; ");
                    }
                    int extensionIndex = filename.LastIndexOf('.');
                    stringBuilder.Append("<a href='" + SPHttpUtility.HtmlEncode(item.Attachments.UrlPrefix + filename) + "'>" + SPHttpUtility.HtmlEncode(extensionIndex >= 0 ? filename.Substring(0, extensionIndex) : filename) + "</a>");
                    index++;
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Expands a group into login names by calling itself for nested security groups and adding
        /// every other principal to the shared list. maxCount applies to each call separately, and
        /// reachedMaxCount holds the value from the last call made.
        /// </summary>
        private static void GetUsersFromDomainGroup(SPWeb web, string groupName, int maxCount, out bool reachedMaxCount, List<string> users)
        {
            SPPrincipalInfo[] principals = Microsoft.SharePoint.Utilities.SPUtility.GetPrincipalsInGroup(web, groupName, maxCount, out reachedMaxCount);
            if (principals != null)
            {
                foreach (SPPrincipalInfo pri in principals)
                {
                    if (pri.PrincipalType == SPPrincipalType.SecurityGroup)
                    {
                        GetUsersFromDomainGroup(web, pri.LoginName, maxCount, out reachedMaxCount, users);
                    }
                    else
                    {
                        users.Add(pri.LoginName);
                    }
                }
            }
        }

        /// <summary>
        /// The cookie name is the web part id plus a fixed suffix.
        /// </summary>
        internal static string GetFilterCookieID(string webPartId)
        {
            return webPartId + "v29";//Give it a unique name to avoid conflict with other webparts
        }

        /// <summary>
        /// Reads the cookie stored under the given name, URL-decodes it, puts back the ';'
        /// characters that were encoded as the placeholder, and deserialises the JSON into a
        /// FilterContext to return its conditions. A missing cookie gives null.
        /// </summary>
        internal static IList<FilterCondition> GetContitionsFromCookie(HttpRequest request, string webPartId)
        {
            string replaceString = "^_^.,^_^";//Used to replace a ';' in cookie, because cookie can not contain ';'
            if (request.Cookies[webPartId] == null)
            {
                return null;
            }
            return Deserialise<FilterContext>(HttpUtility.UrlDecode(request.Cookies[webPartId].Value).Replace(replaceString, ";")).Condition;
        }

        /// <summary>
        /// Returns FilterLogicType.NONE and does not read the request or the web part id.
        /// </summary>
        internal static FilterLogicType GetFilterLogicFromCookie(HttpRequest request, string webPartId)
        {
            return FilterLogicType.NONE;
        }
    }
}
