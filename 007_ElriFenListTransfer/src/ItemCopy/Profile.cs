using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.Foundation;
using ElriFen.ListTransfer.Utilities;
using ElriFen.ListTransfer.Foundation.Log;

namespace ElriFen.ListTransfer.ItemCopy
{
    /// <summary>
    /// Copy profile which stores the copy source and target and column map data
    /// </summary>
    [Serializable]
    public class Profile
    {

        /// <summary>
        /// Profile's ID
        /// </summary>
        Guid id = Guid.Empty;
        /// <summary>
        /// Profile's user token which run it 
        /// </summary>
        public SPUserToken CurrentUserToken
        {
            // Backed by currentUserToken, which is declared near the end of the class and is null
            // until set.
            get { return currentUserToken; }
            set { currentUserToken = value; }
        }
        /// <summary>
        /// Profile's ID
        /// </summary>
        public Guid ID
        {
            // Stays Guid.Empty until assigned, which RequireNotEmpty treats as unset.
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Profile name, it must be unique
        /// </summary>
        string name;

        /// <summary>
        /// Profile name, it must be unique
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Off by default, so a new profile does not overwrite items already in the target list.
        /// </summary>
        bool overwrite = false;

        /// <summary>
        /// Whether we overwrite exist items if they are already exist in target list
        /// </summary>
        public bool Overwrite
        {
            get { return overwrite; }
            set { overwrite = value; }
        }

        /// <summary>
        /// A new profile is enabled by default, while a new Condition starts disabled.
        /// </summary>
        bool enabled = true;

        /// <summary>
        /// Determine the profile whether is enabled or disabled
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Off by default, so a new profile leaves copied source items in place.
        /// </summary>
        bool deleteSourceItem = false;

        /// <summary>
        /// Whether to delete the item which is copied successfully
        /// </summary>
        public bool DeleteSourceItem
        {
            get { return deleteSourceItem; }
            set { deleteSourceItem = value; }
        }

        /// <summary>
        /// Copy source site collection Id (current site collection id)
        /// </summary>
        Guid sourceSiteId = Guid.Empty;

        /// <summary>
        /// Copy source site collection Id (current site collection id)
        /// </summary>
        public Guid SourceSiteId
        {
            // The site, web and list locators start as Guid.Empty or the empty string, and nothing
            // in this class checks that they were filled in.
            get { return sourceSiteId; }
            set { sourceSiteId = value; }
        }

        /// <summary>
        /// Copy source site Id (current site id)
        /// </summary>
        Guid sourceWebId = Guid.Empty;

        /// <summary>
        /// Copy source site Id (current site id)
        /// </summary>
        public Guid SourceWebId
        {
            get { return sourceWebId; }
            set { sourceWebId = value; }
        }

        /// <summary>
        /// The copy source list's url, (the relative url is partten source web url + url)
        /// </summary>
        string sourceListRelativeUrl = string.Empty;

        /// <summary>
        /// The copy source list's relative url
        /// </summary>
        public string SourceListRelativeUrl
        {
            // Relative to the source web URL, not to the server.
            get { return sourceListRelativeUrl; }
            set { sourceListRelativeUrl = value; }
        }

        /// <summary>
        /// Copy target site colleciton id
        /// </summary>
        Guid targetSiteId = Guid.Empty;

        /// <summary>
        /// Copy target site colleciton id
        /// </summary>
        public Guid TargetSiteId
        {
            get { return targetSiteId; }
            set { targetSiteId = value; }
        }

        /// <summary>
        /// Copy target site Id
        /// </summary>
        Guid targetWebId = Guid.Empty;

        /// <summary>
        /// Copy target site Id
        /// </summary>
        public Guid TargetWebId
        {
            get { return targetWebId; }
            set { targetWebId = value; }
        }

        /// <summary>
        /// The copy target list's Url, (the relative url is partten target web url + url)
        /// </summary>
        string targetListRelativeUrl = string.Empty;

        /// <summary>
        /// The copy target list's Url, (the relative url is partten target web url + url)
        /// </summary>
        public string TargetListRelativeUrl
        {
            // Relative to the target web URL, not to the server.
            get { return targetListRelativeUrl; }
            set { targetListRelativeUrl = value; }
        }

        /// <summary>
        /// Starts as null, but the absolute folder URL below starts as the empty string. Code
        /// reading either one has to handle its own default.
        /// </summary>
        string targetListFolderServerRelativeUrl;

        public string TargetListFolderServerRelativeUrl
        {
            get { return targetListFolderServerRelativeUrl; }
            set { targetListFolderServerRelativeUrl = value; }
        }

        string targetListFolderUrl = string.Empty;

        /// <summary>
        /// Backed by targetListFolderUrl, so the property name and field name differ.
        /// </summary>
        public string TargetListFolderAbsoluteUrl
        {
            get { return targetListFolderUrl; }
            set { targetListFolderUrl = value; }
        }

        /// <summary>
        /// The copy source folder's Url, default is the root folder of copy source
        /// </summary>
        string sourceListFolderUrl = null;

        /// <summary>
        /// The copy source folder's Url, default is the root folder of copy source
        /// </summary>
        public string SourceListFolderUrl
        {
            // Null means the root folder of the source list.
            get { return sourceListFolderUrl; }
            set { sourceListFolderUrl = value; }
        }

        /// <summary>
        /// Starts as an empty list, so a new profile is not reversible. Reversible enumerates this
        /// list, so it must not be set to null.
        /// </summary>
        List<ColumnMap> columnMappings = new List<ColumnMap>();
        /// <summary>
        /// The column mapping between source and target
        /// </summary>
        public List<ColumnMap> ColumnMappings
        {
            get { return columnMappings; }
            set { columnMappings = value; }
        }
                
        PermissionAction permissionAction = PermissionAction.None;
        /// <summary>
        /// The permissions's copy action, inherit or none
        /// </summary>
        public PermissionAction PermissionAction
        {
            get { return permissionAction; }
            set { permissionAction = value; }
        }

        bool syncFolder = false;
        /// <summary>
        /// Whether to sync fold structure when copy items
        /// </summary>
        public bool SyncFolder
        {
            get { return syncFolder; }
            set { syncFolder = value; }
        }

        bool syncVersion = false;
        /// <summary>
        /// Whether to sync versions between copy source and target
        /// </summary>
        public bool SyncVersion
        {
            get { return syncVersion; }
            set { syncVersion = value; }
        }

        /// <summary>
        /// SyncMetaData is stored in syncAttachment, and SyncAttach is stored in syncAttach. The
        /// two flags are separate fields and are set independently.
        /// </summary>
        bool syncAttachment = false;
        /// <summary>
        /// Whether to sync metadata between copy source and target
        /// </summary>
        public bool SyncMetaData
        {
            get { return syncAttachment; }
            set { syncAttachment = value; }
        }

        bool syncAttach = false;
        /// <summary>
        /// Whether to sync attachments between copy source and target
        /// </summary>
        public bool SyncAttach
        {
            get { return syncAttach; }
            set { syncAttach = value; }
        }

        /// <summary>
        /// Current running site Id
        /// </summary>
        Guid currentWebId = Guid.Empty;
        
        /// <summary>
        /// Current running site Id
        /// </summary>
        public Guid CurrentWebId
        {
            get { return currentWebId; }
            set { currentWebId = value; }
        }

        /// <summary>
        /// Whether the column mappings are reversible (TRUE: at least one column mapping is reversible, FALSE: no column mapping is reversible)
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Reversible
        {
            // Computed from ColumnMappings on every read and marked XmlIgnore, so it is never
            // stored with the profile. An empty mapping list gives false.
            get
            {
                bool isReversible = false;
                //if there is one column mapping that is reversible, the profile is reversible
                foreach (ColumnMap columnMap in ColumnMappings)
                {
                    // One reversible map is enough, so the loop stops at the first one.
                    if (columnMap.Reversible)
                    {
                        isReversible = true;
                        break;
                    }
                }

                return isReversible;
            }
        }

        /// <summary>
        /// Current profile progress id, this is a GUID
        /// </summary>
        Guid progressId = Guid.Empty;

        /// <summary>
        /// Current profile progress id, this is a GUID
        /// </summary>
        public Guid ProgressId
        {
            get { return progressId; }
            set { progressId = value; }
        }

        ILog logger;
		public ILog Logger
        {
            get { return logger; }
            set { logger = value; }
        }

        bool isCurrentSite = false;
        public bool IsCurrentSite
        {
            get { return isCurrentSite; }
            set { isCurrentSite = value; }
        }
        string currentLoginUser;
        public string CurrentLoginUser
        {
            get { return currentLoginUser; }
            set { currentLoginUser = value; }
        }       
        /// <summary>
        /// Exposed through CurrentUserToken at the top of the class.
        /// </summary>
        SPUserToken currentUserToken = null;
        /// <summary>
        /// Whether add source item ID as suffix for target title
        /// </summary>
        bool addSuffixForTitle = false;
        /// <summary>
        /// Whether add source item ID as suffix for target title
        /// </summary>
        public bool AddSuffixForTitle
        {
            get { return addSuffixForTitle; }
            set { addSuffixForTitle = value; }
        }
    }   
}
