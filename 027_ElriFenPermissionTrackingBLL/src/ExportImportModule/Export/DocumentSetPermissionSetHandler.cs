/*
 * Export step for document sets in a chain of permission set handlers. When the incoming grid JSON
 * contains a document set item, the first deserialized row supplies the site, web and folder ids.
 * Its title is written back into the shared context as the scope name. The folder item's role
 * assignments are then turned into a ScopePermissionPersistance through the base class helper.
 * Requests without a document set item are passed on unchanged to the successor.
 */
namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export
{
    using System;
    using System.Collections.Generic;
    using Microsoft.SharePoint;
    using ElriFen.EnterpriseSolution.DAL.ServiceAgents;
    using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
    using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
    using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

    /// <summary>
    /// Defines the DocumentSetPermissionSetHandler.
    /// </summary>
    internal class DocumentSetPermissionSetHandler : PermissionSetHandler
    {
        /// <summary>
        /// Handles the request.
        /// </summary>
        /// <param name="permissionSetHandlerContext">The PermissionSetHandlerContext instance.</param>
        /// <returns>Returns a ScopePermissionPersistance object.</returns>
        public override ScopePermissionPersistance HandleRequest(PermissionSetHandlerContext permissionSetHandlerContext)
        {
            // This is a plain substring search on the raw JSON for the serialized ItemType pair,
            // so it matches when any row in the array is a document set.
            if (permissionSetHandlerContext.ItemsJson.IndexOf(string.Format("\"ItemType\":\"{0}\"", DataGridItemType.DocumentSet)) != -1)
            {
                List<FolderRow> gridRows = JavaScriptSerializer.Deserialize<List<FolderRow>>(permissionSetHandlerContext.ItemsJson);
                // Only the first row is exported, and any further rows are ignored.
                FolderRow gridRow = gridRows[0];
                // ScopeName is written into the caller's context, so it is still available after
                // this handler returns.
                permissionSetHandlerContext.ScopeName = gridRow.Title;
                return this.ExportDocumentSetPermission(new Guid(gridRow.SiteId), new Guid(gridRow.WebId), new Guid(gridRow.Id));
            }

            return this.Successor.HandleRequest(permissionSetHandlerContext);
        }

        /// <summary>
        /// Exports the document set's permission.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="documentSetId">The document set id.</param>
        /// <returns>Returns a ScopePermissionPersistance object.</returns>
        private ScopePermissionPersistance ExportDocumentSetPermission(Guid siteId, Guid webId, Guid documentSetId)
        {
            // This stays null when the folder item has no role assignments, so callers receive
            // null for a folder with nothing to export.
            ScopePermissionPersistance scopePermissionPersistance = null;
            // The using blocks dispose SPSite and SPWeb before the method returns, so the
            // persistence object must be fully built inside them.
            using (SPSite spSite = new SPSite(siteId))
            {
                using (SPWeb spWeb = spSite.OpenWeb(webId))
                {
                    SPFolder folder = spWeb.GetFolder(documentSetId);
                    SPRoleAssignmentCollection roleAssignments = folder.Item.RoleAssignments;
                    if (roleAssignments.Count > 0)
                    {
                        scopePermissionPersistance = this.GetScopePermissionPersistance(roleAssignments, siteId, spWeb, ScopeType.DocumentSet);
                    }
                }
            }

            return scopePermissionPersistance;
        }
    }
}
