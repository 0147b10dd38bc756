namespace ElriFen.PermissionTracking.BLL.WebApplicationModule
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using ElriFen.Core.Aop.WrapAttribute;
    using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
    using ElriFen.PermissionTracking.SystemInterface.WebApplicationModule;
    using Microsoft.SharePoint.Administration;
    using ElriFen.SharePoint.Aop.WrapAttribute;

    public class WebApplicationManager : IWebApplicationManager
    {
        /// <summary>
        /// Gets the web application site collection.
        /// </summary>
        /// <param name="webAppId">The web application id.</param>
        /// <returns>
        /// SPSiteCollection instance.
        /// </returns>
        [SPDoesNotCatchAccessDeniedException, NotThrowException, LogException]
        public SPSiteCollection GetWebApplicationSiteCollection(Guid webAppId)
        {
            // The indexer on WebApplications returns null for an unknown id, so reading Sites then
            // throws and the wrap attributes handle it.
            SPWebApplication webApplication = SPWebService.ContentService.WebApplications[webAppId];
            return webApplication.Sites;
        }

        /// <summary>
        /// Gets the root webs.
        /// </summary>
        /// <param name="webAppId">The web application id.</param>
        /// <returns>
        /// List&lt;WebRow&gt; instances.
        /// </returns>
        [SPDoesNotCatchAccessDeniedException, NotThrowException, LogException]
        public List<WebRow> GetRootWebs(Guid webAppId)
        {
            List<WebRow> list = new List<WebRow>();
            SPSiteCollection webApplicationSiteCollection = this.GetWebApplicationSiteCollection(webAppId);
            // Each SPSite from this enumeration is disposed after its row is built.
            foreach (Microsoft.SharePoint.SPSite site in webApplicationSiteCollection)
            using (site)
            {
                // One row per site collection, and it describes only the root web; for a root web,
                // Id and WebId hold the same value.
                WebRow item = new WebRow {
                    Id = site.RootWeb.ID.ToString(),
                    ItemType = DataGridItemType.RootWeb.ToString(),
                    HasUniquePermission = site.RootWeb.HasUniqueRoleAssignments,
                    SiteId = site.ID.ToString(),
                    WebId = site.RootWeb.ID.ToString(),
                    Title = site.RootWeb.Title
                };
                list.Add(item);
            }
            return list;
        }
    }
}
