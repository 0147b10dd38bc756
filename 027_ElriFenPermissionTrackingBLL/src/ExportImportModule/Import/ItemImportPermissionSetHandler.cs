/*
 * Imports a saved permission set onto a single list item. The site and web are opened from the
 * row's IDs, and the item is fetched by its list and item GUIDs. Its name and full URL go to the
 * inherited ImportPermission along with the import type and the stored scope permissions.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    internal class ItemImportPermissionSetHandler : ImportPermissionSetHandler
    {
        public override string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext)
        {
            if (importPermissionSetHandlerContext.ItemType == DataGridItemType.Item)
            {
                this.OperationLogInfo = importPermissionSetHandlerContext.OperationLogInfo;
                var item = importPermissionSetHandlerContext.ItemRow as ItemRow;
                ImportItemPermission(new Guid(item.SiteId), new Guid(item.WebId), new Guid(item.ListId), new Guid(item.Id),
                    importPermissionSetHandlerContext.ImportType, importPermissionSetHandlerContext.ScopePermissionPersistance, item);
                return "Successfully";
            }
            // There is no Successor call here, so a request of any other type ends at this handler
            // with an empty string.
            return string.Empty;
        }

        private bool ImportItemPermission(Guid siteId, Guid webId, Guid listId, Guid itemId, ImportType importType, ScopePermissionPersistance scopePermissionPersistance, ItemRow itemRow)
        {
            using (var siteCollection = GetSiteById(siteId, SPUrlZone.Default))
            {
                using (var web = GetWebById(siteCollection, webId))
                {
                    var item = GetItemById(web, listId, itemId, itemRow.Title);
                    // Example: web URL W and item URL Lists/Tasks/Item give W/Lists/Tasks/Item as
                    // the scope URL.
                    ImportPermission(importType, scopePermissionPersistance, web, item, item.Name, string.Format("{0}/{1}", web.Url, item.Url));
                }
            }
            // Always true; failures leave as exceptions.
            return true;
        }

        private SPListItem GetItemById(SPWeb web, Guid listId, Guid itemId, string scopeTitle)
        {
            SPListItem item = null;
            try
            {
                // A missing list or item makes this lookup throw. Whatever the exception, it is
                // logged under the row's title and replaced by an SPException carrying the
                // invalid-item message.
                item = web.Lists[listId].Items[itemId];
            }
            catch (System.Exception)
            {
                Log(string.Empty, scopeTitle, string.Empty, OperationResultType.Error, string.Format(DomainResource.Log_InvalidItemScope, scopeTitle));
                throw new SPException(string.Format(DomainResource.Log_InvalidItemScope, scopeTitle));
            }
            return item;
        }
    }
}
