/*
 * Wraps one SharePoint list, given by site, web and list ids plus a URL zone, and breaks, restores
 * or trims its permissions through SecurableObjectEntity. Each public operation runs through
 * InOpenWeb, which opens the site and web for the length of the call, refreshes CurrentList and
 * SecurableObject, runs the action and then disposes both.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.BLL.SecurableObjectModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using ElriFen.Core.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.ListModule
{
    public class ListEntity : IListEntity
    {
        private SPList CurrentList { get; set; }

        private SecurableObjectEntity SecurableObject { get; set; }

        /// <summary>
        /// Uses SPUrlZone.Default as the zone.
        /// </summary>
        public ListEntity(Guid siteId, Guid webId, Guid listId)
            : this(siteId, webId, listId, SPUrlZone.Default)
        {
        }

        private Guid SiteId { get; set; }

        private Guid WebId { get; set; }

        private Guid ListId { get; set; }

        private SPUrlZone UrlZone { get; set; }

        /// <summary>
        /// Only the ids are kept; each member opens the site and web, and resolves CurrentList and
        /// SecurableObject, while it runs.
        /// </summary>
        public ListEntity(Guid siteId, Guid webId, Guid listId, SPUrlZone urlZone)
        {
            SiteId = siteId;
            WebId = webId;
            ListId = listId;
            UrlZone = urlZone;
        }

        /// <summary>
        /// CurrentList and SecurableObject are meaningful only inside the action; after the using
        /// blocks close they still point at the disposed web, so no code outside InOpenWeb should
        /// use them.
        /// </summary>
        private void InOpenWeb(Action action)
        {
            using (SPSite site = new SPSite(SiteId, UrlZone))
            {
                using (SPWeb web = site.OpenWeb(WebId))
                {
                    CurrentList = web.Lists[ListId];
                    SecurableObject = new SecurableObjectEntity(web);
                    action();
                }
            }
        }

        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [NotThrowException]
        public void BreakInheritance()
        {
            InOpenWeb(() => SecurableObject.BreakInheritance(CurrentList));
        }

        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public void InheritInheritance()
        {
            InOpenWeb(() => SecurableObject.InheritInheritance(CurrentList));
        }

        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public void RemovePermission(bool removeFromGroup, bool removeDirectly, string[] logins)
        {
            InOpenWeb(() =>
            {
            // Inheritance is broken before any removal, and this step runs even when both flags
            // are false.
            SecurableObject.BreakInheritance(CurrentList);
            if (removeDirectly)
            {
                SecurableObject.RemoveUserPermission(CurrentList, logins);
            }
            if (removeFromGroup)
            {
                // The group removal receives only the logins and not CurrentList.
                SecurableObject.RemoveGroupsUserBelongsTo(logins);
            }
            });
        }
    }
}
