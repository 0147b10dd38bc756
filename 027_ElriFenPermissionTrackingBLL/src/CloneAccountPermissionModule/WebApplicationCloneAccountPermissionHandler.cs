/*
 * Clones permissions for a whole web application by fanning out. Each root web returned by
 * WebApplicationManager is sent down the chain as a new Web-type request with the same flags,
 * principals and operation log. Other item types go straight to Successor.
 */
using System;
using ElriFen.PermissionTracking.BLL.WebApplicationModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    internal class WebApplicationCloneAccountPermissionHandler : CloneAccountPermissionHandler
    {
        public override string HandleRequest(CloneAccountPermissionContext cloneAccountPermissionContext)
        {
            if (cloneAccountPermissionContext.ItemType == DataGridItemType.WebApplication)
            {
                this.OperationLog =cloneAccountPermissionContext.OperationLogInfo;
                var item = cloneAccountPermissionContext.ItemRow as WebApplicationRow;
                var webApplicationManager = new WebApplicationManager();
                var webRows = webApplicationManager.GetRootWebs(new Guid(item.Id));
                foreach (var webRow in webRows)
                {
                    // A failure on one root web is caught and dropped, so the remaining root webs
                    // are still processed and the same result is returned.
                    try
                    {
                        // Web items are handled further down the chain, so each request goes to
                        // Successor rather than back into this handler.
                        Successor.HandleRequest(new CloneAccountPermissionContext(webRow, DataGridItemType.Web, cloneAccountPermissionContext.IsCloneDirectlyPermission, 
                            cloneAccountPermissionContext.IsCloneSharePointGroup, cloneAccountPermissionContext.FromPrincipal, cloneAccountPermissionContext.ToPrincipals) {OperationLogInfo = cloneAccountPermissionContext.OperationLogInfo});
                    }
                    catch { }
                }
                return "Sucessful.";
            }
            else
                return Successor.HandleRequest(cloneAccountPermissionContext);
        }
    }
}
