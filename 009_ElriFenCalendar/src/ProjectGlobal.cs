/*
 * Static helpers shared across the calendar code. They answer environment questions (server
 * edition, publishing web, UI language), build license checks, write trace output, turn site and
 * list URLs into relative forms, render controls to HTML and test SharePoint permissions. They
 * also read the agenda view mode from a request cookie. Most members read ambient state from
 * SPContext.Current, HttpContext.Current or CultureInfo.CurrentUICulture, so they work only inside
 * a SharePoint request on the calling thread. The trace writer is the one piece of shared mutable
 * state; it is created lazily, once per process.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;
using System.Web.UI;
using System.Globalization;
using Microsoft.SharePoint.Administration;
using System.Diagnostics;
using System.Web;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Publishing;
using ElriFen.SharePoint;
using ElriFen.License;
using ElriFen.Calendar.Model;
using ElriFen.SharePoint.Logging;
using System.IO;

namespace ElriFen.Calendar
{
    class ProjectGlobal
    {
        #region Constant Members
        /// <summary>
        /// Used both to build the license utility and to look up activation in the site
        /// collection's feature collection in FeatureActivated.
        /// </summary>
        internal static readonly Guid FeatureId = new Guid("d7d957b2-65b4-4d49-ba04-9f081a0f6d7f");
        internal static readonly string TODAY = "today";


        internal static readonly string ProductKey = "ElriFen_Calendar";

        internal static readonly string ProjectName = "ElriFen.Calendar";

        internal static readonly string BuyNowUrl = "http://www.vendor.example/calendar-rollup.html";

        /// <summary>
        /// Must stay parseable by System.Version because GetLicenseUtil passes it to new
        /// Version(...); AddVersionSuffix also puts it into URLs.
        /// </summary>
        internal static readonly string ProductVersion = "3.3.7.712";

        internal static readonly string CalendarServiceName = "CalendarService.svc";

        internal static readonly string WebPartIdKey = "crollupId";

        internal static readonly string WebPartUrlKey = "crollupUrl";

        internal static readonly string CalendarAccessorIdKey = "accessorId";

        /// <summary>
        /// Created on first use by CalendarTrace and then reused by every WriteTrace overload.
        /// </summary>
        static TraceUtility calendarTrace = null;
        static readonly object lockObject = new object();
        #endregion
        /// <summary>
        /// Treats the farm as a server edition when both the OssNavigation and Publishing feature
        /// definitions are installed; if either is missing the result is false.
        /// </summary>
        internal static bool CurrentIsSharePointServer
        {
            get
            {
                bool isSharePointServer = false;
                SPFeatureDefinitionCollection featureDefCollection = SPContext.Current.Site.WebApplication.Farm.FeatureDefinitions;
                if (featureDefCollection["OssNavigation"] != null && featureDefCollection["Publishing"] != null)
                {
                    isSharePointServer = true;
                }
                return isSharePointServer;
            }
        }

        /// <summary>
        /// The server check runs first, so the publishing API is called only on farms where the
        /// publishing feature definitions exist.
        /// </summary>
        internal static bool CurrentIsPublishingWeb
        {
            get
            {
                bool isPublishingWeb = false;
                if (ProjectGlobal.CurrentIsSharePointServer)
                {
                    isPublishingWeb = IsPublishingWeb();
                }
                return isPublishingWeb;
            }
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from each calling GetInstance.
        /// </summary>
        private static TraceUtility CalendarTrace
        {
            get
            {
                if (calendarTrace == null)
                {
                    lock (lockObject)
                    {
                        if (calendarTrace == null)
                        {
                            calendarTrace = TraceUtility.GetInstance(ProjectName);
                        }
                    }
                }
                return calendarTrace;
            }
        }

        public static bool IsJPUI
        {
            get
            {
                return (CultureInfo.CurrentUICulture.LCID == 1041);
            }
        }

        public static bool IsZHUI
        {
            get
            {
                return (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh");
            }
        }
        public static bool IsDEUI
        {
            get
            {
                return (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de");
            }
        }

        public static readonly string SupportedLanguage = "en,ja,de,zh";
        /// <summary>
        /// Matches the current UI culture's two-letter name as a substring of SupportedLanguage,
        /// e.g. "ja" is found and returned, while "fr" is not found and falls back to "en".
        /// </summary>
        public static string UILanguageName
        {
            get
            {
                string result = null;
                if (SupportedLanguage.IndexOf(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) >= 0)
                {
                    result = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                }
                else
                {
                    result = "en";
                }
                return result;
            }
        }

        internal static string AzureADAppId { get; } = "YOUR_AZURE_AD_APP_ID";
        /// <summary>
        /// Builds a new license utility on each call, filled with this product's identity, with the
        /// product title localized through ResourceManager for the current UI culture.
        /// </summary>
        internal static LicenseUtilityEx GetLicenseUtil(SPWeb web)
        {
            return new LicenseUtilityEx(web)
            {
                FeatureId = FeatureId,
                ProjectName = ProjectName,
                ProductKey = ProductKey,
                BuyNowUrl = BuyNowUrl,
                ProductName = ResourceManager.Common.GetText(ResourceKey.FeatureTitle),
                RelatedToUserAmount = true,
                ProductVersion = new Version(ProductVersion),
                MajorVersionReleaseDate = new DateTime(2017, 9, 11)
            };
        }

        internal static bool VerifyLicense(SPWeb web)
        {
            return GetLicenseUtil(web).LicenseValid;
        }

        /// <summary>
        /// Checks activation at site-collection scope (web.Site), not on the web itself; any
        /// exception from the lookup is reported as not activated.
        /// </summary>
        internal static bool FeatureActivated(SPWeb web)
        {
            try
            {
                return web.Site.Features[FeatureId] != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Joins the parent web's server-relative URL with the root folder URL. The root web "/" is
        /// first emptied, so a list "Lists/Cal" yields "/Lists/Cal" rather than "//Lists/Cal";
        /// under "/sites/a" it yields "/sites/a/Lists/Cal".
        /// </summary>
        internal static string GetListRelativeUrl(SPList list)
        {
            string webUrl = list.ParentWeb.ServerRelativeUrl;
            if (webUrl == "/")
            {
                webUrl = string.Empty;
            }
            return string.Format("{0}/{1}", webUrl, list.RootFolder.Url);
        }

        /// <summary>
        /// Strips the web prefix from the list's server-relative URL, e.g. web "/sites/a" and list
        /// "/sites/a/Lists/Cal" give "/Lists/Cal". For the root web "/" the full URL is returned
        /// unchanged, so the result always starts with a slash.
        /// </summary>
        internal static string GetListUrl(SPList list, string webRelativeUrl)
        {
            string listUrl = list.RootFolder.ServerRelativeUrl;
            if (webRelativeUrl != "/")
            {
                listUrl = listUrl.Substring(listUrl.IndexOf(webRelativeUrl) +
                    webRelativeUrl.Length);
            }

            return listUrl;
        }

        /// <summary>
        /// Reverses GetListUrl: "/sites/a" plus "/Lists/Cal" gives "/sites/a/Lists/Cal", and a root
        /// web "/" adds nothing, so listUrl is expected to start with a slash.
        /// </summary>
        internal static string GetListRelativeUrl(string listUrl, string webRelativeUrl)
        {
            if (webRelativeUrl == "/")
            {
                webRelativeUrl = string.Empty;
            }
            return string.Format("{0}{1}", webRelativeUrl, listUrl);
        }

        /// <summary>
        /// Because of Conditional("TraceInfo"), calls to this overload are compiled away unless the
        /// calling code defines TraceInfo; the overloads without the attribute always write.
        /// </summary>
        [Conditional("TraceInfo")]
        internal static void WriteTrace(string message)
        {
            CalendarTrace.WriteTrace(message);
        }

        internal static void WriteTrace(Exception ex)
        {
            CalendarTrace.WriteTrace(ex);
        }

        [Conditional("TraceInfo")]
        internal static void WriteTrace(Exception ex, string additionalMessage)
        {
            CalendarTrace.WriteTrace(ex, additionalMessage);
        }

        internal static void WriteTrace(string message, TraceSeverity severity)
        {
            CalendarTrace.WriteTrace(message, ToTraceProviderSeverity(severity));
        }

        [Conditional("TraceInfo")]
        internal static void WriteTrace(string message, TraceSeverity severity, string cateogry)
        {
            CalendarTrace.WriteTrace(message, ToTraceProviderSeverity(severity), cateogry);
        }

        // 029's TraceUtility (the product's trace writer) knows two levels: the verbose ones and all others.
        private static TraceProvider.TraceSeverity ToTraceProviderSeverity(TraceSeverity severity)
        {
            return severity == TraceSeverity.Verbose || severity == TraceSeverity.VerboseEx ? TraceProvider.TraceSeverity.Verbose : TraceProvider.TraceSeverity.Exception;
        }

        /// <summary>
        /// Renders into an in-memory writer using the invariant culture. A rendering exception is
        /// traced and whatever markup was written before it is still returned.
        /// </summary>
        internal static string RenderControl(Control control)
        {
            StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture);
            HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
            try
            {
                control.RenderControl(htmlWriter);
            }
            catch (Exception ex)
            {
                WriteTrace(ex);
            }
            finally
            {
                // Flushing before ToString pushes any markup still buffered in the HtmlTextWriter
                // into the StringWriter.
                htmlWriter.Flush();
                htmlWriter.Close();
            }
            return stringWriter.ToString();
        }


        /// <summary>
        /// The user must hold add, edit and delete rights together; lacking any one of the three
        /// gives false.
        /// </summary>
        internal static bool DoesUserHavePermissions(Microsoft.SharePoint.SPUser user, Microsoft.SharePoint.SPList list)
        {
            return list.DoesUserHavePermissions(user, SPBasePermissions.AddListItems | SPBasePermissions.EditListItems | SPBasePermissions.DeleteListItems);
        }

        internal static bool DoesUserHavePermissions(Microsoft.SharePoint.SPUser user, Microsoft.SharePoint.SPListItem item)
        {
            return item.DoesUserHavePermissions(user, SPBasePermissions.AddListItems | SPBasePermissions.EditListItems | SPBasePermissions.DeleteListItems);
        }

        internal static bool DoesUserHavePermissions(string userName, SPList list)
        {
            bool result = false;
            // The user name is resolved to a principal in the list's web; if nothing is resolved
            // the method returns false without checking the list.
            SPPrincipal spPrincipal = PeopleUtility.EnsurePeople(list.ParentWeb, userName);
            if (spPrincipal != null)
            {
                SPUser spUser = spPrincipal as SPUser;
                result = list.DoesUserHavePermissions(spUser, SPBasePermissions.AddListItems | SPBasePermissions.EditListItems | SPBasePermissions.DeleteListItems);
            }
            return result;
        }
        internal static bool DoesUserHaveViewItemsPermission(string userName, SPList list)
        {
            bool result = false;
            SPPrincipal spPrincipal = PeopleUtility.EnsurePeople(list.ParentWeb, userName);
            if (spPrincipal != null)
            {
                SPUser spUser = spPrincipal as SPUser;
                result = list.DoesUserHavePermissions(spUser, SPBasePermissions.ViewListItems);
            }
            return result;
        }
        /// <summary>
        /// A signed-in user needs ViewListItems, and must also pass an EmptyMask check. A null user
        /// is treated as anonymous, so the list's anonymous permission mask must contain
        /// ViewListItems.
        /// </summary>
        internal static bool DoesUserHaveViewItemsPermission(Microsoft.SharePoint.SPUser user, Microsoft.SharePoint.SPList list)
        {
            bool result = false;
            if (user != null)
            {
                result = ((list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems)) &&
                    (list.DoesUserHavePermissions(user, SPBasePermissions.EmptyMask)));
            }
            else
            {
                result = (((SPBasePermissions.ViewListItems) & list.AnonymousPermMask64) == SPBasePermissions.ViewListItems);
            }
            return result;
        }

        internal static bool DoesUserHaveViewItemsPermission(Microsoft.SharePoint.SPListItem item)
        {
            return item.DoesUserHavePermissions(SPBasePermissions.ViewListItems);
        }

        /// <summary>
        /// Unlike the list overload, a null user is not treated as anonymous here and simply gets
        /// false.
        /// </summary>
        internal static bool DoesUserHaveViewItemsPermission(Microsoft.SharePoint.SPUser user, Microsoft.SharePoint.SPListItem item)
        {
            bool result = false;
            if (user != null)
            {
                result = item.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems);
            }
            return result;
        }

        internal static bool DoesUserHaveViewItemsPermission(string userName, SPListItem item)
        {
            bool result = false;
            SPPrincipal spPrincipal = PeopleUtility.EnsurePeople(item.Web, userName);
            if (spPrincipal != null)
            {
                SPUser spUser = spPrincipal as SPUser;
                result = item.DoesUserHavePermissions(spUser, SPBasePermissions.ViewListItems);
            }
            return result;
        }

        internal static bool DoesUserHaveAddItemsPermission(string userName, SPList list)
        {
            bool result = false;
            SPPrincipal spPrincipal = PeopleUtility.EnsurePeople(list.ParentWeb, userName);
            if (spPrincipal != null)
            {
                SPUser spUser = spPrincipal as SPUser;
                result = list.DoesUserHavePermissions(spUser, SPBasePermissions.AddListItems);
            }
            return result;
        }

        /// <summary>
        /// A null user falls back to the list's anonymous mask, as in the list view check.
        /// </summary>
        internal static bool DoesUserHaveAddItemsPermission(SPUser user, SPList list)
        {
            bool result = false;
            if (user != null)
            {
                result = list.DoesUserHavePermissions(user, SPBasePermissions.AddListItems);
            }
            else
            {
                result = ((SPBasePermissions.AddListItems & list.AnonymousPermMask64) == SPBasePermissions.AddListItems);
            }
            return result;
        }

        internal static bool DoesUserHaveEditItemsPermission(SPListItem item)
        {
            return item.DoesUserHavePermissions(SPBasePermissions.EditListItems);
        }

        /// <summary>
        /// A null user gives false; there is no anonymous fallback for editing an item.
        /// </summary>
        internal static bool DoesUserHaveEditItemsPermission(SPUser user, SPListItem item)
        {
            bool result = false;
            if (user != null)
            {
                result = item.DoesUserHavePermissions(user, SPBasePermissions.EditListItems);
            }

            return result;
        }

        internal static bool DoesUserHaveEditItemsPermission(string userName, SPListItem item)
        {
            bool result = false;
            SPPrincipal spPrincipal = PeopleUtility.EnsurePeople(item.Web, userName);
            if (spPrincipal != null)
            {
                SPUser spUser = spPrincipal as SPUser;
                result = item.DoesUserHavePermissions(spUser, SPBasePermissions.EditListItems);
            }
            return result;
        }

        internal static bool DoesUserHaveEditItemsPermission(SPUser user, SPList list)
        {
            return list.DoesUserHavePermissions(user, SPBasePermissions.EditListItems);
        }

        internal static bool DoesUserHaveDeleteItemsPermission(SPUser user, SPList list)
        {
            return list.DoesUserHavePermissions(user, SPBasePermissions.DeleteListItems);
        }

        internal static bool DoesUserHaveDeleteItemsPermission(string userName, SPList list)
        {
            bool result = false;
            SPPrincipal spPrincipal = PeopleUtility.EnsurePeople(list.ParentWeb, userName);
            if (spPrincipal != null)
            {
                SPUser spUser = spPrincipal as SPUser;
                result = list.DoesUserHavePermissions(spUser, SPBasePermissions.DeleteListItems);
            }
            return result;
        }

        /// <summary>
        /// Checks ViewListItems only, without the EmptyMask test or the anonymous fallback used by
        /// DoesUserHaveViewItemsPermission.
        /// </summary>
        internal static bool CanUserViewItems(SPUser user, SPList list)
        {
            return list.DoesUserHavePermissions(user, SPBasePermissions.ViewListItems);

        }

        internal static bool DoesUserHaveManageWebPartPermission(SPWeb web)
        {
            return web.DoesUserHavePermissions(SPBasePermissions.AddAndCustomizePages);
        }

        internal static bool DoesUserHaveManageWebPartPermission(string userName, SPWeb web)
        {
            return web.DoesUserHavePermissions(userName, SPBasePermissions.AddAndCustomizePages);
        }

        /// <summary>
        /// Grants management from the calendar profile, not from SharePoint rights: the user's
        /// login name must equal the profile author or appear in its permission people list, with
        /// plain string comparison.
        /// </summary>
        internal static bool DoesUserHaveManageWebPartPermission(SPUser user, CalendarProfile profile)
        {
            return user.LoginName.Equals(profile.Author)
                || profile.Permission.People.Contains(user.LoginName);
        }

        /// <summary>
        /// Appends "?v=" and ProductVersion, e.g. "calendar.js" becomes "calendar.js?v=" followed
        /// by the version, so the URL changes whenever ProductVersion changes; the input is assumed
        /// to carry no query string of its own.
        /// </summary>
        internal static string AddVersionSuffix(string url)
        {
            return string.Format("{0}?v={1}", url, ProductVersion);
        }

        /// <summary>
        /// Returns false for an empty field name, or when the internal name does not resolve to a
        /// date/time field; only a DateOnly display format gives true.
        /// </summary>
        internal static bool IsDateOnlyField(SPList list, string fieldName)
        {
            bool isDateOnlyField = false;
            if (!string.IsNullOrEmpty(fieldName))
            {
                SPFieldDateTime field = list.Fields.GetFieldByInternalName(fieldName) as SPFieldDateTime;
                if (field != null)
                {
                    isDateOnlyField = (field.DisplayFormat == SPDateTimeFieldFormatType.DateOnly);
                }
            }
            return isDateOnlyField;
        }

        /// <summary>
        /// Looks up a resource manager for the current UI culture's LCID on every access, so text
        /// follows the culture of the calling thread.
        /// </summary>
        internal static SPBResourceManager ResourceManager
        {
            get
            {
                UInt32 currentCultureId = (UInt32)CultureInfo.CurrentUICulture.LCID;
                return SPBResourceManager.GetManager(ProjectName, currentCultureId);
            }
        }


        private static bool IsPublishingWeb()
        {
            return PublishingWeb.IsPublishingWeb(SPContext.Current.Web);
        }

        #region Cookies

        /// <summary>
        /// Only tests whether the AgendaViewMode cookie was sent; its value is not examined.
        /// </summary>
        public static bool IsExistAgendViewCookie()
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies["AgendaViewMode"];
            return cookie != null;
        }


        /// <summary>
        /// True only when the cookie value is exactly "week" (case-sensitive); a missing cookie or
        /// any other value gives false.
        /// </summary>
        public static bool IsWeekAgendViewMode()
        {
            bool showByWeek = false;
            HttpCookie cookie = HttpContext.Current.Request.Cookies["AgendaViewMode"];
            if (cookie != null)
            {
                string agendViewMode = cookie.Value;
                if (agendViewMode == "week")
                {
                    showByWeek = true;
                }
            }

            return showByWeek;
        }


        /// <summary>
        /// Maps the cookie values "day", "week" and "month" to the view enum. Both a missing cookie
        /// and an unrecognized value return null, so callers cannot tell the two apart.
        /// </summary>
        public static AgendViewShow? getAgendaViewShowModeFromCookie()
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies["AgendaViewMode"];
            if (cookie == null) return null;

            switch (cookie.Value)
            {
                case "day":
                    return AgendViewShow.ByDay;
                case "week":
                    return AgendViewShow.ByWeek;
                case "month":
                    return AgendViewShow.ByMonth;
                default:
                    return null;
            }
        }
        #endregion
    }
}
