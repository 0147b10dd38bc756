
/*
 * Serves as the base for application layout pages that edit a calendar web part's settings. On
 * init it reads the web part's id and page URL from the query string and redirects to the web's
 * URL if they cannot be read. On the first, non-postback request it loads the calendar profile
 * stored as XML in the web part, or creates and saves a new one. Every request then checks the
 * license and redirects away when it is invalid. LoadCalendarProfile and SaveProfile reach the web
 * part through the shared-scope web part manager of the page at WebPartUrl, so WebPartId and
 * WebPartUrl must be set first.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

using System;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls.WebParts;

using ElriFen.License;
using ElriFen.Calendar.Model;
using ElriFen.Common.Xml;
using ElriFen.SharePoint.Security;

using WebPart = System.Web.UI.WebControls.WebParts.WebPart;

namespace ElriFen.Calendar
{
    public class PageBase : UnsecuredLayoutsPageBase
    {
        private SPRegionalSettings regionalSettings;
        /// <summary>
        /// Set only when a stored profile exists but cannot be deserialized, so that
        /// InitCalendarProfile does not overwrite it with an empty one.
        /// </summary>
        private bool profileLoadFailed;
        protected string pageTitle = string.Empty;
        protected string pageDescription = string.Empty;
        /// <summary>
        /// Returns true, so the layouts page base does not require an authenticated user.
        /// </summary>
        protected override bool AllowAnonymousAccess
        {
            get
            {
                return true;
            }
        }
        protected SPRegionalSettings RegionalSettings
        {
            get
            {
                // Read once from the current context and reused for the rest of the request.
                if (regionalSettings == null)
                {
                    regionalSettings = SPContext.Current.RegionalSettings;
                }
                return regionalSettings;
            }
        }
        protected string WebPartId
        {
            get;
            set;
        }
        protected string WebPartUrl
        {
            get;
            set;
        }
        protected string WebPartName
        {
            get;
            set;
        }
        protected string WebPartDescription
        {
            get;
            set;
        }
        protected CalendarProfile CalendarProfile
        {
            get;
            set;
        }
        protected bool IsValidLicense
        {
            get;
            set;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Runs after the base init; once OnInit returns, WebPartId, WebPartUrl and
            // IsValidLicense are set for derived pages.
            InternalOnInit(e);
        }

        /// <summary>
        /// Loads the calendar profile.
        /// </summary>
        protected CalendarProfile LoadCalendarProfile()
        {
            CalendarProfile profile = null;
            ProjectGlobal.WriteTrace("LoadCalendarProfile");
            try
            {
                // Without both values the web part cannot be looked up, so the user is sent back
                // to the web's URL.
                if (!string.IsNullOrEmpty(WebPartUrl) && !string.IsNullOrEmpty(WebPartId))
                {
                    using (SPLimitedWebPartManager spLimitedWebPartManager = SPControl.GetContextWeb(HttpContext.Current).
                        GetLimitedWebPartManager(WebPartUrl, PersonalizationScope.Shared))
                    {
                        WebPart webPart = spLimitedWebPartManager.WebParts[WebPartId];
                        if (webPart != null)
                        {
                            CalendarWebPart googleCalendarWebpart = webPart as CalendarWebPart;

                            // Title and description are captured even when the profile itself
                            // fails to deserialize.
                            WebPartName = googleCalendarWebpart.DisplayTitle;
                            WebPartDescription = googleCalendarWebpart.Description;
                            try
                            {
                                profile = XmlSerializerT<CalendarProfile>.Deserialize(googleCalendarWebpart.ProfileInfo);
                            }
                            catch (Exception ex)
                            {
                                // An empty ProfileInfo counts as having no profile yet and leaves
                                // the flag false, so a fresh profile may be saved; only a
                                // non-empty value that fails to parse sets the flag.
                                profileLoadFailed = !string.IsNullOrEmpty(googleCalendarWebpart.ProfileInfo);
                                ProjectGlobal.WriteTrace(ex);
                            }
                        }
                        else
                        {
                            ProjectGlobal.WriteTrace("webpart is null");
                            // A web part id that is not found on the page sends the user back to
                            // that page.
                            Response.Redirect(WebPartUrl);
                        }
                    }
                }
                else
                {
                    ProjectGlobal.WriteTrace("WebPartUrl WebPartId is null");
                    Page.Response.Redirect(Web.Url);
                }
            }
            catch (Exception ex)
            {
                // Any other failure is only traced and the method returns null, which
                // InitCalendarProfile treats as having no profile.
                ProjectGlobal.WriteTrace(ex);
            }

            return profile;
        }

        /// <summary>
        /// Saves the profile.
        /// </summary>
        protected void SaveProfile(CalendarProfile profile)
        {
            try
            {
                // Does nothing when the id or URL is missing or the web part is not found; errors
                // are traced and not rethrown.
                if (!string.IsNullOrEmpty(WebPartUrl) && !string.IsNullOrEmpty(WebPartId))
                {
                    SPWeb contextWeb = SPControl.GetContextWeb(HttpContext.Current);
                    using (SPLimitedWebPartManager spLimitedWebPartManager = contextWeb
                        .GetLimitedWebPartManager(WebPartUrl, PersonalizationScope.Shared))
                    {
                        // SharePoint rejects updates made while handling a GET request unless
                        // AllowUnsafeUpdates is set; the finally block resets it even when saving
                        // throws.
                        contextWeb.AllowUnsafeUpdates = true;
                        try
                        {
                            WebPart webPart = spLimitedWebPartManager.WebParts[WebPartId];
                            if (webPart != null)
                            {
                                CalendarWebPart googleCalendarWebpart = webPart as CalendarWebPart;

                                // The whole profile is serialized to XML and replaces what
                                // ProfileInfo held before.
                                googleCalendarWebpart.ProfileInfo = XmlSerializerT<CalendarProfile>.Serialize(profile);
                                // SaveChanges persists the web part's properties, and the web
                                // itself is updated afterwards.
                                spLimitedWebPartManager.SaveChanges(googleCalendarWebpart);
                                contextWeb.Update();
                            }
                        }
                        catch (Exception ex)
                        {
                            ProjectGlobal.WriteTrace(ex);
                        }
                        finally
                        {
                            contextWeb.AllowUnsafeUpdates = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
            }
        }

        private void InternalOnInit(EventArgs e)
        {
            try
            {
                // If a query key is missing, the indexer returns null, so ToString throws and the
                // catch redirects to the web's URL. The URL value is decoded because it arrives
                // encoded as a query value.
                WebPartId = Request.QueryString[ProjectGlobal.WebPartIdKey].ToString();
                WebPartUrl = SPHttpUtility.UrlKeyValueDecode(Request.QueryString[ProjectGlobal.WebPartUrlKey].ToString());
            }
            catch (Exception ex)
            {
                ProjectGlobal.WriteTrace(ex);
                Page.Response.Redirect(Web.Url);
            }
            // The profile is loaded only on the first request, not on postbacks.
            if (!IsPostBack)
            {
                InitCalendarProfile();
            }
            // The license is checked on every request, postbacks included.
            ValidateLicense();
        }

        private void InitCalendarProfile()
        {
            // A profile that is already set is kept; otherwise one is loaded from the web part.
            if (CalendarProfile == null)
            {
                CalendarProfile = LoadCalendarProfile();
            }
            if (CalendarProfile == null)
            {
                CalendarProfile = new CalendarProfile();
                SPUser user = SPContext.Current.Web.CurrentUser;
                // The new profile records the current user's login, or an empty string for
                // anonymous access, along with the UTC creation time.
                CalendarProfile.Author = user != null ? user.LoginName : string.Empty;
                CalendarProfile.Created = DateTime.UtcNow;
                // Saving is skipped when a stored profile exists but failed to parse, so
                // unreadable data is not replaced; in that case the new profile lives only in
                // memory for this request.
                if (!profileLoadFailed)
                {
                    SaveProfile(CalendarProfile);
                }
            }
        }

        private void ValidateLicense()
        {
            LicenseUtilityEx util = ProjectGlobal.GetLicenseUtil(SPContext.Current.Web);
            IsValidLicense = util.LicenseValid;

            if (!IsValidLicense)
            {
                // With an invalid license, the user goes to the web part's page when it is known,
                // and otherwise to the web's URL.
                if (!string.IsNullOrEmpty(WebPartUrl))
                {
                    Response.Redirect(WebPartUrl);
                }
                else
                {
                    Response.Redirect(Web.Url);
                }
            }
        }






        /// <summary>
        /// Builds the default calendar profile.
        /// </summary>
        private void BuildDefaultCalendarProfile()
        {
            // The user is read from the request's context before the delegate runs; inside the
            // delegate, the elevated web's CurrentUser serves only as a fallback for the login
            // name.
            SPUser user = SPContext.Current.Web.CurrentUser;
            SecurityUtility.RunWithSystemAccountPrivileges(Site, delegate (SPSite delegateSite)
            {
                using (SPWeb delegateWeb = delegateSite.OpenWeb(Web.ID))
                {
                    CalendarProfile = new CalendarProfile();
                    CalendarProfile.Author = user != null ? user.LoginName : delegateWeb.CurrentUser.LoginName;
                    DateTime now = DateTime.UtcNow;
                    CalendarProfile.Created = now;

                    try
                    {
                        string listRelativeUrl = ProjectGlobal.GetListRelativeUrl(DefaultCalendarListUrl, delegateWeb.ServerRelativeUrl);
                        SPList list = delegateWeb.GetList(listRelativeUrl);
                        // The accessor is added only when the list is found and the user has
                        // view-items permission on it.
                        if (list != null && ProjectGlobal.DoesUserHaveViewItemsPermission(user, list))
                        {
                            SPListAccessorProfile profile = new SPListAccessorProfile();
                            profile.ID = Guid.NewGuid();
                            profile.Title = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MainPageCalendarListDefaultCalendarTitle);
                            // Title, EventDate, EndDate, Location, Description and fAllDayEvent
                            // are the internal field names of the standard SharePoint events list,
                            // which matches the Events template set below.
                            profile.SummaryColumnName = "Title";
                            profile.TitleColumnName = "Title";
                            profile.StartDateColumnName = "EventDate";
                            profile.EndDateColumnName = "EndDate";
                            profile.LocationColumnName = "Location";
                            profile.DescColumnName = "Description";
                            profile.IsAllDayColumnName = "fAllDayEvent";
                            profile.IsDefaultAccessor = true;
                            profile.Enabled = true;
                            profile.Readonly = false;
                            profile.AccessorType = CalendarAccessorType.SPList;
                            profile.ListBaseTemplate = (int)SPListTemplateType.Events;
                            profile.ByDefaultColor = true;
                            profile.WebId = delegateWeb.ID;
                            profile.WebName = delegateWeb.Name;
                            profile.WebUrl = delegateWeb.Url;
                            profile.WebRelativeUrl = delegateWeb.ServerRelativeUrl;
                            profile.ListName = list.RootFolder.Name;
                            profile.ListUrl = DefaultCalendarListUrl;
                            // The form URLs are built from the resolved list path and URL-encoded,
                            // while ListUrl above keeps the default path as given.
                            profile.NewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/NewForm.aspx", listRelativeUrl), true);
                            profile.ViewItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/DispForm.aspx", listRelativeUrl), true);
                            profile.EditItemUrl = SPHttpUtility.UrlPathEncode(string.Format("{0}/EditForm.aspx", listRelativeUrl), true);
                            profile.Modified = now;
                            profile.ModifiedBy = user.Name;
                            CalendarProfile.AccessorProfiles.Add(profile);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here is traced, and the profile is still saved, without the
                        // accessor.
                        ProjectGlobal.WriteTrace(ex);
                    }

                    CalendarUtility.SaveProfile(CalendarProfile, delegateWeb, WebPartId, WebPartUrl);
                }
            });
        }

        /// <summary>
        /// Default calendar list path, passed with the web's server-relative URL to
        /// GetListRelativeUrl to locate the list.
        /// </summary>
        protected static readonly string DefaultCalendarListUrl = "/Lists/Calendar";
    }
}
