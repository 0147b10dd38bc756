/*
 * Handles grant-permission requests for web and site-collection rows in the same handler chain. A
 * matching request sets the operation log and runs the inherited grant routine, and any other
 * request goes to the successor or yields an empty string.
 */
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule
{
    internal class WebGrantAccountPermissionHandler : GrantAccountPermissionHandler
    {
        public override string HandleRequest(GrantAccountPermissionContext grantAccountPermissionContext)
        {
            if (grantAccountPermissionContext.ItemType == DataGridItemType.Web || grantAccountPermissionContext.ItemType == DataGridItemType.SiteCollection)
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

        /// <summary>
        /// The web itself is the securable object, so the row is not read; Url and Scope come from
        /// the web's own URL and title.
        /// </summary>
        protected override SPSecurableObject GetSecurableObject(SPWeb web, DataGridRow dataGridRow)
        {
            Url = web.Url;
            Scope = web.Title;
            return web;
        }
    }
}
