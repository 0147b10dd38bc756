/*
 * One link in a chain of export handlers. It takes a request only when the selected rows' JSON
 * names a list or document library item type; otherwise it passes the request to its successor.
 * For a match it reads the first row and stores that row's title as the scope name in the shared
 * context. It then opens the site and web by id, and the base class turns the list's role
 * assignments into a persistence object.
 */
namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
    using Microsoft.SharePoint;
    using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
    using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
    using ElriFen.Core.Aop.WrapAttribute;
    using ElriFen.SharePoint.Aop.WrapAttribute;

    internal class ListPermissionSetHandler : PermissionSetHandler
    {
        /// <summary>
        /// Handle request.
        /// </summary>
        /// <param name="permissionSetHandlerContext">The export context</param>
        /// <returns>
        /// The ScopePermission instance.
        /// </returns>
        public override ScopePermissionPersistance HandleRequest(PermissionSetHandlerContext permissionSetHandlerContext)
        {
            // A plain substring search on the serialized JSON. The text must match the
            // serializer's output exactly, with no spaces around the colon, or the check fails and
            // the request goes on to the successor.
            if ((permissionSetHandlerContext.ItemsJson.IndexOf(string.Format("\"ItemType\":\"{0}\"", DataGridItemType.List)) != -1) || (permissionSetHandlerContext.ItemsJson.IndexOf(string.Format("\"ItemType\":\"{0}\"", DataGridItemType.DocumentLibrary)) != -1))
            {
                // Only the first row is exported, even when the JSON holds several rows.
                ListRow row = base.JavaScriptSerializer.Deserialize<List<ListRow>>(permissionSetHandlerContext.ItemsJson)[0];
                permissionSetHandlerContext.ScopeName = row.Title;
                // The row ids are strings, so new Guid throws on a value that is not a well-formed
                // GUID.
                return this.ExportListPermission(new Guid(row.SiteId), new Guid(row.WebId), new Guid(row.Id));
            }
            return base.Successor.HandleRequest(permissionSetHandlerContext);
        }

        /// <summary>
        /// Exports the list permission.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="listId">The list id.</param>
        /// <returns>
        /// ScopePermissionPersistance instance.
        /// </returns>
        private ScopePermissionPersistance ExportListPermission(Guid siteId, Guid webId, Guid listId)
        {
            ScopePermissionPersistance scopePermissionPersistance = null;
            // The site and web are opened here and disposed when the using blocks end.
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    SPList list = web.Lists[listId];
                    SPRoleAssignmentCollection roleAssigns = list.RoleAssignments;
                    // With no role assignments the result stays null, not an object with an empty
                    // ACL collection.
                    if (roleAssigns.Count > 0)
                    {
                        scopePermissionPersistance = base.GetScopePermissionPersistance(roleAssigns, siteId, web, ScopeType.List);
                    }
                }
            }
            return scopePermissionPersistance;
        }
    }
}
