/*
 * Builds a report of webs and lists with their permission-inheritance state, filtered by the
 * PermissionInheritance setting of the QueryCriteria passed to the constructor. Each visit wraps
 * the SharePoint object in a scope obtained through AopProxyWrapper.GetProxy and asks ShouldAddRow
 * whether its ScopeSecurity passes the filter. If it does, one row is written into ReportData. Web
 * rows carry Guid.Empty as listId, which sets them apart from list rows.
 */
using System;
using System.Data;
using ElriFen.PermissionTracking.BLL.CriteriaExpressionModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.BLL.ScopeModule;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    internal class InheritanceSecurableObjectVisitor : BaseSecurableObjectVisitor
    {        
        /// <summary>
        /// Must be non-null, because ShouldAddRow reads it on every web and list visit.
        /// </summary>
        private QueryCriteria QueryCriteria { get; set; }

        public InheritanceSecurableObjectVisitor(QueryCriteria queryCriteria)
        {
            QueryCriteria = queryCriteria;
        }

        public override void Visite(WebSecurableObject webSecurableObject)
        {
            var web = webSecurableObject.SPSecurableObject as SPWeb;

            var webScope = AopProxyWrapper.GetProxy<IScope>(new WebScope(webSecurableObject.SPSecurableObject as SPWeb)); 
            if (ShouldAddRow(webScope))
            {
                AddRow(
                    web.ID,
                    Guid.Empty,
                    webScope); 
            }
        }

        public override void Visite(ListSecurableObject listSecurableObject)
        {
            var list = listSecurableObject.SPSecurableObject as SPList;            
            var listScope = AopProxyWrapper.GetProxy<IScope>(new ListScope(list));
            // The list's row takes its path from the parent web's scope, not from the list's own
            // scope; all other columns come from the list scope.
            var webScope = AopProxyWrapper.GetProxy<IScope>(new WebScope(list.ParentWeb));           

            if (ShouldAddRow(listScope))
            {
                AddRow(
                    list.ParentWeb.ID,
                    list.ID,
                    listScope,
                    webScope); 
            }
        }

        // The report has rows for webs and lists only (their scopes, WebScope and ListScope); a item adds none.
        public override void Visite(ItemSecurableObject itemSecurableObject)
        {
        }

        /// <summary>
        /// Column names must match the keys written by both AddRow overloads. webId and listId are
        /// Guid columns and the rest are strings, with managePermissionUrl filled from the scope's
        /// ParentPermissionPage.
        /// </summary>
        protected override DataTable CreateReportTable()
        {
            var reportDataTable = new DataTable();

            var webIdColumn = new DataColumn("webId", typeof(Guid));
            reportDataTable.Columns.Add(webIdColumn);
            var listIdColumn = new DataColumn("listId", typeof(Guid));
            reportDataTable.Columns.Add(listIdColumn);
            var scopeNameColumn = new DataColumn("scopeName", typeof(String));
            reportDataTable.Columns.Add(scopeNameColumn);
            var securityColumn = new DataColumn("security", typeof(String));
            reportDataTable.Columns.Add(securityColumn);
            var imageUrlColumn = new DataColumn("imageUrl", typeof(String));
            reportDataTable.Columns.Add(imageUrlColumn);
            var scopeTypeColumn = new DataColumn("scopeType", typeof(String));
            reportDataTable.Columns.Add(scopeTypeColumn);
            var pathColumn = new DataColumn("path", typeof(String));
            reportDataTable.Columns.Add(pathColumn);
            var managePermissionUrlColumn = new DataColumn("managePermissionUrl", typeof(String));
            reportDataTable.Columns.Add(managePermissionUrlColumn);

            return reportDataTable;
        }

        /// <summary>
        /// Row for a web: every value except the two ids comes from the one scope, including its
        /// own Path.
        /// </summary>
        private void AddRow(Guid webId, Guid listId, IScope scope)
        {
            DataRow reportDataRow = ReportData.NewRow();
            reportDataRow["webId"] = webId;
            reportDataRow["listId"] = listId;
            reportDataRow["scopeName"] = scope.ScopeName;
            reportDataRow["security"] = scope.ScopeSecurity;
            reportDataRow["imageUrl"] = scope.ImageUrl;
            reportDataRow["scopeType"] = scope.ScopeType;
            reportDataRow["path"] = scope.Path;
            reportDataRow["managePermissionUrl"] = scope.ParentPermissionPage;
            ReportData.Rows.Add(reportDataRow);
        }

        /// <summary>
        /// Row for a list: the same as the single-scope overload, except that path is taken from
        /// webScope.
        /// </summary>
        private void AddRow(Guid webId, Guid listId, IScope listScope, IScope webScope)
        {
            DataRow reportDataRow = ReportData.NewRow();
            reportDataRow["webId"] = webId;
            reportDataRow["listId"] = listId;
            reportDataRow["scopeName"] = listScope.ScopeName;
            reportDataRow["security"] = listScope.ScopeSecurity;
            reportDataRow["imageUrl"] = listScope.ImageUrl;
            reportDataRow["scopeType"] = listScope.ScopeType;
            reportDataRow["path"] = webScope.Path;
            reportDataRow["managePermissionUrl"] = listScope.ParentPermissionPage;
            ReportData.Rows.Add(reportDataRow);
        }

        /// <summary>
        /// All passes every scope. Inherited and Unique pass only when ScopeSecurity equals the
        /// matching RelationshipReport resource string, so the scope must report exactly that text.
        /// Any other PermissionInheritance value rejects every scope. Example: with Unique, a scope
        /// whose ScopeSecurity is Security_Inherited returns false and gets no row.
        /// </summary>
        private bool ShouldAddRow(IScope scope)
        {
            if (QueryCriteria.PermissionInheritance == PermissionInheritance.All)
                return true;

            if (QueryCriteria.PermissionInheritance == PermissionInheritance.Inherited
                && scope.ScopeSecurity == RelationshipReport.Security_Inherited)
                return true;

            if (QueryCriteria.PermissionInheritance == PermissionInheritance.Unique
                && scope.ScopeSecurity == RelationshipReport.Security_Unique)
                return true;

            return false;
        }
    }
}
