/*
 * Builds a group relationship report as a DataTable. It opens the site collection and web named by
 * the first scope criterion, builds a securable object tree rooted at that web, and walks the tree
 * with a GroupSecurableObjectVisitor, which produces the table. The site, the web and the tree are
 * each disposed by nested using blocks once the traversal returns.
 */
namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    #region directives

    using System.Collections.Generic;
    using System.Data;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;

    using ElriFen.Core.Aop.WrapAttribute;
    using ElriFen.PermissionTracking.BLL.ScopeModule;
    using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;
    using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;
    using ElriFen.PermissionTracking.BLL.Utility;
    using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
    using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
    using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
    using ElriFen.PermissionTracking.SystemInterface.TreeModule;
    using ElriFen.SharePoint.Aop.WrapAttribute;
    using ElriFen.SharePoint.Utility;

    using TreeNode = ElriFen.PermissionTracking.SystemInterface.TreeModule.TreeNode;

    #endregion

    /// <summary>
    /// The Group Relationship Report Manager
    /// </summary>
    public class GroupRelationshipReportManager : IGroupRelationshipReportManager
    {
        /// <summary>
        /// This is the depth limit handed to SecurableObjectTree. The constructor fixes it at 1,
        /// and only this class can change it.
        /// </summary>
        private int MaxDeepLevel { get; set; }

        public GroupRelationshipReportManager()
        {
            MaxDeepLevel = 1;
        }

        /// <summary>
        /// Gets the group relationship report.
        /// </summary>
        /// <param name="scopeCriterias">The scope Criterias.</param>
        /// <param name="urlZone">The url zone.</param>
        /// <returns>The group relationship report.</returns>
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public DataTable GetGroupRelationshipReport(List<ScopeCriteria> scopeCriterias, SPUrlZone urlZone)
        {
            DataTable dataSource = null;
            // Only the first criterion is used to choose the site and web, and any others are
            // ignored. An empty list makes the [0] index throw ArgumentOutOfRangeException.
            using (SPSite site = new SPSite(scopeCriterias[0].SiteId, urlZone))
            {
                using (SPWeb web = site.OpenWeb(scopeCriterias[0].WebId))
                {                    
                    using (SecurableObjectTree tree = new SecurableObjectTree(web, MaxDeepLevel))
                    {
                        ISecurableObjectVisitor visitor = new GroupSecurableObjectVisitor();

                        // The tree is built with the web as a Web category root. Traversal runs
                        // inside the using blocks while the web is still open.
                        dataSource = tree.TraversalSecurableObject(tree.BuildSecurableObjectTree(web, ScopeTreeNodeCategory.Web), visitor);
                    }
                }
            }

            return dataSource;
        }
    }
}
