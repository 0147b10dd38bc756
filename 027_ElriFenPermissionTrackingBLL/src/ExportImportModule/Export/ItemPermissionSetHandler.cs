/*
 * Exports the permission set of one SharePoint list item when the grid selection JSON describes an
 * item. HandleRequest finds the item row by text search and takes its identifiers and title.
 * ExportItemPermission then opens the site and web to read the item's role assignments. Null is
 * returned when the request is not for an item or the item has no assignments.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export {
    internal class ItemPermissionSetHandler : PermissionSetHandler {
        public override ScopePermissionPersistance HandleRequest(PermissionSetHandlerContext permissionSetHandlerContext) {
            // The search matches the enum name as serialized text, e.g. "ItemType":"Item"; when it
            // is absent the method returns null and exports nothing.
            if (permissionSetHandlerContext.ItemsJson.IndexOf(string.Format("\"ItemType\":\"{0}\"", DataGridItemType.Item)) != -1) {
                // Only the first deserialized row is read, whichever row contained the match.
                ItemRow itemRow = JavaScriptSerializer.Deserialize<List<ItemRow>>(
                    permissionSetHandlerContext.ItemsJson)[0];
                permissionSetHandlerContext.ScopeName = itemRow.Title;
                // Each id string is parsed with new Guid, which throws a FormatException if a
                // value is not a valid GUID.
                return ExportItemPermission(new Guid(itemRow.SiteId), new Guid(itemRow.WebId), new Guid(itemRow.ListId), new Guid(itemRow.Id));
            }
            return null;
        }

        private ScopePermissionPersistance ExportItemPermission(Guid siteId, Guid webId, Guid listId, Guid itemId) {
            ScopePermissionPersistance scopePermissionPersistance = null;

            // The site and web are disposed when the using blocks end, so the role assignments
            // must be converted while both are still open.
            using (SPSite site = new SPSite(siteId)) {
                using (SPWeb web = site.OpenWeb(webId)) {
                    SPListItem spItem = web.Lists[listId].Items[itemId];
                    SPRoleAssignmentCollection spRoleAssignments = spItem.RoleAssignments;
                    // An item with no role assignments gives null rather than an empty result.
                    if (spRoleAssignments.Count > 0) {
                        scopePermissionPersistance = GetScopePermissionPersistance(spRoleAssignments, siteId, web, ScopeType.Item);
                    }
                }
            }
            return scopePermissionPersistance;
        }
    }
}
