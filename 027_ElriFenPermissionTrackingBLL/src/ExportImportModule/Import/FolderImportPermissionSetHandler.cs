/*
 * Imports permissions onto a folder or root folder as one link in a chain of import handlers, and
 * hands other item types to the successor or returns an empty string when there is none. The
 * folder row's site, web and list IDs are parsed as GUIDs to open the site in the default zone,
 * then the web and the list. The folder's list item then goes to the shared ImportPermission with
 * a server-relative scope URL. Site and web are disposed when the import returns.
 */
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.BLL.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;

namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Import
{
    internal class FolderImportPermissionSetHandler : ImportPermissionSetHandler
    {
        public override string HandleRequest(ImportPermissionSetHandlerContext importPermissionSetHandlerContext)
        {
            if (importPermissionSetHandlerContext.ItemType == DataGridItemType.Folder
                || importPermissionSetHandlerContext.ItemType == DataGridItemType.RootFolder)
            {
                OperationLogInfo = importPermissionSetHandlerContext.OperationLogInfo;
                ImportFolderPermission(importPermissionSetHandlerContext);
                return string.Empty;
            }
            if (Successor != null)
            {
                return Successor.HandleRequest(importPermissionSetHandlerContext);
            }
            return string.Empty;
        }

        private bool ImportFolderPermission(ImportPermissionSetHandlerContext context)
        {
            FolderRow folderRow = context.ItemRow as FolderRow;
            using (Microsoft.SharePoint.SPSite site = GetSiteById(new System.Guid(folderRow.SiteId), SPUrlZone.Default))
            {
                using (Microsoft.SharePoint.SPWeb web = GetWebById(site, new System.Guid(folderRow.WebId), string.Empty))
                {
                    var list = GetListById(web, new System.Guid(folderRow.ListId), string.Empty);

                    Microsoft.SharePoint.SPListItem item;

                    // An empty Id selects the item by the numeric ItemId; otherwise the item ID is
                    // read from the start of the Id text.
                    if (string.IsNullOrEmpty(folderRow.Id))
                    {
                        item = list.GetItemById(folderRow.ItemId);//root folder    
                    }
                    else
                    {
                        item = list.GetItemById(ExtractItemId(folderRow.Id));
                    }

                    // A list item without a folder falls back to the list's default view URL; e.g.
                    // web "/sites/a" and folder "Docs/F" give the scope URL "/sites/a/Docs/F".
                    string scopeUrl = item.Folder != null ? item.Folder.Url : list.DefaultViewUrl; 

                    ImportPermission(context.ImportType, context.ScopePermissionPersistance, web, item,
                                     folderRow.Name, string.Format("{0}/{1}", web.ServerRelativeUrl, scopeUrl));

                }
            }
            return false;
        }
        /// <summary>
        /// Returns the part before the first comma as an integer, e.g. "7,abc" gives 7; text
        /// without a comma is parsed whole, and a non-numeric start throws FormatException.
        /// </summary>
        private int ExtractItemId(string text)
        {
            string[] currentLocationStrings = text.Split(',');

            return int.Parse(currentLocationStrings[0]);
        }
    }
}
