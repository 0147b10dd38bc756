/*
 * Lists the direct subfolders of a folder in a web, opened by site and web id through the given
 * URL zone. Each qualifying subfolder is returned as a FolderInfo carrying its name and UniqueId.
 */
using System;
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.FolderModule;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.Core.Aop.WrapAttribute;
using Microsoft.SharePoint.Administration;
namespace ElriFen.PermissionTracking.BLL.FolderModule
{
    public class FolderManager:IFolderManager
    {

        [LogException, SPDoesNotCatchAccessDeniedException, NotThrowException]
        public List<FolderInfo> GetChildFolders(Guid siteId, Guid webId, Guid folderId, SPUrlZone urlZone)
        {
            // The list is created up front, so callers get an empty list rather than null when no
            // subfolder qualifies.
            List<FolderInfo> foldersList = new List<FolderInfo>();
            using (SPSite site = new SPSite(siteId, urlZone))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    SPFolder parentFolder = web.GetFolder(folderId);
                    if (parentFolder != null)
                    {
                        SPFolderCollection folders = parentFolder.SubFolders;
                        FolderInfo folderInfo;
                        foreach (SPFolder folder in folders)
                        {
                            // Subfolders without a backing list item are skipped, so only folders
                            // that exist as list items are returned.
                            if (folder.Item != null)
                            {
                                folderInfo = new FolderInfo();
                                folderInfo.Name = folder.Name;
                                folderInfo.Id = folder.UniqueId;
                                foldersList.Add(folderInfo);
                            }
                        }
                    }
                }
            }

            return foldersList;
        }
    }
}
