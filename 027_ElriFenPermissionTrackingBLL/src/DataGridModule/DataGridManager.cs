/*
 * Builds the rows for a permission-tracking data grid from SharePoint objects, at each level: web
 * applications, site collections, sub-webs, lists, folders and list items. Each public method
 * creates a DataGridInfo tagged with its level, fetches the child objects through the farm or web
 * application managers, WebEntity or FolderEntity, and maps each one to a flat row with an
 * overloaded Convert. The overloads that take a filter keep only children whose name or title
 * contains the filter text, ignoring case. The item queries open the site, web and list through
 * the ExecuteOn helpers, which dispose the SharePoint objects once the callback returns.
 */
namespace ElriFen.PermissionTracking.BLL.DataGridModule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using ElriFen.Core.Aop.WrapAttribute;
    using ElriFen.PermissionTracking.BLL.FolderModule;
    using ElriFen.PermissionTracking.BLL.Resources;
    using ElriFen.PermissionTracking.BLL.WebModule;
    using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
    using ElriFen.PermissionTracking.SystemInterface.FarmModule;
    using ElriFen.PermissionTracking.SystemInterface.TreeModule;
    using ElriFen.PermissionTracking.SystemInterface.WebApplicationModule;
    using ElriFen.SharePoint.Aop.WrapAttribute;

    /// <summary>
    /// Data grid manager c lass
    /// </summary>
    public class DataGridManager : IDataGridManager
    {
        /// <summary>
        /// Gets or sets the farm manager.
        /// </summary>
        /// <value>
        /// The farm manager.
        /// </value>
        private IFarmManager FarmManager { get; set; }

        /// <summary>
        /// Gets or sets the web application manager.
        /// </summary>
        /// <value>
        /// The web application manager.
        /// </value>
        private IWebApplicationManager WebApplicationManager { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataGridManager"/> class.
        /// </summary>
        /// <param name="farmManager">The farm manager.</param>
        /// <param name="WebApplicationManager">The web application manager.</param>
        public DataGridManager(IFarmManager farmManager, IWebApplicationManager WebApplicationManager)
        {
            // FarmManager supplies the web applications for GetWebApplications, and
            // WebApplicationManager supplies the site collections for GetSiteCollections; the
            // other levels build their own entities from ids.
            this.FarmManager = farmManager;
            this.WebApplicationManager = WebApplicationManager;
        }

        /// <summary>
        /// Gets the web applications.
        /// </summary>
        /// <returns>DataGridInfo<WebApplicationRow> Object </returns>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public DataGridInfo<WebApplicationRow> GetWebApplications()
        {
            // DataGridType tells the caller which level the rows belong to; here it is the
            // WebApplication tree node name.
            DataGridInfo<WebApplicationRow> gridInfo = new DataGridInfo<WebApplicationRow>
            {
                DataGridType = TreeNodeType.WebApplication.ToString(),
            };

            var webApplications = this.FarmManager.GetAllWebApplications();

            // Select(Convert) binds to the SPWebApplication overload of Convert, and ToList runs
            // the mapping before the method returns.
            gridInfo.Items = webApplications.Select(Convert).ToList();

            return gridInfo;
        }

        /// <summary>
        /// Gets the web applications.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>DataGridInfo<WebApplicationRow> Object </returns>
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public DataGridInfo<WebApplicationRow> GetWebApplications(string filter)
        {
            DataGridInfo<WebApplicationRow> gridInfo = new DataGridInfo<WebApplicationRow>
            {
                DataGridType = TreeNodeType.WebApplication.ToString(),
            };

            var webApplications = this.FarmManager.GetAllWebApplications();

            // Items starts as an empty list, so the caller gets an empty grid, not a null one,
            // when nothing matches or the manager returns null.
            gridInfo.Items = new List<WebApplicationRow>();

            if (webApplications != null)
            {
                foreach (SPWebApplication item in webApplications)
                {
                    // Web applications are matched on Name; with a null or empty filter Contains
                    // returns true, so every web application is kept.
                    if (this.Contains(item.Name, filter))
                    {
                        gridInfo.Items.Add(this.Convert(item));
                    }
                }
            }

            return gridInfo;
        }

        /// <summary>
        /// Gets the site collections.
        /// </summary>
        /// <param name="webAppid">The web appid.</param>
        /// <returns>DataGridInfo<WebRow> Object </returns>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [NotThrowException]
        public DataGridInfo<WebRow> GetSiteCollections(Guid webAppid)
        {
            DataGridInfo<WebRow> gridInfo = new DataGridInfo<WebRow>
           {
               DataGridType = TreeNodeType.SiteCollection.ToString(),
           };

            SPSiteCollection siteCollection = this.WebApplicationManager.GetWebApplicationSiteCollection(webAppid);
            // Each SPSite yielded by the collection is disposed right after its row is built;
            // ToList forces this now, while RootWeb can still be read inside the using block.
            gridInfo.Items = siteCollection.Select(site =>
            {
                using (site)
                {
                    return this.Convert(site);
                }
            }).ToList();

            return gridInfo;
        }

        /// <summary>
        /// Gets the site collections.
        /// </summary>
        /// <param name="webAppid">The web appid.</param>
        /// <param name="filter">The filter.</param>
        /// <returns>DataGridInfo<WebRow> Object </returns>
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public DataGridInfo<WebRow> GetSiteCollections(Guid webAppid, string filter)
        {
            DataGridInfo<WebRow> gridInfo = new DataGridInfo<WebRow>
           {
               DataGridType = TreeNodeType.SiteCollection.ToString(),
           };

            SPSiteCollection siteCollection = this.WebApplicationManager.GetWebApplicationSiteCollection(webAppid);

            gridInfo.Items = new List<WebRow>();

            if (siteCollection != null)
            {
                foreach (SPSite item in siteCollection)
                {
                    // The site is disposed whether or not it passes the filter, so skipped sites
                    // are released too.
                    using (item)
                    {
                        // Site collections are matched on their root web's title, the same value
                        // Convert puts in Title.
                        if (this.Contains(item.RootWeb.Title, filter))
                        {
                            gridInfo.Items.Add(this.Convert(item));
                        }
                    }
                }
            }

            return gridInfo;
        }

        /// <summary>
        /// Gets the webs.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <returns>DataGridInfo<WebRow> Object </returns>
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        public DataGridInfo<WebRow> GetWebs(Guid siteId, Guid webId, string urlZone)
        {
            DataGridInfo<WebRow> gridInfo = new DataGridInfo<WebRow>
           {
               DataGridType = TreeNodeType.Web.ToString(),
           };

            // urlZone must be the exact name of an SPUrlZone member, because CovertUrlZone parses
            // it with Enum.Parse.
            WebEntity webEntity = new WebEntity(siteId, webId, this.CovertUrlZone(urlZone));
            var webs = webEntity.GetNextLevelSubWebs();

            // Select(Convert) binds to the SPWeb overload, so each row gets ItemType Web and its
            // own id as both Id and WebId.
            gridInfo.Items = webs.Select(Convert).ToList();

            return gridInfo;
        }

        /// <summary>
        /// Gets the webs.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <param name="filter">The filter.</param>
        /// <returns>DataGridInfo<WebRow> Object </returns>
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public DataGridInfo<WebRow> GetWebs(Guid siteId, Guid webId, string urlZone, string filter)
        {
            DataGridInfo<WebRow> gridInfo = new DataGridInfo<WebRow>
           {
               DataGridType = TreeNodeType.Web.ToString(),
           };

            WebEntity webEntity = new WebEntity(siteId, webId, this.CovertUrlZone(urlZone));
            var webs = webEntity.GetNextLevelSubWebs();

            gridInfo.Items = new List<WebRow>();

            if (webs != null)
            {
                foreach (var item in webs)
                {
                    // Sub-webs are matched on Title, ignoring case.
                    if (this.Contains(item.Title, filter))
                    {
                        gridInfo.Items.Add(this.Convert(item));
                    }
                }
            }

            return gridInfo;
        }

        /// <summary>
        /// Gets the lists.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <returns>DataGridInfo<ListRow> Object </returns>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public DataGridInfo<ListRow> GetLists(Guid siteId, Guid webId, string urlZone)
        {
            DataGridInfo<ListRow> gridInfo = new DataGridInfo<ListRow>
           {
               DataGridType = TreeNodeType.List.ToString(),
           };

            WebEntity webEntity = new WebEntity(siteId, webId, this.CovertUrlZone(urlZone));
            var lists = webEntity.GetNextLevelSubLists();

            // Select(Convert) binds to the SPList overload, which tags document libraries as
            // Libray and all other lists as List.
            gridInfo.Items = lists.Select(Convert).ToList();

            return gridInfo;
        }

        /// <summary>
        /// Gets the lists.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <param name="filter">The filter.</param>
        /// <returns>DataGridInfo<ListRow> Object</returns>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [NotThrowException]
        public DataGridInfo<ListRow> GetLists(Guid siteId, Guid webId, string urlZone, string filter)
        {
            DataGridInfo<ListRow> gridInfo = new DataGridInfo<ListRow>
           {
               DataGridType = TreeNodeType.List.ToString(),
           };

            WebEntity webEntity = new WebEntity(siteId, webId, this.CovertUrlZone(urlZone));
            var lists = webEntity.GetNextLevelSubLists();

            gridInfo.Items = new List<ListRow>();

            if (lists != null)
            {
                foreach (var item in lists)
                {
                    // Lists are matched on Title, the same value shown in the row.
                    if (this.Contains(item.Title, filter))
                    {
                        gridInfo.Items.Add(this.Convert(item));
                    }
                }
            }

            return gridInfo;
        }

        /// <summary>
        /// Gets the folders.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="listId">The list id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <returns>DataGridInfo<FolderRow> Object </returns>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [NotThrowException]
        public DataGridInfo<FolderRow> GetFolders(Guid siteId, Guid webId, Guid listId, string urlZone)
        {
            DataGridInfo<FolderRow> gridInfo = new DataGridInfo<FolderRow>
           {
               DataGridType = TreeNodeType.Folder.ToString(),
           };

            // List-level folders pass Guid.Empty as the folder id, so the entity is identified by
            // site, web and list alone.
            FolderEntity folderEntity = new FolderEntity(siteId, webId, listId, Guid.Empty, this.CovertUrlZone(urlZone));
            var folders = folderEntity.GetListFirstLevelFolder();

            gridInfo.Items = folders.Select(Convert).ToList();

            return gridInfo;
        }

        /// <summary>
        /// Gets the folders.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="listId">The list id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <param name="filter">The filter.</param>
        /// <returns>DataGridInfo<FolderRow> Object </returns>
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        public DataGridInfo<FolderRow> GetFolders(Guid siteId, Guid webId, Guid listId, string urlZone, string filter)
        {
            DataGridInfo<FolderRow> gridInfo = new DataGridInfo<FolderRow>
           {
               DataGridType = TreeNodeType.Folder.ToString(),
           };

            FolderEntity folderEntity = new FolderEntity(siteId, webId, listId, Guid.Empty, this.CovertUrlZone(urlZone));
            var folders = folderEntity.GetListFirstLevelFolder();

            gridInfo.Items = new List<FolderRow>();
            if (folders != null)
            {
                foreach (var item in folders)
                {
                    // Folders are matched on Name, which Convert also uses as the row title.
                    if (this.Contains(item.Name, filter))
                    {
                        gridInfo.Items.Add(this.Convert(item));
                    }
                }
            }

            return gridInfo;
        }

        /// <summary>
        /// Gets the sub folders.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <param name="folderId">The folder id.</param>
        /// <returns>DataGridInfo<FolderRow> Object </returns>
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public DataGridInfo<FolderRow> GetSubFolders(Guid siteId, Guid webId, Guid folderId, string urlZone)
        {
            DataGridInfo<FolderRow> gridInfo = new DataGridInfo<FolderRow>
           {
               DataGridType = TreeNodeType.Folder.ToString(),
           };

            // Sub-folders pass Guid.Empty as the list id and identify the parent by folderId
            // instead; GetChildFolders returns the children of that folder.
            FolderEntity folderEntity = new FolderEntity(siteId, webId, Guid.Empty, folderId, this.CovertUrlZone(urlZone));
            var folders = folderEntity.GetChildFolders();
            gridInfo.Items = folders.Select(Convert).ToList();

            return gridInfo;
        }

        /// <summary>
        /// Gets the sub folders.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <param name="webId">The web id.</param>
        /// <param name="urlZone">The URL zone.</param>
        /// <param name="folderId">The folder id.</param>
        /// <param name="filter">The filter.</param>
        /// <returns>DataGridInfo<FolderRow> Object </returns>
        [ElevatePrivilege]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public DataGridInfo<FolderRow> GetSubFolders(Guid siteId, Guid webId, Guid folderId, string urlZone, string filter)
        {
            DataGridInfo<FolderRow> gridInfo = new DataGridInfo<FolderRow>
           {
               DataGridType = TreeNodeType.Folder.ToString(),
           };

            FolderEntity folderEntity = new FolderEntity(siteId, webId, Guid.Empty, folderId, this.CovertUrlZone(urlZone));
            var folders = folderEntity.GetChildFolders();
            gridInfo.Items = new List<FolderRow>();
            if (folders != null)
            {
                foreach (var item in folders)
                {
                    // Child folders are filtered on Name in the same way as the list-level
                    // folders.
                    if (this.Contains(item.Name, filter))
                    {
                        gridInfo.Items.Add(this.Convert(item));
                    }
                }
            }

            return gridInfo;
        }

        /// <summary>
        /// Coverts the URL zone.
        /// </summary>
        /// <param name="urlZone">The URL zone.</param>
        /// <returns>SPUrlZone object </returns>
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        private SPUrlZone CovertUrlZone(string urlZone)
        {
            // Enum.Parse is case-sensitive here and accepts member names or numeric strings; a
            // null string throws ArgumentNullException, and an unknown name throws
            // ArgumentException.
            return (SPUrlZone)Enum.Parse(typeof(SPUrlZone), urlZone);
        }

        /// <summary>
        /// Contains the specified original.
        /// </summary>
        /// <param name="original">The original.</param>
        /// <param name="current">The current.</param>
        /// <returns>bool object </returns>
        private bool Contains(string original, string current)
        {
            // An empty or null filter accepts everything; this is what makes the filtered
            // overloads fall back to the full list.
            if (string.IsNullOrEmpty(current))
            {
                return true;
            }

            // With a non-empty filter, a child with no name or title can never match.
            if (string.IsNullOrEmpty(original))
            {
                return false;
            }

            // The match is a case-insensitive substring test: original "Marketing Site" and filter
            // "SITE" both become lower case, and "marketing site" contains "site", so the result
            // is true.
            return original.ToLower().Contains(current.ToLower());
        }

        /// <summary>
        /// Converts the specified web application.
        /// </summary>
        /// <param name="webApplication">The web application.</param>
        /// <returns>Web application row object </returns>
        private WebApplicationRow Convert(SPWebApplication webApplication)
        {
            WebApplicationRow item = new WebApplicationRow();

            item.Id = webApplication.Id.ToString();
            item.Name = webApplication.Name;
            // Port is taken from the first server binding of the Default zone's IIS settings.
            item.Port = webApplication.IisSettings[SPUrlZone.Default].ServerBindings[0].Port;
            // Url is the incoming URL of the response URL for the Default zone.
            item.Url = webApplication.AlternateUrls.GetResponseUrl(SPUrlZone.Default).IncomingUrl;
            item.ItemType = DataGridItemType.WebApplication.ToString();

            return item;
        }

        /// <summary>
        /// Converts the specified site.
        /// </summary>
        /// <param name="site">The site.</param>
        /// <returns>Web row object </returns>
        private WebRow Convert(SPSite site)
        {
            WebRow item = new WebRow();

            // Id and SiteId both hold the site collection id, while WebId holds the root web's id
            // so the row can be used to open webs below it.
            item.Id = site.ID.ToString();
            item.Title = site.RootWeb.Title;
            item.Url = site.Url;
            item.Description = site.RootWeb.Description;
            item.HasUniquePermission = site.RootWeb.HasUniqueRoleAssignments;
            item.ItemType = DataGridItemType.SiteCollection.ToString();
            // UrlZone is the zone the SPSite was opened through; the caller passes it back as
            // urlZone on later calls.
            item.UrlZone = site.Zone.ToString();
            item.WebId = site.RootWeb.ID.ToString();
            item.SiteId = site.ID.ToString();

            return item;
        }

        /// <summary>
        /// Converts the specified web.
        /// </summary>
        /// <param name="web">The web.</param>
        /// <returns>object Web row object  </returns>
        private WebRow Convert(SPWeb web)
        {
            WebRow item = new WebRow();

            item.Id = web.ID.ToString();
            item.Title = web.Title;
            item.Description = web.Description;
            item.Url = web.Url;
            item.HasUniquePermission = web.HasUniqueRoleAssignments;
            item.ItemType = DataGridItemType.Web.ToString();
            // UrlZone and SiteId come from the web's parent site collection, so a row can open the
            // same site again.
            item.UrlZone = web.Site.Zone.ToString();
            item.SiteId = web.Site.ID.ToString();
            item.WebId = web.ID.ToString();

            return item;
        }

        /// <summary>
        /// Converts the specified list.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>ListRow Object  </returns>
        private ListRow Convert(SPList list)
        {
            ListRow item = new ListRow();

            item.Id = list.ID.ToString();
            item.Title = list.Title;
            item.Description = list.Description;
            item.Items = list.ItemCount;
            item.HasUniquePermission = list.HasUniqueRoleAssignments;
            // Document libraries are tagged DataGridItemType.Libray and every other base type is
            // tagged List.
            item.ItemType = list.BaseType == SPBaseType.DocumentLibrary ? DataGridItemType.Libray.ToString() : DataGridItemType.List.ToString();
            item.UrlZone = list.ParentWeb.Site.Zone.ToString();
            item.SiteId = list.ParentWeb.Site.ID.ToString();
            item.WebId = list.ParentWeb.ID.ToString();

            return item;
        }

        /// <summary>
        /// Converts the specified folder.
        /// </summary>
        /// <param name="folder">The folder.</param>
        /// <returns>FolderRow Object</returns>
        private FolderRow Convert(FolderInfo folder)
        {
            FolderRow item = new FolderRow();

            item.Id = folder.Id.ToString();
            item.Title = folder.Name;
            // Type is the display text: "Folder" for a plain folder, and "Document Set" for any
            // other FolderType.
            item.Type = folder.FType == FolderType.Folder ? folder.FType.ToString() : "Document Set";
            item.HasUniquePermission = folder.HasUniquePermission;
            // ItemType keeps the enum name even for document sets, unlike Type, which holds the
            // display text.
            item.ItemType = folder.FType.ToString();
            item.SiteId = folder.SiteId.ToString();
            item.WebId = folder.WebId.ToString();
            item.UrlZone = folder.UrlZone;

            return item;
        }

        /// <summary>
        /// Builds an item row, first as a plain item keyed by UniqueId, then overwritten with
        /// folder data when the item is a folder. A non-folder item gets its title from the display
        /// field that GetField chooses. Only ids, flags and strings are copied, so the row outlives
        /// the SPSite and SPWeb that the ExecuteOn helpers dispose.
        /// </summary>
        private AdvancedItemRow Convert(SPSite site, SPWeb web, SPList list, SPListItem item)
        {
            AdvancedItemRow row = new AdvancedItemRow
            {
                ItemId = item.ID,
                UrlZone = site.Zone.ToString(),
                SiteId = site.ID.ToString(),
                WebId = web.ID.ToString(),
                ListId = list.ID.ToString(),
                HasUniquePermission = item.HasUniqueRoleAssignments,
                Type = DataGridItemType.Item.ToString(),
                ItemType = DataGridItemType.Item.ToString(),
                Id = item.UniqueId.ToString()
            };

            // A non-null Folder marks the item as a folder or document set; its title, type and id
            // then come from the folder, not the item.
            if (item.Folder != null)
            {
                row.Title = item.Folder.Name;
                var progId = item.Folder.ProgID;
                // The item counts as a document set when the folder's ProgID contains
                // "DocumentSet" (a case-sensitive match); a null ProgID falls through to Folder.
                FolderType folderType = progId != null && progId.IndexOf("DocumentSet") != -1 ? FolderType.DocumentSet : FolderType.Folder;
                row.ItemType = folderType.ToString();
                row.Type = folderType == FolderType.Folder ? folderType.ToString() : "Document Set";
                row.Id = item.Folder.UniqueId.ToString();
            }
            else
            {
                // For ordinary items, the title is the text value of the first field GetField
                // finds; if the list has none of those fields, Title stays empty.
                SPField field = this.GetField(list);
                if (field != null)
                {
                    row.Title = field.GetFieldValueAsText(item[field.InternalName]);
                }
            }

            // An empty title, from either branch, is replaced by the localized no-title text, so
            // the grid never shows a blank name.
            if (string.IsNullOrEmpty(row.Title))
            {
                row.Title = DomainResource.Search_Result_NoTitle;
            }

            return row;
        }

        /// <summary>
        /// Chooses the field that names an item, by priority: the URL field for a links list, then
        /// the file name field for a document library, then Title. It returns null when none
        /// exists.
        /// </summary>
        private SPField GetField(SPList list)
        {
            SPField field = null;

            // A links list that lacks the URL field leaves field null and moves on to the later
            // checks.
            if (list.BaseTemplate == SPListTemplateType.Links)
            {
                // this is a links list
                if (list.Fields.Contains(SPBuiltInFieldId.URL))
                {
                    field = list.Fields[SPBuiltInFieldId.URL];
                }
            }

            // The null check keeps a URL field found above from being replaced.
            if (field == null && list.BaseType == SPBaseType.DocumentLibrary)
            {
                // this is a document library
                if (list.Fields.Contains(SPBuiltInFieldId.FileLeafRef))
                {
                    field = list.Fields[SPBuiltInFieldId.FileLeafRef];
                }
            }

            // Title is the fallback for generic lists and for any list missing the earlier fields.
            if (field == null)
            {
                // we haven't found a field yet
                if (list.Fields.Contains(SPBuiltInFieldId.Title))
                {
                    field = list.Fields[SPBuiltInFieldId.Title];
                }
            }

            return field;
        }

        /// <summary>
        /// Reports a list as a library only when its base type is DocumentLibrary and it also has
        /// the file name field.
        /// </summary>
        private bool CheckIsLibrary(SPList list)
        {
            bool isLibrary = false;

            if (list.BaseType == SPBaseType.DocumentLibrary)
            {
                isLibrary = list.Fields.Contains(SPBuiltInFieldId.FileLeafRef);
            }

            return isLibrary;
        }

        /// <summary>
        /// Builds the CAML Where clause for a filtered item query, using the same field priority as
        /// GetField. It returns null when no suitable field exists.
        /// </summary>
        private string QueryString(SPList list, string filter)
        {
            string query = null;
            // The filter is escaped before it goes into the CAML text, so characters such as < and
            // & in user input stay inside the Value element. For example, "a<b" becomes "a&lt;b".
            string escapedFilter = SecurityElement.Escape(filter);

            if (list.BaseTemplate == SPListTemplateType.Links)
            {
                // this is a links list
                if (list.Fields.Contains(SPBuiltInFieldId.URL))
                {
                    // A links list that has the URL field gets an empty query, with no Where
                    // condition, so the filter does not narrow its items; the empty string is
                    // non-null, which also skips the checks below.
                    query = string.Empty;
                }
            }

            if (query == null && list.BaseType == SPBaseType.DocumentLibrary)
            {
                // this is a document library
                if (list.Fields.Contains(SPBuiltInFieldId.FileLeafRef))
                {
                    SPField field = list.Fields[SPBuiltInFieldId.FileLeafRef];
                    // The Contains operator matches the escaped filter as a substring of the file
                    // name field, referenced by its internal name.
                    query = string.Format("<Where><Contains><FieldRef Name='{0}'/><Value Type='Text'>{1}</Value></Contains></Where>", field.InternalName, escapedFilter);
                }
            }

            if (query == null)
            {
                // we haven't found a field yet
                if (list.Fields.Contains(SPBuiltInFieldId.Title))
                {
                    SPField field = list.Fields[SPBuiltInFieldId.Title];
                    // Here the Title field is used; its internal name goes into FieldRef, and the
                    // escaped filter goes into the Value element.
                    query = string.Format("<Where><Contains><FieldRef Name='{0}'/><Value Type='Text'>{1}</Value></Contains></Where>", field.InternalName, escapedFilter);
                }
            }

            return query;
        }

        [NotThrowException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        public DataGridInfo<AdvancedItemRow> GetItemsFromList(Guid siteId, Guid webId, Guid listId, string urlZone, string filter, uint limited, out bool isLibrary)
        {
            // Items are tagged with DataGridItemType.Item, not a TreeNodeType, because they are
            // leaf rows with no tree level.
            DataGridInfo<AdvancedItemRow> itemRows = new DataGridInfo<AdvancedItemRow>
            {
                DataGridType = DataGridItemType.Item.ToString()
            };

            // Out parameters cannot be used inside a lambda, so the result is written to this
            // local and copied to isLibrary after the callback.
            bool isLibraryTemp = false;

            // All reads of the site, web, list and items happen inside the callback, because
            // ExecuteOnList disposes the SPSite and SPWeb when it returns.
            this.ExecuteOnList((site, web, list) =>
            {
                SPQuery query = new SPQuery
                {
                    RowLimit = limited,
                };

                // Without a filter, the query has only a row limit and returns up to that many
                // items in the list's default order.
                if (!string.IsNullOrEmpty(filter))
                {
                    query.Query = this.QueryString(list, filter);
                }

                SPListItemCollection listItems = list.GetItems(query);
                List<AdvancedItemRow> rows = new List<AdvancedItemRow>();
                foreach (SPListItem item in listItems)
                {
                    rows.Add(this.Convert(site, web, list, item));
                }

                // Rows are built into a local list and assigned in one step, so Items stays null
                // if the callback fails before this point.
                itemRows.Items = rows;

                isLibraryTemp = this.CheckIsLibrary(list);
            }, siteId, webId, listId);

            // isLibrary is set only after the callback finishes; if the callback stops early, it
            // keeps the false it started with.
            isLibrary = isLibraryTemp;
            return itemRows;
        }

        /// <summary>
        /// Opens the site collection and web by id, runs the callback, and disposes both in reverse
        /// order when it finishes or throws.
        /// </summary>
        private void ExecuteOnWeb(RunOnWeb runOnWeb, Guid siteId, Guid webId)
        {
            using (SPSite site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    runOnWeb(site, web);
                }
            }
        }

        private void ExecuteOnList(RunOnList runOnList, Guid siteId, Guid webId, Guid listId)
        {
            this.ExecuteOnWeb((site, web) =>
            {
                // Looks up the list by id on the web that is already open, so the list shares the
                // callback's lifetime.
                SPList list = web.Lists[listId];
                runOnList(site, web, list);
            }, siteId, webId);
        }

        private void ExecuteOnFolder(RunOnFolder runOnFolder, Guid siteId, Guid webId, Guid folderId)
        {
            this.ExecuteOnWeb((site, web) =>
            {
                // Looks up the folder by its unique id, then gets its list from ParentListId, so
                // callers need only the folder id, not the list id.
                SPFolder folder = web.GetFolder(folderId);
                SPList list = web.Lists[folder.ParentListId];
                runOnFolder(site, web, list, folder);
            }, siteId, webId);
        }

        [NotThrowException]
        [ElevatePrivilege]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public DataGridInfo<AdvancedItemRow> GetItemsFromFolder(Guid siteId, Guid webId, Guid folderId, string urlZone, string filter, uint limited, out bool isLibrary)
        {
            DataGridInfo<AdvancedItemRow> itemRows = new DataGridInfo<AdvancedItemRow>
            {
                DataGridType = DataGridItemType.Item.ToString()
            };

            bool isLibraryTemp = false;

            this.ExecuteOnFolder((site, web, list, folder) =>
            {
                // Setting Folder limits the query to that folder; the row limit and the optional
                // filter work as in GetItemsFromList.
                SPQuery query = new SPQuery
                {
                    RowLimit = limited,
                    Folder = folder
                };

                if (!string.IsNullOrEmpty(filter))
                {
                    query.Query = this.QueryString(list, filter);
                }

                SPListItemCollection listItems = list.GetItems(query);
                List<AdvancedItemRow> rows = new List<AdvancedItemRow>();
                foreach (SPListItem item in listItems)
                {
                    rows.Add(this.Convert(site, web, list, item));
                }

                // As with the list query, Items is assigned only after every item in the result
                // has been converted.
                itemRows.Items = rows;

                isLibraryTemp = this.CheckIsLibrary(list);
            }, siteId, webId, folderId);

            // The library flag is copied out of the captured local after the folder callback
            // returns, because out parameters cannot be used inside the lambda.
            isLibrary = isLibraryTemp;
            return itemRows;
        }

        /// <summary>
        /// Callback shapes for the ExecuteOn helpers; each one receives objects that are valid only
        /// until the callback returns.
        /// </summary>
        private delegate void RunOnWeb(SPSite site, SPWeb web);

        private delegate void RunOnList(SPSite site, SPWeb web, SPList list);

        private delegate void RunOnFolder(SPSite site, SPWeb web, SPList list, SPFolder folder);
    }
}
