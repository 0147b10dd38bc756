using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.BLL.SecurableObjectModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using ElriFen.Core.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.ListModule
{
    /// <summary>
    /// Wraps one list and applies inheritance and permission changes through SecurableObjectEntity.
    /// </summary>
    public class ListEntity : IListEntity
    {
        private SPList CurrentList { get; set; }

        private SecurableObjectEntity SecurableObject { get; set; }

        public ListEntity(Guid siteId, Guid webId, Guid listId)
            : this(siteId, webId, listId, SPUrlZone.Default)
        {
        }

        public ListEntity(Guid siteId, Guid webId, Guid listId, SPUrlZone urlZone)
        {
            using (SPSite site = new SPSite(siteId, urlZone))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    CurrentList = web.Lists[listId];
                    SecurableObject = new SecurableObjectEntity(web);
                }
            }
        }

        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [NotThrowException]
        public void BreakInheritance()
        {
            SecurableObject.BreakInheritance(CurrentList);
        }

        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public void InheritInheritance()
        {
            SecurableObject.InheritInheritance(CurrentList);
        }

        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public void RemovePermission(bool removeFromGroup, bool removeDirectly, string[] logins)
        {
            // Breaking inheritance first gives the list its own role assignments, so removals do
            // not change the parent's permissions.
            SecurableObject.BreakInheritance(CurrentList);
            if (removeDirectly)
            {
                SecurableObject.RemoveUserPermission(CurrentList, logins);
            }
            // Group removal runs after direct removal, and either step can be skipped
            // independently.
            if (removeFromGroup)
            {
                SecurableObject.RemoveGroupsUserBelongsTo(logins);
            }
        }
    }
}
