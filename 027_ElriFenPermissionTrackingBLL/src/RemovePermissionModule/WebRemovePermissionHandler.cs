/*
 * Removes users' permissions from a site collection or web row as one link of a remove-permission
 * chain, and passes any other row to the successor. For a site collection it first checks that the
 * site resolves. It then opens the target web, turns on AllowUnsafeUpdates for the duration,
 * removes the logins from groups via the root web and/or from direct assignments, restores the
 * flag and saves the operation logs. If the site or web can't be resolved, the logs are saved and
 * nothing else happens.
 */
using System;
using System.Linq;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule
{
    internal class WebRemovePermissionHandler : RemovePermissionHandler
    {
        #region Public Methods

        public override void HandleRequest(RemovePermissionContext removePermissionContext)
        {
            WebRow webRow = removePermissionContext.DataGridRow as WebRow;
            if (webRow != null && (webRow.ItemType == DataGridItemType.SiteCollection.ToString() || webRow.ItemType == DataGridItemType.Web.ToString()))
            {
                if (webRow.ItemType == DataGridItemType.SiteCollection.ToString())
                {
                    var spSite = GetSPSite(new Guid(webRow.SiteId), webRow.Title);
                    if (spSite == null)
                    {
                        SaveLogs(removePermissionContext.OperationLogInfo);
                        return;
                    }
                }
                var loginNames = removePermissionContext.PrincipalProfiles.Cast<PrincipalProfile>().Select(profile => profile.LoginName).ToArray();
                // Site-collection rows open the web given by WebId, and web rows open the one
                // given by their own Id, both inside the site given by SiteId.
                SPWeb spWeb = GetSPWeb(new Guid(webRow.SiteId), webRow.ItemType == DataGridItemType.SiteCollection.ToString() ? new Guid(webRow.WebId) : new Guid(webRow.Id), webRow.Title);
                if (spWeb == null)
                {
                    SaveLogs(removePermissionContext.OperationLogInfo);
                    return;
                }
                // The original value is kept so it can be put back after the updates.
                bool tmpAllowUnsafeUpdatesValue = spWeb.AllowUnsafeUpdates;
                spWeb.AllowUnsafeUpdates = true;
                if (removePermissionContext.IsRemoveGroup)
                {
                    // SharePoint groups belong to the site collection, so membership is removed
                    // through the root web rather than through spWeb.
                    RemoveGroupsUserBelongsTo(loginNames, spWeb.Site.RootWeb);
                }
                if (removePermissionContext.IsRemoveDirectly)
                {
                    RemovePermissionDirectly(spWeb, spWeb.Title, spWeb, loginNames, spWeb.Url);
                }
                spWeb.AllowUnsafeUpdates = tmpAllowUnsafeUpdatesValue;
                SaveLogs(removePermissionContext.OperationLogInfo);
                // Disposing the SPSite also closes the webs opened from it.
                spWeb.Site.Dispose();
            }
            else
            {
                // Other rows go to Seccsessor, which is called without a null check.
                Seccsessor.HandleRequest(removePermissionContext);
            }
        }

        #endregion Public Methods
    }
}
