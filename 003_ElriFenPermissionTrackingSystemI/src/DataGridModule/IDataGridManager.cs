/*
 * Defines the kinds of SharePoint object a grid row can show, and the contract for loading grid
 * data level by level: web applications, site collections, webs, lists, folders, subfolders and
 * items. Each call returns a DataGridInfo of the matching row type, and site collections and webs
 * share WebRow. Every level except items has an overload with a filter string and one without, and
 * the item calls always take a filter. Calls below site collections locate their parent by site
 * and web ids, a list or folder id, and a URL zone.
 */
using System;
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.DataGridModule
{
    /// <summary>
    /// Aliases share a value with their base member, so Enum.ToString or GetName on such a value
    /// may return any of its names. Compare values rather than name text. Enum.Parse accepts each
    /// alias.
    /// </summary>
    public enum DataGridItemType
    {
        Farm = 0,
        WebApplication = 1,
        SiteCollection = 2,
        Web = 3,
        List = 4,
        Library = 5,
        Folder = 6,
        DocumentSet = 7,
        Item = 8,
        SharePointGroup = 9,
        SharePointUser = 10,
        DomainUser = 11,
        // Names that 016 and 027 use; a second spelling of a member is an alias of it.
        SubSite = Web,
        Portal = SiteCollection,
        RootWeb = SiteCollection,
        RootSite = SiteCollection,
        DocumentLibrary = Library,
        Document_Library = Library,
        Libary = Library,
        Libray = Library,
        ListFolder = Folder,
        SPFolder = Folder,
        ListItem = Item,
        ListFile = Item,
        SPListItem = Item,
        Document = Item,
        SharepointUser = SharePointUser,
        SharepointGroup = SharePointGroup,
        /// <summary>
        /// The value is set explicitly because an implicit one would follow SharepointGroup (9) and
        /// become 10, which collides with SharePointUser.
        /// </summary>
        ImplicitFolder = 12,
        NoImplicitFolder = 13,
        RecycleBinFolder = 14,
        Other = 15,
        // Kinds that share a switch with List and Folder, so not aliases of them.
        RootList = 16,
        RootFolder = 17,
        LibaryFolder = 18,
        // ChangeInheritanceManager refuses a "Site" row and handles a "Web" row, so Site is not an alias of Web.
        Site = 19,
    }

   
    public interface IDataGridManager
    {
        DataGridInfo<WebApplicationRow> GetWebApplications();

        DataGridInfo<WebApplicationRow> GetWebApplications(string filter);

        DataGridInfo<WebRow> GetSiteCollections(Guid webAppid);
        
        DataGridInfo<WebRow> GetSiteCollections(Guid webAppid, string filter);

        DataGridInfo<WebRow> GetWebs(Guid siteId, Guid webId, string urlZone);

        DataGridInfo<WebRow> GetWebs(Guid siteId, Guid webId, string urlZone, string filter);

        DataGridInfo<ListRow> GetLists(Guid siteId, Guid webId, string urlZone);

        DataGridInfo<ListRow> GetLists(Guid siteId, Guid webId, string urlZone, string filter);

        DataGridInfo<FolderRow> GetFolders(Guid siteId, Guid webId, Guid listId, string urlZone);

        DataGridInfo<FolderRow> GetFolders(Guid siteId, Guid webId, Guid listId, string urlZone, string filter);

        /// <summary>
        /// Unlike GetFolders, this takes a folder id without a list id.
        /// </summary>
        DataGridInfo<FolderRow> GetSubFolders(Guid siteId, Guid webId, Guid folderId, string urlZone);

        DataGridInfo<FolderRow> GetSubFolders(Guid siteId, Guid webId, Guid folderId, string urlZone, string filter);

        /// <summary>
        /// isLibrary is an out parameter, so every implementation must assign it before returning,
        /// even when there are no results.
        /// </summary>
        DataGridInfo<AdvancedItemRow> GetItemsFromList(Guid siteId, Guid webId, Guid listId, string urlZone, string filter, uint limited, out bool isLibrary);

        DataGridInfo<AdvancedItemRow> GetItemsFromFolder(Guid siteId, Guid webId, Guid folderId, string urlZone, string filter, uint limited, out bool isLibrary);
    }
}
