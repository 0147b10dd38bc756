/*
 * Immutable criterion that locates a scope by its tree node category plus the site, web and list
 * ids. All four values are fixed by the constructor.
 */
using System;
using System.Web;
using System.Web.UI;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;

namespace ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule
{
	public class ScopeCriteria
    {
        public ScopeCriteria(TreeNodeType treeNodeType, Guid siteId, Guid webId, Guid listId)
        {
            this.NodeCategory = treeNodeType;
            this.SiteId = siteId;
            this.WebId = webId;
            this.ListId = listId;
        }

        public TreeNodeType NodeCategory { get; private set; }

        public Guid SiteId { get; private set; }

        public Guid WebId { get; private set; }

        /// <summary>
        /// The constructor accepts any Guid here, Guid.Empty included, without checking it.
        /// </summary>
        public Guid ListId { get; private set; }
    }
}
