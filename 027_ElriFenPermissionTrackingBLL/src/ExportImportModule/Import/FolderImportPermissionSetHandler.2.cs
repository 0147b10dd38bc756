/*
 * Imports a saved permission set onto a folder as one link in a chain of import handlers; requests
 * for other item types are passed to Successor. The folder is located from the site, web and
 * folder IDs on the row. Its list item, folder name and full URL then go to the inherited
 * ImportPermission, together with the import type and the stored scope permissions.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    internal class FolderImportPermissionSetHandler : ImportPermissionSetHandler
    {
        public override string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext)
        {
            if (importPermissionSetHandlerContext.ItemType == DataGridItemType.Folder)
            {
                this.OperationLogInfo = importPermissionSetHandlerContext.OperationLogInfo;
                var item = importPermissionSetHandlerContext.ItemRow as FolderRow;
                // Each ID string must parse as a GUID, or the Guid constructor throws before any
                // site is opened.
                ImportFolderPermission(new Guid(item.SiteId), new Guid(item.WebId), new Guid(item.Id), 
                    importPermissionSetHandlerContext.ImportType, 
                    importPermissionSetHandlerContext.ScopePermissionPersistance, item);
                return "Successfully";
            }
            return Successor.HandleRequest(importPermissionSetHandlerContext);
        }

        /// <summary>
        /// Always returns true; errors arrive as exceptions instead.
        /// </summary>
        private bool ImportFolderPermission(Guid siteId, Guid webId, Guid folderId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance, FolderRow folderRow)
        {
            using (var siteCollection = GetSiteById(siteId, SPUrlZone.Default))
            {
                using (var web = GetWebById(siteCollection, webId))
                {
                    var folderItem = GetFolderItemById(web, folderId, folderRow.Title);
                    // Example: web URL W and folder URL Shared Documents/Reports give W/Shared
                    // Documents/Reports as the scope URL.
                    ImportPermission(importType, scopePermissionPersistance, web, folderItem, folderItem.Folder.Name, string.Format("{0}/{1}", web.Url, folderItem.Folder.Url));
                }
            }
            return true;
        }

        private SPListItem GetFolderItemById(SPWeb web, Guid folderId, string scopeTitle)
        {
            SPListItem folderItem = null;
            var folder = web.GetFolder(folderId);
            // Both checks are needed: a missing folder, or a folder with no list item behind it,
            // leaves no SPListItem to pass to ImportPermission. The request is then logged as an
            // error under the row's title and aborted with an SPException.
            if (folder.Exists && folder.Item != null)
            {
                folderItem = folder.Item;
            }
            else
            {
                Log(string.Empty, scopeTitle, string.Empty, OperationResultType.Error, string.Format(DomainResource.Log_InvalidFolderScope, scopeTitle));
                throw new SPException(string.Format(DomainResource.Log_InvalidFolderScope, scopeTitle));
            }
            return folderItem;
        }
    }
}
