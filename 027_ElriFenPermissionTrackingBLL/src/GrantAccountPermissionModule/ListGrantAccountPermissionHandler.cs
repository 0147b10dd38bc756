/*
 * Handles grant-permission requests for list and document library rows as one link in a chain of
 * handlers. A matching request sets the shared operation log and runs the inherited grant routine,
 * and any other request goes to the successor. GetSecurableObject finds the row's list by id in
 * the given web and records its URL and title in Url and Scope before returning it.
 */
using System;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    internal class ListGrantAccountPermissionHandler: GrantAccountPermissionHandler
    {
        public override string HandleRequest(GrantAccountPermissionContext grantAccountPermissionContext)
        {
            // Only List and Document item types are handled here; an unmatched request with no
            // successor yields an empty string rather than "Success.".
            if (grantAccountPermissionContext.ItemType == DataGridItemType.List || grantAccountPermissionContext.ItemType == DataGridItemType.Document)
            {
                OperationLog = grantAccountPermissionContext.OperationLogInfo;
                InternalGrantPermission(grantAccountPermissionContext);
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
            ListRow listRow = dataGridRow as ListRow;
            SPList spList = null;
            try
            {
                // A lookup failure raised as SPException is logged as a failure under the row's
                // title, then rethrown wrapped with the same localized message.
                spList = web.Lists[new Guid(listRow.Id)];
                // Url joins the web URL and the list's root folder URL; e.g. web URL W and root
                // folder Lists/Tasks give W/Lists/Tasks.
                Url = string.Format("{0}/{1}", web.Url, spList.RootFolder.Url);
                Scope = spList.Title;
            }
            catch (SPException e)
            {
                Log(string.Empty, listRow.Title, string.Empty, OperationResultType.Failure, string.Format(DomainResource.Log_InvalidListScope, listRow.Title));
                throw new Exception(string.Format(DomainResource.Log_InvalidListScope, listRow.Title), e);
            }
            return spList;
        }
    }
}
