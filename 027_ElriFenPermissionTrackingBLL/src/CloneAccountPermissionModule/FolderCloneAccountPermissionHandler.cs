/*
 * Copies one account's permissions on a folder, or on a folder shown from the recycle bin, and
 * passes every other item type on to the next handler in the chain. For a matching item it first
 * keeps the request's operation log, so later log entries go to that request. It then finds the
 * folder's list item in one of two ways: from the securable object already held by the context, or
 * by opening the site and web named by the row's ids. From that item it sets Scope and Url, copies
 * direct permissions when the context asks for it, and in both cases copies group membership last.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.BLL.CloneAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    class FolderCloneAccountPermissionHandler : CloneAccountPermissionHandler
    {
        #region ICloneAccountPermissionHandler Members

        public override string HandleRequest(CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            // Recycle-bin folders go through the same cloning as live folders.
            if (cloneAccountPermissionContext.ItemType == DataGridItemType.Folder ||
                cloneAccountPermissionContext.ItemType == DataGridItemType.RecycleBinFolder)
            {
                OperationLog = cloneAccountPermissionContext.OperationLogInfo;
                ClonePermission(cloneAccountPermissionContext.ItemRow as FolderRow, cloneAccountPermissionContext);
                return "Sucessful.";
            }
            // Any item that is not a folder goes to the next handler unchanged, and that handler's
            // result is returned.
            return Successor.HandleRequest(cloneAccountPermissionContext);
        }
        #endregion

        private void ClonePermission(FolderRow folderRow, 
            CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            // A securable object already in the context is used directly, without opening a site
            // or web. Only the other branch needs the row's site, web and folder ids.
            if (cloneAccountPermissionContext.SecurableObject != null)
            {
                SPListItem folderItem = cloneAccountPermissionContext.SecurableObject as SPListItem;
                Scope = folderItem.Folder.Name;
                // The folder's web-relative Url is joined to the parent web's Url with a slash.
                Url = string.Format("{0}/{1}", folderItem.ParentList.ParentWebUrl, folderItem.Folder.Url);
                if (cloneAccountPermissionContext.IsCloneDirectlyPermission)
                {
                    CopyDirectlyPermission(cloneAccountPermissionContext, folderItem.Folder.Item, folderItem.ParentList.ParentWeb);
                }
                CopyGroup(cloneAccountPermissionContext, folderItem.ParentList.ParentWeb);
                
            }
            else
            {
                // Both the site and the web are disposed when the block ends, so every use of
                // folderItem and web must stay inside it.
                using (SPSite site = this.GetSiteById(new Guid(folderRow.SiteId), SPUrlZone.Default))
                using (SPWeb web = this.GetWebById(site, new Guid(folderRow.WebId), string.Empty))
                {
                    // This throws SPException if the folder cannot be found, so nothing is copied
                    // and no Scope or Url is set for that request.
                    SPListItem folderItem = GetFolderItemById(web, new Guid(folderRow.Id), folderRow.Title);
                    this.Scope = folderItem.Folder.Name;
                    Url = string.Format("{0}/{1}", web.Url, folderItem.Folder.Url);
                    if (cloneAccountPermissionContext.IsCloneDirectlyPermission)
                    {
                        CopyDirectlyPermission(cloneAccountPermissionContext, folderItem, web);
                    }
                    CopyGroup(cloneAccountPermissionContext, web);
                }
            }
        }

        /// <summary>
        /// Looks up the folder by its Guid in the given web and returns the folder's list item. The
        /// title is used only in the log entry and the error message.
        /// </summary>
        private SPListItem GetFolderItemById(SPWeb web, Guid folderId, string scopeTitle)
        {
            SPListItem folderItem = null;
            SPFolder folder = web.GetFolder(folderId);
            // A folder that exists but has no list item is treated the same as a missing folder.
            if(folder.Exists && folder.Item != null)
            {
                folderItem = folder.Item;
            }
            else
            {
                // The error is written to the operation log before the exception is thrown, so the
                // failure is recorded even when the caller lets the exception propagate.
                this.Log(
                    string.Empty,
                    scopeTitle,
                    string.Empty,
                    OperationResultType.Error,
                    string.Format(Resources.DomainResource.Log_InvalidFolderScope, scopeTitle));
                throw new SPException(
                    string.Format(Resources.DomainResource.Log_InvalidFolderScope, scopeTitle)
                    );
            }
            return folderItem;
        }
    }
}
