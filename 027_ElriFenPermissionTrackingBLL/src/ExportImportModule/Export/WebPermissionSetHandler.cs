/*
 * Exports the role assignments of a site or web when the request's item JSON contains a Site or
 * Web item type, and otherwise hands the request to the next handler. Only the first row decides
 * which site and web are opened. The handler also writes that row's title into the context as the
 * scope name, and returns null when the web has no role assignments.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export
{
    class WebPermissionSetHandler : PermissionSetHandler
    {
        #region IPermissionSetHandler Members

        public override ScopePermissionPersistance HandleRequest(PermissionSetHandlerContext permissionSetHandlerContext)
        {
            // This is a plain substring search on the JSON text, so it matches only the exact form
            // "ItemType":"Web" (or "Site"), with no spaces around the colon.
            if (permissionSetHandlerContext.ItemsJson.IndexOf(string.Format("\"ItemType\":\"{0}\"", DataGridItemType.Site)) != -1 ||
                permissionSetHandlerContext.ItemsJson.IndexOf(string.Format("\"ItemType\":\"{0}\"", DataGridItemType.Web)) != -1)
            {
                List<WebRow> rowsToExport = JavaScriptSerializer.Deserialize<List<WebRow>>(permissionSetHandlerContext.ItemsJson);
                // Only the first row is used, even when the JSON holds several rows.
                permissionSetHandlerContext.ScopeName = rowsToExport[0].Title;
                return ExportWebPermission(new Guid(rowsToExport[0].SiteId), new Guid(rowsToExport[0].WebId));
            }
            return Successor.HandleRequest(permissionSetHandlerContext);
        }

        private ScopePermissionPersistance ExportWebPermission(Guid siteId, Guid webId)
        {
            ScopePermissionPersistance scopePermissionPersistance = null;
            using (SPSite site = new SPSite(siteId))
            using (SPWeb web = site.OpenWeb(webId))
            {
                SPRoleAssignmentCollection roleAssignments = web.RoleAssignments;
                // When there are no role assignments, no export object is built and null is
                // returned.
                if (roleAssignments.Count > 0)
                {
                    scopePermissionPersistance = GetScopePermissionPersistance(roleAssignments, siteId, web, ScopeType.Web);
                }
            }
            
            return scopePermissionPersistance;
        }

        #endregion
    }
}
