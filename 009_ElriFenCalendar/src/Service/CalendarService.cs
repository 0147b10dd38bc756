/*
 * A SharePoint service that reads, adds, updates and deletes calendar events and builds a calendar
 * table from the site's regional settings. Each operation either builds an accessor profile in
 * code or deserializes one sent by the caller as JSON. It passes the profile to
 * CalendarAccessorManager to get an accessor, then makes a single call on that accessor. No state
 * is kept between calls. The web is read from SPContext.Current on every request, so the methods
 * only work inside a SharePoint request context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.SharePoint.Client.Services;
using System.ServiceModel.Activation;
using System.Runtime.InteropServices;
using Microsoft.SharePoint.Utilities;
using ElriFen.Calendar.Model;
using ElriFen.Calendar.DataAccess;
using Microsoft.SharePoint;

namespace ElriFen.Calendar.Service
{
    /// <summary>
    /// The fixed Guid and the metadata-exchange attribute let the class be registered as a service,
    /// and ASP.NET compatibility mode is allowed but not required.
    /// </summary>
    [Guid("02f3eefa-2021-46de-aef9-08b590aed9c7")]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [BasicHttpBindingServiceMetadataExchangeEndpointAttribute]
    public class CalendarService : ICalendarService
    {
        public string GetTime()
        {
            // Uses the server's local clock and the current thread culture's default date and time
            // pattern.
            return DateTime.Now.ToString();
        }

        public string GetEvents(CalendarViewType viewType, string selectedDate, string modified)
        {
            // Stays DateTime.MinValue when modified is null or empty, and that value is what
            // Retrieve then receives.
            var lastModified = DateTime.MinValue;

            if (!string.IsNullOrEmpty(modified))
            {

                // Parsed with the invariant culture, so the caller's format must not depend on the
                // server locale; an unparseable value throws FormatException out of the method.
                lastModified = Convert.ToDateTime(modified, CultureInfo.InvariantCulture);
            }
            // The profile is built per call and points at the Lists/Calendar list of the current
            // web, with the summary in Title and times in EventDate and EndDate; Guid.NewGuid
            // gives every call a new profile ID.
            var accessorProfile = new SPListAccessorProfile();
            accessorProfile.ID = Guid.NewGuid();
            accessorProfile.Title = "Default Calendar";
            accessorProfile.SummaryColumnName = "Title";
            accessorProfile.StartDateColumnName = "EventDate";
            accessorProfile.EndDateColumnName = "EndDate";
            accessorProfile.IsDefaultAccessor = true;
            accessorProfile.Enabled = true;
            accessorProfile.AccessorType = CalendarAccessorType.SPList;
            accessorProfile.ListBaseTemplate = (int)SPListTemplateType.Events;
            accessorProfile.Color = "red";
            accessorProfile.WebUrl = SPContext.Current.Web.Url;
            accessorProfile.WebRelativeUrl = SPContext.Current.Web.ServerRelativeUrl;
            accessorProfile.ListUrl = "Lists/Calendar";
            var accessor = CalendarAccessorManager.Create().CreateAccessor(accessorProfile);
            // selectedDate is parsed with the current culture. The as cast yields null when
            // Retrieve returns anything other than a List<ICalendarItem>, and that null is what
            // reaches the serializer.
            var items = accessor.Retrieve(DateTime.Parse(selectedDate), viewType, lastModified, null, FilterLogicType.NONE) as List<ICalendarItem>;
            return CalenadrItemSerializer.Serialize(items);
        }

        /// <summary>
        /// The date options come from the site's calendar type. selectedDate is converted to a
        /// simple date under those options, so the same string can land on a different day under a
        /// different calendar type.
        /// </summary>
        public string BuildCalendarTable(CalendarViewType viewType, string selectedDate)
        {
            // The as cast to the same type is a no-op, and context is null only when there is no
            // current SharePoint context, in which case the next line throws.
            var context = SPContext.Current as SPContext;
            var regionalSettings = context.RegionalSettings;
            var options = CalendarUtility.CreateDateOptions(regionalSettings, (SPCalendarType)regionalSettings.CalendarType, selectedDate);
            var date = CalendarUtility.ConvertToSimpleDate(selectedDate, options);
            return CalendarUtility.GenerateTable(regionalSettings, options, viewType, date);

        }
        /// <summary>
        /// Targets the same fixed list as GetEvents, and also maps the all-day column and sets form
        /// URLs.
        /// </summary>
        public bool AddEvent(string title, string startTime, string endTime, bool isAllDay)
        {
            bool result = false;
            var accessorProfile = new SPListAccessorProfile();
            accessorProfile.ID = Guid.NewGuid();
            accessorProfile.Title = "Default Calendar";
            accessorProfile.TitleColumnName = "Title";
            accessorProfile.StartDateColumnName = "EventDate";
            accessorProfile.EndDateColumnName = "EndDate";
            accessorProfile.IsAllDayColumnName = "fAllDayEvent";
            accessorProfile.IsDefaultAccessor = true;
            accessorProfile.Enabled = true;
            accessorProfile.AccessorType = CalendarAccessorType.SPList;
            accessorProfile.ListBaseTemplate = (int)SPListTemplateType.Events;
            accessorProfile.Color = "red";
            var webUrl = SPContext.Current.Web.Url;
            var listUrl = "Lists/Calendar";
            accessorProfile.WebUrl = webUrl;
            accessorProfile.WebRelativeUrl = SPContext.Current.Web.ServerRelativeUrl;
            accessorProfile.ListUrl = listUrl;
            // For a web URL W, the view URL is W/Lists/Calendar/DispForm.aspx and the edit URL is
            // W/Lists/Calendar/EditForm.aspx.
            accessorProfile.ViewItemUrl = string.Format("{0}/{1}/DispForm.aspx", webUrl, listUrl);
            accessorProfile.EditItemUrl = string.Format("{0}/{1}/EditForm.aspx", webUrl, listUrl);
            var accessor = CalendarAccessorManager.Create().CreateAccessor(accessorProfile);
            try
            {
                // An empty id is passed, so this path never names an existing event. Parse
                // failures and accessor errors are caught, traced and turned into a false result.
                result = accessor.AddOrUpdateEvent(string.Empty, title, DateTime.Parse(startTime, CultureInfo.CurrentCulture), DateTime.Parse(endTime, CultureInfo.CurrentCulture), isAllDay);
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
            return result;
        }


        /// <summary>
        /// accessorType decides which concrete profile class the JSON in accessorProfileInfo is
        /// read into. A type not listed leaves profile null, and the method returns false without
        /// creating an accessor.
        /// </summary>
        public bool AddOrUpdateEvent(string accessorProfileInfo, CalendarAccessorType accessorType, string id, string title, string startTime, string endTime, bool isAllDay)
        {
            bool result = false;
            CalendarAccessorProfileBase profile = null;
            switch (accessorType)
            {
                case CalendarAccessorType.SPList:
                    profile = JsonSerializer<SPListAccessorProfile>.Deserialize(accessorProfileInfo);
                    break;
                case CalendarAccessorType.ExternalContentType:
                    profile = JsonSerializer<ECTAccessorProfile>.Deserialize(accessorProfileInfo);
                    break;
                case CalendarAccessorType.Exchange:
                    profile = JsonSerializer<ExchangeAccessorProfile>.Deserialize(accessorProfileInfo);
                    break;
                case CalendarAccessorType.Google:
                    profile = JsonSerializer<GoogleAccessorProfile>.Deserialize(accessorProfileInfo);
                    break;
                case CalendarAccessorType.ExternalDB:
                    profile = JsonSerializer<EDBAccessorProfile>.Deserialize(accessorProfileInfo);
                    break;
                default:
                    break;
            }

            if (profile != null)
            {
                // Unlike AddEvent there is no try block, so parse or accessor exceptions propagate
                // to the caller; both times use the server's current culture.
                result = CalendarAccessorManager.Create().CreateAccessor(profile).AddOrUpdateEvent(id, title, DateTime.Parse(startTime, CultureInfo.CurrentCulture), DateTime.Parse(endTime, CultureInfo.CurrentCulture), isAllDay);
            }

            return result;
        }

        /// <summary>
        /// Uses the same type-to-profile dispatch as AddOrUpdateEvent, so a new accessor type has
        /// to be added to both switches.
        /// </summary>
        public bool DeleteEvent(string accessorProfileInfo, CalendarAccessorType accessorType, string id)
        {
            bool result = false;
            CalendarAccessorProfileBase profile = null;
            switch (accessorType)
            {
                case CalendarAccessorType.SPList:
                    {
                        profile = JsonSerializer<SPListAccessorProfile>.Deserialize(accessorProfileInfo);
                        break;
                    }
                case CalendarAccessorType.ExternalContentType:
                    {
                        profile = JsonSerializer<ECTAccessorProfile>.Deserialize(accessorProfileInfo);
                        break;
                    }
                case CalendarAccessorType.Exchange:
                    {
                        profile = JsonSerializer<ExchangeAccessorProfile>.Deserialize(accessorProfileInfo);
                        break;
                    }
                case CalendarAccessorType.Google:
                    {
                        profile = JsonSerializer<GoogleAccessorProfile>.Deserialize(accessorProfileInfo);
                        break;
                    }
                case CalendarAccessorType.ExternalDB:
                    {
                        profile = JsonSerializer<EDBAccessorProfile>.Deserialize(accessorProfileInfo);
                        break;
                    }
                default:
                    break;
            }

            if (profile != null)
            {
                // Returns whatever the accessor reports for id; false also means the profile could
                // not be built.
                result = CalendarAccessorManager.Create().CreateAccessor(profile).DeleteEvent(id);
            }
            return result;
        }
    }
}
