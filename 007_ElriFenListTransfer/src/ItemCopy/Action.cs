using System;

namespace ElriFen.ListTransfer.ItemCopy
{
    /// <summary>
    /// The action on the page, which will change the current mode and update the URL
    /// </summary>
    public enum Action
    {
        /// <summary>
        /// Add a new item
        /// </summary>
        Add,
        /// <summary>
        /// Edit an existing item
        /// </summary>
        Edit,
        /// <summary>
        /// Delete an item
        /// </summary>
        Delete,
        /// <summary>
        /// Activate a disabled item
        /// </summary>
        Activate,
        /// <summary>
        /// Deactive the enabled item
        /// </summary>
        Deactivate,
        /// <summary>
        /// Manage license for this item
        /// </summary>
        ManageLicense,
        /// <summary>
        /// Sync data with source data
        /// </summary>
        Sync,
        /// <summary>
        /// View the log of transfer
        /// </summary>
        ViewLog,

        /// <summary>
        /// Only for selecting source site
        /// </summary>
        SelectSourceSite,
        /// <summary>
        /// Only for selecting target site
        /// </summary>
        SelectTargetSite,
        /// <summary>
        /// Only for selecting source list
        /// </summary>
        SelectSourceList,
        /// <summary>
        /// Only for selecting target list
        /// </summary>
        SelectTargetList,
        /// <summary>
        /// Only for selecting union column
        /// </summary>
        SelectUnionColumn,

        /// <summary>
        /// Save operation, internal use.
        /// </summary>
        Save,
    }

    /// <summary>
    /// Permission action to the source or target data.
    /// </summary>
    [Serializable]
    public enum PermissionAction
    {
        /// <summary>
        /// Nothing
        /// </summary>
        None = 0,
        /// <summary>
        /// Require the permission of source list
        /// </summary>
        Source = 1,
        /// <summary>
        /// Require the permission of target list
        /// </summary>
        Union = 2,
        /// <summary>
        /// Require the permission of source list, or target list
        /// </summary>
        SourceOrUnion = 3,
        /// <summary>
        /// Require the permission of source list, and target list
        /// </summary>
        SourceAndUnion = 4,
        /// <summary>
        /// Keep the source's permissions (the paste and duplicate commands' name for Source)
        /// </summary>
        Sync = Source,
        /// <summary>
        /// Keep the source's permissions (the copy dialog's name for Source)
        /// </summary>
        CopyPermission = Source
    }
}
