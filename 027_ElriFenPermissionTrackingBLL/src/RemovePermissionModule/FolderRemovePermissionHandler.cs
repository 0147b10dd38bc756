/*
 * Removal step for folders and document sets in a chain of RemovePermissionHandler instances. It
 * resolves the SPFolder by folder id when that is present, and otherwise by list id and item id.
 * Depending on the context flags, it removes the listed logins from groups on the root web,
 * removes their direct permissions on the folder item, or both. It then saves the collected logs.
 * Rows that are not a matching FolderRow go to Seccsessor when one is set.
 */
namespace ElriFen.PermissionTracking.BLL.RemovePermissionModule
{
    using System;
    using System.Linq;
    using Microsoft.SharePoint;
    using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
    using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;

    internal class FolderRemovePermissionHandler : RemovePermissionHandler
    {
        #region Override Members

        public override void HandleRequest(RemovePermissionContext context)
        {
            FolderRow folderRow = context.DataGridRow as FolderRow;
            if (folderRow != null)
            {
                // Once a row matches here, the request is never forwarded, even when the folder
                // cannot be found.
                if (folderRow.ItemType == DataGridItemType.Folder.ToString() || folderRow.ItemType == DataGridItemType.DocumentSet.ToString())
                {
                    string[] logins = context.PrincipalProfiles.Cast<PrincipalProfile>().Select(profile => profile.LoginName).ToArray();
                    SPFolder spFolder = string.IsNullOrEmpty(folderRow.Id) ? this.GetSPItemFolder(new Guid(folderRow.SiteId), new Guid(folderRow.WebId), new Guid(folderRow.ListId), folderRow.ItemId, folderRow.Title) : this.GetSPFolder(new Guid(folderRow.SiteId), new Guid(folderRow.WebId), new Guid(folderRow.Id), folderRow.Title);
                    if (spFolder != null && spFolder.Exists && spFolder.Item != null)
                    {
                        if (context.IsRemoveGroup)
                        {
                            this.RemoveGroupsUserBelongsTo(logins, spFolder.Item.Web.Site.RootWeb);
                        }

                        if (context.IsRemoveDirectly)
                        {
                            this.RemovePermissionDirectly(spFolder.Item, spFolder.Name, spFolder.Item.ParentList.ParentWeb, logins, this.CombinUrl(spFolder.ParentWeb.Url, spFolder.Url));
                        }

                        this.SaveLogs(context.OperationLogInfo);
                        // The site behind the folder is disposed only after the logs are saved.
                        spFolder.ParentWeb.Site.Dispose();
                    }
                    else
                    {
                        this.SaveLogs(context.OperationLogInfo);
                    }

                    return;
                }
            }

            if (this.Seccsessor != null)
            {
                this.Seccsessor.HandleRequest(context);
            }
        }

        #endregion
    }
}
