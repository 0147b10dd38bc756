/*
 * Describes one node of the scope tree that IScopeManager returns: its kind, the site, web, list
 * and folder Guids that locate it, and flags plus display text for showing it.
 */
using System;

namespace ElriFen.PermissionTracking.SystemInterface.ScopeModule
{
    public class ScopeTreeNodeInfo
    {
        public ScopeTreeNodeCategory NodeCategory
        {
            get;
            set;
        }

        public Guid SiteId
        {
            get;
            set;
        }

        public Guid WebId
        {
            get;
            set;
        }

        /// <summary>
        /// ListId and FolderId have no default set here, so on a node where they are not assigned
        /// they read as Guid.Empty.
        /// </summary>
        public Guid ListId
        {
            get;
            set;
        }

        public Guid FolderId
        {
            get;
            set;
        }

        public Boolean CanTrack
        {
            get;
            set;
        }

        public Boolean CanCurrentUserManagePermissions
        {
            get;
            set;
        }

        public Boolean HasUniquePermission
        {
            get;
            set;
        }

        public String DisplayName
        {
            get;
            set;
        }

        public String ScopeImageUrl
        {
            get;
            set;
        }
    }
}
