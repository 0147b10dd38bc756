using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Collections.Generic;
using System.Linq;
using ElriFen.PermissionTracking.BLL.SecurableObjectModule;

namespace ElriFen.PermissionTracking.BLL.WebModule
{
    /// <summary>
    /// Wraps one web and its securable-object helper; callers must dispose it to release the opened
    /// site and web.
    /// </summary>
    public class WebEntity : IWebEntity, System.IDisposable
    {
        private SPSite CurrentSite { get; set; }
        private SPWeb CurrentWeb { get; set; }
        private SecurableObjectEntity SecurableObject { get; set; }
        public WebEntity(System.Guid siteId, System.Guid webId)
            : this(siteId, webId, SPUrlZone.Default)
        {
        }

        public WebEntity(System.Guid siteId, System.Guid webId, SPUrlZone urlZone)
        {
            // The site is kept open with the web opened from it (disposing the site closes that
            // web); both are disposed by Dispose.
            CurrentSite = new SPSite(siteId, urlZone);
            CurrentWeb = CurrentSite.OpenWeb(webId);
            SecurableObject = new SecurableObjectEntity(CurrentWeb);
        }

        /// <summary>
        /// Only the direct child webs are returned, not deeper descendants.
        /// </summary>
        public List<SPWeb> GetNextLevelSubWebs()
        {
            return CurrentWeb.Webs.Cast<SPWeb>().ToList();
        }

        /// <summary>
        /// Hidden lists are left out, so system lists do not show up as children of the web.
        /// </summary>
        public List<SPList> GetNextLevelSubLists()
        {
            return (from SPList lst in CurrentWeb.Lists where !lst.Hidden select lst).ToList();
        }

        /// <summary>
        /// Returns early when the web already has unique permissions, so existing unique
        /// assignments are not broken again.
        /// </summary>
        public void BreakInheritance()
        {
            if (CurrentWeb.HasUniqueRoleAssignments)
            {
                return;
            }
            SecurableObject.BreakInheritance(CurrentWeb);
        }

        /// <summary>
        /// Returns early when the web already inherits, so only a web with unique permissions is
        /// reset to inherit.
        /// </summary>
        public void InheritInheritance()
        {
            if (!CurrentWeb.HasUniqueRoleAssignments)
            {
                return;
            }
            SecurableObject.InheritInheritance(CurrentWeb);
        }

        /// <summary>
        /// Unlike BreakInheritance above, this breaks inheritance without first checking
        /// HasUniqueRoleAssignments; direct removal and group removal are controlled separately by
        /// the two flags.
        /// </summary>
        public void RemovePermission(bool removeFromGroup, bool removeDirectly, string[] logins)
        {
            SecurableObject.BreakInheritance(CurrentWeb);
            if (removeDirectly)
            {
                SecurableObject.RemoveUserPermission(CurrentWeb, logins);
            }

            if (removeFromGroup)
            {
                SecurableObject.RemoveGroupsUserBelongsTo(logins);
            }
        }


        /// <summary>
        /// Disposes the web before the site that opened it; the null checks cover a constructor
        /// that failed partway through.
        /// </summary>
        public void Dispose()
        {
            if (CurrentWeb != null)
            {
                CurrentWeb.Dispose();
            }
            if (CurrentSite != null)
            {
                CurrentSite.Dispose();
            }
        }


        public bool IsRootWeb
        {
            get { return CurrentWeb.IsRootWeb; }
        }
    }
}
