/*
 * Declares a lookup that lists a folder's child folders, given site, web and folder Guids and an
 * SPUrlZone.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;

namespace ElriFen.PermissionTracking.SystemInterface.FolderModule
{
    public interface IFolderManager
    {
        List<FolderInfo> GetChildFolders(Guid siteId, Guid webId, Guid folderId, SPUrlZone urlZone);
    }
}
