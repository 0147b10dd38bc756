/*
 * Site operations: listing the next level of sub webs and lists, telling whether this is the root
 * web, changing inheritance and removing permissions for given logins.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.WebModule
{
    public interface IWebEntity
    {
        List<SPWeb> GetNextLevelSubWebs();
        List<SPList> GetNextLevelSubLists();
        bool IsRootWeb { get; }

        void BreakInheritance();
        void InheritInheritance();
        void RemovePermission(bool removeFromGroup, bool removeDirectly, string[] logins);
    }
}
