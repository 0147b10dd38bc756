/*
 * Imports permissions onto a list or root list as one link in a chain of import handlers, and
 * hands other item types to the successor or returns an empty string when there is none. The list
 * row's site, web and list IDs are parsed as GUIDs, and the site is opened in the default zone.
 * The list is found by ID, with its title also passed. It then goes to the shared ImportPermission
 * with its title as the scope name and a URL built from the web's server-relative URL and the
 * list's default view URL.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.BLL.OperationLogModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    internal class ListImportPermissionSetHandler : ImportPermissionSetHandler
    {
        public override string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext)
        {
            if (importPermissionSetHandlerContext.ItemType == DataGridItemType.List
                || importPermissionSetHandlerContext.ItemType == DataGridItemType.RootList)
            {
                OperationLogInfo = importPermissionSetHandlerContext.OperationLogInfo;
                ListRow listRow = importPermissionSetHandlerContext.ItemRow as ListRow;
                // new Guid throws FormatException when a row ID is not a valid GUID, so a
                // malformed row stops the import before anything is opened.
                ImportListPermission(new System.Guid(listRow.SiteId), new System.Guid(listRow.WebId),
                    new System.Guid(listRow.ListId), listRow.Title, importPermissionSetHandlerContext.ImportType,
                    importPermissionSetHandlerContext.ScopePermissionPersistance);
                return string.Empty;
            }
            if (Successor != null)
            {
                return Successor.HandleRequest(importPermissionSetHandlerContext);
            }
            return string.Empty;
        }

        private bool ImportListPermission(System.Guid siteId, System.Guid webId, System.Guid listId, string listScope,
            ImportType importType, ScopePermissionPersistance scopePermissionPersistance)
        {
            using (Microsoft.SharePoint.SPSite site = GetSiteById(siteId, SPUrlZone.Default))
            {
                using (Microsoft.SharePoint.SPWeb web = GetWebById(site, webId, string.Empty))
                {
                    SPList spList = GetListById(web, listId, listScope);
                    ImportPermission(importType, scopePermissionPersistance, web, spList, listScope,
                        string.Format("{0}/{1}", web.ServerRelativeUrl, spList.DefaultViewUrl));
                }
            }
            return true;
        }

       
    }
}
