/*
 * Export handler that takes a request when its items JSON describes a folder, and builds the
 * folder's permission record. Any other request is passed to the Successor handler.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export
{
    class FolderPermissionSetHandler:PermissionSetHandler
    {
        public override ScopePermissionPersistance HandleRequest(PermissionSetHandlerContext permissionSetHandlerContext)
        {
            // This is a plain substring test. The JSON must contain the key and value exactly as
            // "ItemType":"Folder", with no spaces, for this handler to take the request.
            if (permissionSetHandlerContext.ItemsJson.IndexOf(string.Format("\"ItemType\":\"{0}\"",DataGridItemType.Folder))!=-1)
            {
                // Only the first row is used. Its title becomes the scope name, and its site, web
                // and folder id strings must be valid Guid text or new Guid throws.
                FolderRow folderRow = JavaScriptSerializer.Deserialize<List<FolderRow>>(permissionSetHandlerContext.ItemsJson)[0];
                permissionSetHandlerContext.ScopeName = folderRow.Title;
                return ExportFolderPermission(new Guid(folderRow.SiteId), new Guid(folderRow.WebId), new Guid(folderRow.Id));
            }
            return Successor.HandleRequest(permissionSetHandlerContext);
        }

        /// <summary>
        /// Opens the site in the default zone and the web by id, then reads the role assignments of
        /// the folder's list item. It builds the record through the base
        /// GetScopePermissionPersistance, and returns null when the item has no role assignments.
        /// </summary>
        private ScopePermissionPersistance ExportFolderPermission(Guid siteId,Guid webId,Guid folderId)
        {
            ScopePermissionPersistance scopePermission = null;
            using (var site = new SPSite(siteId))
            {
                using (var web = site.OpenWeb(webId))
                {
                    SPFolder folder = web.GetFolder(folderId);
                    SPRoleAssignmentCollection roleAssignments = folder.Item.RoleAssignments;
                    if (roleAssignments.Count > 0)
                    {
                        scopePermission = GetScopePermissionPersistance(roleAssignments, siteId, web, ScopeType.Folder);
                    }
                }
            }
            return scopePermission;
        }
    }
}
