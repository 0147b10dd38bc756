/*
 * Builds a permission relationship report as a DataTable for the scope that the first scope
 * criterion names. All criteria are bundled into a QueryCriteria, and the site and web from that
 * criterion are opened in the given URL zone. A SecurableObjectTree is rooted at either that web
 * or one of its lists and walked with a PermissionSecurableObjectVisitor that holds the criteria.
 * Subclasses supply only the depth level passed to the tree through GetDeepLevel, so reports of
 * different depth share this one flow.
 */
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.PermissionTracking.BLL.CriteriaExpressionModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Collections.Generic;
using System.Data;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    /// <summary>
    /// 授权关系报告基类
    /// </summary>
    public abstract class BaseScopeRelationshipReportManager : IPermissionRelationshipReportManager
    {
        /// <summary>
        /// 获取深度级
        /// </summary>
        /// <returns></returns>
        protected abstract int GetDeepLevel();

        /// <summary>
        /// 生成关系报告
        /// </summary>
        /// <param name="scopeCriterias"></param>
        /// <param name="accountCriterias"></param>
        /// <param name="permissionLevelCriterias"></param>
        /// <param name="permissionInheritance"></param>
        /// <param name="currentUserLoginName"></param>
        /// <param name="urlZone"></param>
        /// <returns></returns>
        [NotThrowException, LogException, SPDoesNotCatchAccessDeniedException]
        public DataTable GetRelationshipReport(List<ScopeCriteria> scopeCriterias, List<AccountCriteria> accountCriterias, List<PermissionLevelCriteria> permissionLevelCriterias, PermissionInheritance permissionInheritance, string currentUserLoginName, SPUrlZone urlZone)
        {
            // Every criterion list and setting reaches the visitor only through this object;
            // scopeCriterias[0] is the only criterion read directly here, so an empty scope list
            // fails on the next line with an index error.
            var queryCriteria = new QueryCriteria(scopeCriterias, accountCriterias, permissionLevelCriterias, permissionInheritance, currentUserLoginName, urlZone);
            // The site and web stay open until the method returns, which happens only after either
            // traversal has produced the table.
            using (var site = new SPSite(scopeCriterias[0].SiteId, urlZone))
            {
                using (var rootWeb = site.OpenWeb(scopeCriterias[0].WebId))
                {
                    // One visitor serves both branches, so the web and list reports filter with
                    // the same criteria.
                    ISecurableObjectVisitor searchSecurableObjectVisitor = new PermissionSecurableObjectVisitor(queryCriteria);
                    // An empty ListId means the scope is the whole web, and the tree is rooted at
                    // rootWeb as a Web node.
                    if (scopeCriterias[0].ListId == Guid.Empty)
                    {
                        using (var searchSecurableObjectTree = new SecurableObjectTree(rootWeb, GetDeepLevel()))
                        {
                            return searchSecurableObjectTree.TraversalSecurableObject(searchSecurableObjectTree.BuildSecurableObjectTree(rootWeb, ScopeTreeNodeCategory.Web), searchSecurableObjectVisitor);
                        }
                    }

                    using (var searchSecurableObjectTree = new SecurableObjectTree(rootWeb, GetDeepLevel()))
                    {
                        // Otherwise the list with that ID in rootWeb becomes the root as a List
                        // node, so only that list and what lies below it is reported.
                        return searchSecurableObjectTree.TraversalSecurableObject(searchSecurableObjectTree.BuildSecurableObjectTree(rootWeb.Lists[scopeCriterias[0].ListId], ScopeTreeNodeCategory.List), searchSecurableObjectVisitor);
                    }
                }
            }
        }
    }
}
