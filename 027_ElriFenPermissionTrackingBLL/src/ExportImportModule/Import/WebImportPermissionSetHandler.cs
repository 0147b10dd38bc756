/*
 * Imports permissions onto a web or root web as one link in a chain of import handlers, and
 * reports "Successfully" once it has done so; other item types go straight to Successor. The web
 * is opened by its GUIDs in the default zone, with its title passed along. It then serves as both
 * the web and the securable object, with its title as the scope name and its absolute URL as the
 * scope URL.
 */
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.BLL.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    internal class WebImportPermissionSetHandler : ImportPermissionSetHandler
    {
        public override string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext)
        {
            if (importPermissionSetHandlerContext.ItemType == DataGridItemType.Web 
                || importPermissionSetHandlerContext.ItemType == DataGridItemType.RootWeb)
            {
                OperationLogInfo = importPermissionSetHandlerContext.OperationLogInfo;
                WebRow webRow = importPermissionSetHandlerContext.ItemRow as WebRow;
                ImportWebPermission(new System.Guid(webRow.SiteId), new System.Guid(webRow.WebId), webRow.Title,
                    importPermissionSetHandlerContext.ImportType, 
                    importPermissionSetHandlerContext.ScopePermissionPersistance);
                return "Successfully";
            }
            return Successor.HandleRequest(importPermissionSetHandlerContext);
        }
        
        private bool ImportWebPermission(System.Guid siteId, System.Guid webId, string webScope, ImportType importType,
            ScopePermissionPersistance scopePermissionPersistance)
        {
            using (Microsoft.SharePoint.SPSite site = GetSiteById(siteId, SPUrlZone.Default))
            {
                using (Microsoft.SharePoint.SPWeb web = GetWebById(site, webId, webScope))
                {
                    // The same web fills both the web argument and the securable-object argument,
                    // so its own role assignments are the target of the import.
                    ImportPermission(importType, scopePermissionPersistance,
                        web, web, web.Title, web.Url);
                }
            }
            return true;
        }
    }
}
