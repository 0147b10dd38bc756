/*
 * Builds a permission relationship report as a DataTable from scope, account and permission-level
 * criteria plus an inheritance filter. The criteria are bundled into a QueryCriteria, and the
 * first scope criterion's site and web are opened in the requested zone. A securable-object tree
 * is then built with that web as its root, and an inheritance-aware visitor walks the tree to fill
 * the table.
 */
using System.Collections.Generic;
using System.Data;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.PermissionTracking.BLL.CriteriaExpressionModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    public class NScopeRelationshipReportManager : IPermissionRelationshipReportManager
    {
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [NotThrowException]
        public DataTable GetRelationshipReport(List<ScopeCriteria> scopeCriterias, List<AccountCriteria> accountCriterias, 
            List<PermissionLevelCriteria> permissionLevelCriterias, PermissionInheritance permissionInheritance, string currentUserLoginName, 
            Microsoft.SharePoint.Administration.SPUrlZone urlZone)
        {
            DataTable result = null;

            var queryCriteria = new QueryCriteria(scopeCriterias, accountCriterias, permissionLevelCriterias, permissionInheritance, currentUserLoginName,urlZone);

            // Only the first scope criterion picks the site and web; an empty scope list throws
            // ArgumentOutOfRangeException here.
            using (var site = new Microsoft.SharePoint.SPSite(scopeCriterias[0].SiteId, urlZone))
            {
                using (var web = site.OpenWeb(scopeCriterias[0].WebId))
                {
                    ISecurableObjectVisitor visitor = new InheritanceSecurableObjectVisitor(queryCriteria);
                    // The tree is disposed before the web and the site, so the traversal has to
                    // finish inside this block.
                    using (var tree = new SecurableObjectTree(web, int.MaxValue))
                    {
                        var rootNode = tree.BuildSecurableObjectTree(web, ScopeTreeNodeCategory.Web);
                        result = tree.TraversalSecurableObject(rootNode, visitor);    
                    }
                }    
            }

            return result;
        }
    }
}
