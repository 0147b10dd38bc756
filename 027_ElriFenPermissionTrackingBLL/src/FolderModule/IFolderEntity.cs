/*
 * Folder operations: listing child and first-level folders as FolderInfo, changing permission
 * inheritance, and removing permissions for given logins.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.BLL.FolderModule
{
    public interface IFolderEntity
    {
        List<FolderInfo> GetChildFolders();
        List<FolderInfo> GetListFirstLevelFolder();
        void BreakInheritance();
        void InheritInheritance();
        void RemovePermission(bool removeFromGroup, bool removeDirectly, string[] logins);
    }
}
