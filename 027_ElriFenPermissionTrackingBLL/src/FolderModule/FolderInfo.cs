using System;

namespace ElriFen.PermissionTracking.BLL.FolderModule
{
    /// <summary>
    /// The folder information.
    /// </summary>
    public class FolderInfo
    {
        /// <summary>
        /// Gets or sets the name of the folder.
        /// </summary>
        /// <value>The name of the folder.</value>
        public string Name { get; set; }

        /// <summary>
        /// Guids identify the folder inside its list, web and site collection, enough to reopen it.
        /// </summary>
        public Guid Id { get; set; }

        public Guid ListId { get; set; }
        public Guid WebId { get; set; }
        public Guid SiteId { get; set; }


        public bool HasUniquePermission { get; set; }

        /// <summary>
        /// Zone name as text; the type does not parse it.
        /// </summary>
        public string UrlZone { get; set; }

        public FolderType FType { get; set; }
    }
}
