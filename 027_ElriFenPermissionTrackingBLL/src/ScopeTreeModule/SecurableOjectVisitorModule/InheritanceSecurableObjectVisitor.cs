/*
 * Builds a permission-inheritance report with one row per visited web or list; folders and items
 * add no rows. Each scope is wrapped through AopProxyWrapper as an IScope. ShouldAddRow filters it
 * against the PermissionInheritance chosen in the QueryCriteria passed to the constructor. Web
 * rows store Guid.Empty as the list ID, and list rows store the parent web's ID together with the
 * parent web's path.
 */
using System;
using System.Data;
using ElriFen.PermissionTracking.BLL.CriteriaExpressionModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.BLL.ScopeModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.SharePoint.Aop.AopProxy;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule
{
    internal class InheritanceSecurableObjectVisitor : SearchSecurableObjectVisitor
    {
        /// <summary>
        /// This is set once in the constructor and read by ShouldAddRow on every visit.
        /// </summary>
        private QueryCriteria QueryCriteria { get; set; }

        public InheritanceSecurableObjectVisitor(QueryCriteria queryCriteria)
        {
            this.QueryCriteria = queryCriteria;
        }

        public override void Visite(WebSecurableObject webSecurableObject)
        {
            var web = webSecurableObject.SPSecurableObject as Microsoft.SharePoint.SPWeb;
            var webScope = AopProxyWrapper.GetProxy<WebScope, IScope>(new WebScope(webSecurableObject.SPSecurableObject as Microsoft.SharePoint.SPWeb));

            // A web row takes every value from the web scope, and its listId is Guid.Empty, which
            // marks the row as web level.
            if (ShouldAddRow(webScope))
            {
                AddRow(web.ID, Guid.Empty, webScope);
            }
        }

        public override void Visite(ListSecurableObject listSecurableObject)
        {
            var list = listSecurableObject.SPSecurableObject as Microsoft.SharePoint.SPList;
            // Two scopes are built. The list scope supplies the name, security, image, type and
            // permission page, while the parent web's scope supplies only the path.
            var listScope = AopProxyWrapper.GetProxy<ListScope, IScope>(new ListScope(list));
            var webScope = AopProxyWrapper.GetProxy<WebScope, IScope>(new WebScope(list.ParentWeb));

            if (ShouldAddRow(listScope))
            {
                AddRow(list.ParentWeb.ID, list.ID, listScope, webScope);
            }
        }

        /// <summary>
        /// Column names must match the keys used in both AddRow overloads.
        /// </summary>
        // The report has rows for webs and lists only (their scopes, WebScope and ListScope); a folder adds none.
        public override void Visite(FolderSecurableObject folderSecurableObject)
        {
        }

        // The report has rows for webs and lists only (their scopes, WebScope and ListScope); a item adds none.
        public override void Visite(ItemSecurableObject itemSecurableObject)
        {
        }

        /// <summary>
        /// The two ID columns are typed Guid and the rest are strings. managePermissionUrl is
        /// filled from the scope's ParentPermissionPage.
        /// </summary>
        protected override DataTable CreateReportTable()
        {
            var table = new DataTable();
            var webId = new DataColumn("webId", typeof(Guid));
            table.Columns.Add(webId);
            var listId = new DataColumn("listId", typeof(Guid));
            table.Columns.Add(listId);
            var scopeName = new DataColumn("scopeName", typeof(string));
            table.Columns.Add(scopeName);
            var security = new DataColumn("security", typeof(string));
            table.Columns.Add(security);
            var imageUrl = new DataColumn("imageUrl", typeof(string));
            table.Columns.Add(imageUrl);
            var scopeType = new DataColumn("scopeType", typeof(string));
            table.Columns.Add(scopeType);
            var path = new DataColumn("path", typeof(string));
            table.Columns.Add(path);
            var url = new DataColumn("managePermissionUrl", typeof(string));
            table.Columns.Add(url);

            return table;
        }

        /// <summary>
        /// Used for webs: every column comes from the one scope given.
        /// </summary>
        private void AddRow(Guid webId, Guid listId, IScope scope)
        {
            var row = ReportData.NewRow();
            row["webId"] = webId;
            row["listId"] = listId;
            row["scopeName"] = scope.ScopeName;
            row["security"] = scope.ScopeSecurity;
            row["imageUrl"] = scope.ImageUrl;
            row["scopeType"] = scope.ScopeType;
            row["path"] = scope.Path;
            row["managePermissionUrl"] = scope.ParentPermissionPage;
            ReportData.Rows.Add(row);
        }

        /// <summary>
        /// Used for lists: every column except path comes from listScope, and path comes from
        /// webScope. The list row therefore shows where the list lives rather than the list's own
        /// path.
        /// </summary>
        private void AddRow(Guid webId, Guid listId, IScope listScope, IScope webScope)
        {
            var row = ReportData.NewRow();
            row["webId"] = webId;
            row["listId"] = listId;
            row["scopeName"] = listScope.ScopeName;
            row["security"] = listScope.ScopeSecurity;
            row["imageUrl"] = listScope.ImageUrl;
            row["scopeType"] = listScope.ScopeType;
            row["path"] = webScope.Path;
            row["managePermissionUrl"] = listScope.ParentPermissionPage;
            ReportData.Rows.Add(row);
        }

        /// <summary>
        /// All accepts every scope. OnlyInherited and OnlyUnique accept a scope only when its
        /// ScopeSecurity string equals the matching RelationshipReport resource string. For
        /// example, OnlyUnique with a scope whose security equals Security_Inherited returns false,
        /// and no row is added. Any PermissionInheritance value other than these three excludes
        /// every scope.
        /// </summary>
        private bool ShouldAddRow(IScope scope)
        {
            if ((QueryCriteria.PermissionInheritance == PermissionInheritance.All) ||
                 (QueryCriteria.PermissionInheritance == PermissionInheritance.OnlyInherited && 
                 scope.ScopeSecurity == RelationshipReport.Security_Inherited) ||
                 (QueryCriteria.PermissionInheritance == PermissionInheritance.OnlyUnique && 
                 scope.ScopeSecurity == RelationshipReport.Security_Unique))
            {
                return true;
            }
            return false;
        }
    }
}
