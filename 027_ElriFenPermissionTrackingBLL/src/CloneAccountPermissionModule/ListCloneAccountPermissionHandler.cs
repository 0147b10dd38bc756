/*
 * Clones an account's permissions on a list or library as one link in a chain of handlers;
 * requests for any other item type go to Successor unchanged. ClonePermission finds the SPList in
 * one of two ways: it takes the securable object already on the context, or it opens the site, web
 * and list named by the row's IDs. It records the list's title and URL in Scope and Url. It copies
 * direct permissions only when IsCloneDirectlyPermission is set, then copies groups against the
 * list's parent web.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PolicyModule;
using ElriFen.EnterpriseSolution.DAL.Policies;
using ElriFen.PermissionTracking.BLL.FolderModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    internal class ListCloneAccountPermissionHandler : CloneAccountPermissionHandler
    {
        public override string HandleRequest(CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            // Lists and libraries share this handler; any other type is passed down the chain and
            // that handler's result is returned.
            if (cloneAccountPermissionContext.ItemType == DataGridItemType.List || cloneAccountPermissionContext.ItemType == DataGridItemType.Library)
            {
                this.OperationLog =cloneAccountPermissionContext.OperationLogInfo;
                var item = cloneAccountPermissionContext.ItemRow as ListRow;
                ClonePermission(item, cloneAccountPermissionContext);
                // The same text is returned whenever ClonePermission finishes, because any failure
                // inside it leaves as an exception.
                return "Sucessful.";
            }
            else
                return Successor.HandleRequest(cloneAccountPermissionContext);
        }
        public void ClonePermission(ListRow listRow, CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            if (cloneAccountPermissionContext.SecurableObject != null)
            {
                var spList = cloneAccountPermissionContext.SecurableObject as SPList;
                Scope = spList.Title;
                // Example: a parent web URL of W and a root folder URL of Lists/Tasks give
                // W/Lists/Tasks.
                Url = string.Format("{0}/{1}", spList.ParentWeb.Url, spList.RootFolder.Url);
                if (cloneAccountPermissionContext.IsCloneDirectlyPermission)
                {
                    CopyDirectlyPermission(cloneAccountPermissionContext, spList, spList.ParentWeb);
                }
                // Group copying runs whether or not direct permissions were copied.
                CopyGroup(cloneAccountPermissionContext, spList.ParentWeb);
            }
            else
            {
                // The site and web are opened here and disposed when the blocks end; on the other
                // branch the list and its web come from the context and are not disposed here.
                using (var siteCollection = GetSiteById(new Guid(listRow.SiteId), SPUrlZone.Default))
                {
                    using (var web = GetWebById(siteCollection, new Guid(listRow.WebId), string.Empty))
                    {
                        var id = listRow.Id;
                        // When the row carries no Id, its ListId names the list instead.
                        if (string.IsNullOrEmpty(listRow.Id))
                            id = listRow.ListId;
                        var list = GetListById(web, new Guid(id), listRow.Title); 
                        Scope = list.Title;
                        Url = string.Format("{0}/{1}", web.Url, list.RootFolder.Url);
                        if (cloneAccountPermissionContext.IsCloneDirectlyPermission)
                        {
                            CopyDirectlyPermission(cloneAccountPermissionContext, list, web);
                        }
                        CopyGroup(cloneAccountPermissionContext, web);
                    }
                }
            }
        }
    }
}
