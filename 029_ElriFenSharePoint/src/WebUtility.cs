/*
 * Static SharePoint helpers that do not depend on one another. They list the webs a user can open,
 * derive a list's folder URL from its views, hand out per-request control IDs, convert times
 * between server and web time zones, look up folders returning null on failure, and write property
 * bags under raised privileges through SecurityUtility. The only shared state is the ID counter
 * kept in the current request's Items.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Globalization;
using Microsoft.SharePoint.WebControls;
using System.Collections.Generic;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;

namespace ElriFen.SharePoint
{
    public static class WebUtility
    {
        #region GetAllCanOpenWebIds
        /// <summary>
        /// An empty siteId returns an empty list. A null user falls back to the context web's user
        /// when an SPContext exists.
        /// </summary>
        public static List<Guid> GetAllCanOpenWebIds(Guid siteId, SPUser currentUser)
        {
            List<Guid> webIds = new List<Guid>();
            if (siteId != Guid.Empty)
            {
                if (currentUser == null && SPContext.Current != null)
                {
                    currentUser = SPContext.Current.Web.CurrentUser;
                }
                SecurityUtility.RunWithSystemAccountPrivileges (siteId, delegate(SPSite delegateSite)
                {
                    // Each SPWeb opened from AllWebs is disposed by the using block, since
                    // enumerating AllWebs opens a new web object each time.
                    foreach (SPWeb current in delegateSite.AllWebs)
                    {
                        using (current)
                        {
                            // With a known user, the check uses that user's login name. With none,
                            // it uses the overload that checks the web's own current user.
                            if ((currentUser != null && current.DoesUserHavePermissions(currentUser.LoginName, SPBasePermissions.Open)) || currentUser == null && (current.DoesUserHavePermissions(SPBasePermissions.Open)))
                            {
                                webIds.Add(current.ID);
                            }
                        }
                    }
                });
            }
            return webIds;
        }
        #endregion

        #region GetListUrl

        /// <summary>
        /// Spaces are encoded as %20 on both sides of each comparison, so URLs with and without
        /// encoded spaces match.
        /// </summary>
        private static readonly string UrlBlankString = "%20";
        /// <summary>
        /// Returns the list's folder URL, taken from its default view URL minus the page name. For
        /// example, /sites/a/Lists/My List/AllItems.aspx gives /sites/a/Lists/My%20List.
        /// </summary>
        public static string GetListUrl(SPList list)
        {
            string defaultViewUrl = list.DefaultViewUrl;
            int index = defaultViewUrl.LastIndexOf('/');

            string defaultViewUrlFolder = defaultViewUrl.Substring(0, index).Replace(" ", UrlBlankString);
            string webUrl = list.ParentWebUrl.Replace(" ", UrlBlankString);
            // When the default view sits directly in the web folder, its path says nothing about
            // the list. The first non-hidden view stored elsewhere decides instead, and if none
            // exists an exception is thrown.
            if (defaultViewUrlFolder == webUrl)
            {
                for (int i = 0; i < list.Views.Count; i++)
                {
                    if (!list.Views[i].Hidden)
                    {
                        string viewUrl = list.Views[i].ServerRelativeUrl;
                        int viewSlashIndex = viewUrl.LastIndexOf('/');
                        if (viewSlashIndex >= 0)
                        {
                            string viewUrlFolder = viewUrl.Substring(0, viewSlashIndex).Replace(" ", UrlBlankString);
                            if (viewUrlFolder != webUrl)
                            {
                                return viewUrlFolder;
                            }
                        }
                    }
                }

                throw new Exception("Can not find a view to descide list url");
            }
            else
            {
                return defaultViewUrlFolder;
            }
        }
        public static string GetListFullUrl(SPList list)
        {
            // MakeFullUrl turns the server-relative list URL into an absolute one on the site's
            // host.
            return list.ParentWeb.Site.MakeFullUrl(GetListUrl(list));
        }

        #endregion GetListUrl


        #region GetUniqueControlId

        /// <summary> 
        /// 在页面中获得顺序号不会重复的ID
        /// </summary> 
        /// <param name="baseName">ID基本名称,比如：ModalDialog</param> 
        /// <returns></returns>
        private static readonly string GETUNIQUECONTROLID = "GetUniqueControlId";
        /// <summary>
        /// The counter lives in HttpContext.Current.Items, so it needs a current request and
        /// restarts at 0 for each one. It is shared by all base names, so Dialog then Panel yield
        /// Dialog0 and Panel1. An empty baseName uses GetUniqueControlId as the prefix.
        /// </summary>
        public static string GetUniqueControlId(string baseName)
        {
            int id = 0;
            object oId = HttpContext.Current.Items[GETUNIQUECONTROLID];
            if (oId != null)
            {
                id = (int)oId + 1;
            }
            HttpContext.Current.Items[GETUNIQUECONTROLID] = id;
            string idBase = baseName;
            if (string.IsNullOrEmpty(idBase))
            {
                idBase = GETUNIQUECONTROLID;
            }
            return string.Format("{0}{1}", idBase, id.ToString(CultureInfo.InvariantCulture));
        }
        #endregion



        public static DateTime ToWebLocalTime(SPWeb web, DateTime systemTime)
        {
            // The input is first normalised to UTC according to its Kind, then shifted into the
            // web's regional time zone.
            return web.RegionalSettings.TimeZone.UTCToLocalTime(systemTime.ToUniversalTime());
        }
        public static DateTime ToSystemTime(SPWeb web, DateTime webLocalTime)
        {
            // Reverse of ToWebLocalTime: web-zone time goes to UTC, then to the server's local
            // time.
            return web.RegionalSettings.TimeZone.LocalTimeToUTC(webLocalTime).ToLocalTime();
        }

        #region GetCurrentLoginName


        public static string GetCurrentLoginName(SPWeb web)
        {
            // Anonymous access gives an empty string, not null.
            string loginName = string.Empty;
            if (web.CurrentUser != null)
            {
                loginName = web.CurrentUser.LoginName; 
            }
            return loginName;
        }
        #endregion

        /// <summary>
        /// Returns null both when the folder does not exist and when GetFolder throws, so callers
        /// only need a null check.
        /// </summary>
        public static SPFolder GetExistedFolder(SPWeb web, Guid folderId)
        {
            SPFolder folder = null;
            try
            {
                folder = web.GetFolder(folderId);
                if (folder.Exists == false)
                {
                    folder = null;
                }
            }
            catch (Exception)
            {
                folder = null;
            }
            return folder;
        }
        public static SPFolder GetExistedFolder(SPWeb web, string folderUrl)
        {
            SPFolder folder = null;
            try
            {
                folder = web.GetFolder(folderUrl);
                if (folder.Exists == false)
                {
                    folder = null;
                }
            }
            catch (Exception)
            {
                folder = null;
            }
            return folder;
        }
        /// <summary>
        /// Saves the site property.
        /// </summary>
        /// <param name="site">The site.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void SaveSiteProperty(SPSite site, string key, string value)
        {
            SecurityUtility.RunWithSiteAdminPrivilege(site, delegate(SPSite delegateSite)
            {
                // Unsafe updates are allowed before writing so the property bag update is not
                // rejected.
                delegateSite.RootWeb.AllowUnsafeUpdates = true;
                delegateSite.RootWeb.Properties[key] = value;
                delegateSite.RootWeb.Properties.Update();
            });
        }
        /// <summary>
        /// Saves the web property.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void SaveWebProperty(SPWeb web, string key, string value)
        {
            SecurityUtility.RunWithElevatedPrivileges(web, delegate(SPWeb delegateWeb)
            {
                delegateWeb.AllowUnsafeUpdates = true;
                delegateWeb.Properties[key] = value;
                delegateWeb.Properties.Update();
            });
        }
        public static void RemoveWebProperty(SPWeb web, string key)
        {
            SecurityUtility.RunWithElevatedPrivileges(web, delegate(SPWeb delegateWeb)
            {
                delegateWeb.AllowUnsafeUpdates = true;
                // Clears the entry by storing null under the key, then saves the bag.
                delegateWeb.Properties[key] = null;
                
                delegateWeb.Properties.Update();
            });
        }
    }
}
