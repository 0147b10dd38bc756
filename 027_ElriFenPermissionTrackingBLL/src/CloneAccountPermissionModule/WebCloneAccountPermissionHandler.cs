/*
 * Clones permissions for rows that are a site or a web, as one link in a chain of handlers, and
 * passes any other item type to the successor. It gets the SPWeb either from the securable object
 * already in the context or by opening the site and web from the row's ids. It then records the
 * web's title and URL and copies directly assigned permissions only when the context asks.
 * CopyGroup is always called.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.SystemInterface.CloneAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    internal class WebCloneAccountPermissionHandler : CloneAccountPermissionHandler
    {
        public override string HandleRequest(CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            if (cloneAccountPermissionContext.ItemType == DataGridItemType.Site || cloneAccountPermissionContext.ItemType == DataGridItemType.Web)
            {
                OperationLog = cloneAccountPermissionContext.OperationLogInfo;
                ClonePermission(cloneAccountPermissionContext.ItemRow as WebRow, cloneAccountPermissionContext);
                return "Sucessful";
            }
            else
            {
                return Successor.HandleRequest(cloneAccountPermissionContext);
            }
        }

        private void ClonePermission(WebRow webRow, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            if (cloneAccountPermissionContext.SecurableObject != null)
            {
                // A web supplied by the context is used as is and is not disposed here; only the
                // site and web opened in the else branch are disposed.
                var web = cloneAccountPermissionContext.SecurableObject as SPWeb;
                Scope = web.Title;
                Url = web.Url;

                if (cloneAccountPermissionContext.IsCloneDirectlyPermission)
                {
                    CopyDirectlyPermission(cloneAccountPermissionContext, web, web);
                }

                CopyGroup(cloneAccountPermissionContext, web);
            }
            else
            {
                // The row's title goes to GetSiteById only for a site row; a web row passes an
                // empty string. SiteId and WebId must be valid Guid strings or the Guid
                // constructor throws.
                using (var site = GetSiteById(new Guid(webRow.SiteId), SPUrlZone.Default, webRow.ItemType.Equals(DataGridItemType.Site.ToString()) ? webRow.Title : string.Empty))
                {
                    using (var web = GetWebById(site, new Guid(webRow.WebId), webRow.Title))
                    {
                        Scope = web.Title;
                        Url = web.Url;

                        if (cloneAccountPermissionContext.IsCloneDirectlyPermission)
                        {
                            CopyDirectlyPermission(cloneAccountPermissionContext, web, web);
                        }

                        CopyGroup(cloneAccountPermissionContext, web);
                    }
                }
            }
        }
    }
}
