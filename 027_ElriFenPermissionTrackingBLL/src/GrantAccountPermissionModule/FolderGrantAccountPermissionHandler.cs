/*
 * Grants account permissions on a folder or root folder in a chain of grant handlers. It answers
 * "Success." when InternalGrantPermission yields an object and an empty string when it yields
 * null. GetSecurableObject locates the folder from the row, records its name as Scope and its
 * absolute URL as Url, and hands back the folder's list item. Any failure while locating it is
 * logged as an exception and rethrown as an SPException carrying the same message.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.PermissionTracking.BLL.OperationLogModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    internal class FolderGrantAccountPermissionHandler : GrantAccountPermissionHandler
    {
        public override string HandleRequest(GrantAccountPermissionContext grantAccountPermissionContext)
        {
            if (grantAccountPermissionContext.ItemType == DataGridItemType.Folder || grantAccountPermissionContext.ItemType == DataGridItemType.RootFolder)
            {
                OperationLog = grantAccountPermissionContext.OperationLogInfo;
                if (InternalGrantPermission(grantAccountPermissionContext) == null)
                {
                    return string.Empty;
                }

                return "Success.";
            }
            if (Successor != null)
            {
                return Successor.HandleRequest(grantAccountPermissionContext);
            }
            return string.Empty;
        }

        protected override SPSecurableObject GetSecurableObject(SPWeb web, DataGridRow dataGridRow)
        {
            FolderRow folderRow = dataGridRow as FolderRow;
            SPListItem securableObject = null;
            try
            {
                // With an empty Id the folder is reached through the list item with ItemId;
                // otherwise Id is parsed as the folder's GUID.
                var folder = string.IsNullOrEmpty(folderRow.Id)
                                 ? web.Lists[new Guid(dataGridRow.ListId)].GetItemById(folderRow.ItemId).Folder
                                 : web.GetFolder(new Guid(folderRow.Id));
                // A missing folder, or one without a list item, returns null and leaves Scope and
                // Url unchanged.
                if (folder.Exists && folder.Item != null)
                {
                    Scope = folder.Name;
                    Url = string.Format("{0}/{1}", web.Url, folder.Url);
                    securableObject = folder.Item;
                }
            }
            catch (Exception)
            {
                Log(string.Empty, folderRow.Title, string.Empty, OperationResultType.Exception, 
                    string.Format(DomainResource.Log_InvalidFolderScope, folderRow.Title));
                throw new SPException(string.Format(DomainResource.Log_InvalidFolderScope, folderRow.Title));
            }
            return securableObject;
        }

    }
}
