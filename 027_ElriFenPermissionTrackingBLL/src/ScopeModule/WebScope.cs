/*
 * Represents a SharePoint web as a permission scope. The scope takes its name from the web's title
 * and is marked unique or inherited from HasUniqueRoleAssignments. Role assignments come from the
 * web itself, filtered by account, and the parent-permission page is the web's user.aspx. The path
 * is a backslash-separated chain of web titles from the top web down, read under system account
 * privileges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.BLL.Utility;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.BLL.ScopeModule
{
    class WebScope : ScopeBase
    {
        public WebScope(Microsoft.SharePoint.SPWeb web) : base(web)
        {
            this.ScopeType = ScopeType.Web;
            this.ScopeName = Web.Title;
            this.ScopeSecurity = Web.HasUniqueRoleAssignments
                                   ? RelationshipReport.Security_Unique
                                   : RelationshipReport.Security_Inherited;
            ImageUrl = "noimage";
        }

        public override List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>> GetRoleAssignments(List<AccountCriteria> accountCriterias)
        {
            return GetFilteredRoleAssignmentInfos(Web, accountCriterias.ToArray());
        }

        protected override string GetParentPermissionPage()
        {
            string parentPermissionPage = string.Empty;
            var web = Web;

            if (web != null)
            {
                string query = string.Empty;
                string webUrl = web.ServerRelativeUrl;
                // The slash is added only when missing, so "/sites/a" and the root "/" give
                // "/sites/a/_layouts/user.aspx" and "/_layouts/user.aspx".
                if (!webUrl.EndsWith("/"))
                {
                    webUrl += "/";
                }
                parentPermissionPage = webUrl + "_layouts/user.aspx" + query;
            }
            return parentPermissionPage;
        }

        protected override string GetPath()
        {
            var path = new StringBuilder();

            if (Web != null)
            {
                var siteId = Web.Site.ID;
                var zone = Web.Site.Zone;
                // The delegate reopens this web by ID inside the elevated site and walks ParentWeb
                // upward, prepending each title; the StringBuilder it fills is read after
                // RunWithSystemAccountPrivileges returns.
                SecurityUtility.CodeToRunElevatedWithSite runElevated = delegateSite =>
                {
                    using (var delegateWeb = delegateSite.OpenWeb(Web.ID))
                    {
                        var currentWeb = delegateWeb;
                        do
                        {
                            path.Insert(0, string.Format("{0}\\", currentWeb.Title));
                            currentWeb = currentWeb.ParentWeb;
                        } while (currentWeb != null);
                        
                    }
                };
                SecurityUtility.RunWithSystemAccountPrivileges(siteId, zone, 
                    runElevated);
            }

            // Each title is followed by a backslash, so the last one is trimmed: webs "Home",
            // "Team" and "Docs" build "Home\Team\Docs\" and return "Home\Team\Docs"; without a web
            // the result is empty.
            return path.ToString().TrimEnd('\\');
        }
    }
}
