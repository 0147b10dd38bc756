/*
 * Builds the detailed permissions report, with one row for each combination of web or list scope,
 * account and permission level that passes the QueryCriteria filters. Each visit wraps the
 * SharePoint object in a scope obtained through AopProxyWrapper.GetProxy and applies ShouldAddRow
 * to its inheritance state. It then asks the scope for role assignments filtered by
 * AccountCriterias. For each returned principal, the given-via text, display name and account type
 * are computed once. Every permission level bound to the assignment that NeedAdd accepts becomes a
 * row via AddRow. Item visits add nothing.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.BLL.CriteriaExpressionModule;
using ElriFen.PermissionTracking.BLL.ScopeModule;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.BLL.RelationshipReportModule
{
    internal class PermissionSecurableObjectVisitor : BaseSecurableObjectVisitor
    {
        /// <summary>
        /// Must be non-null; its PermissionInheritance, AccountCriterias and
        /// PermissionLevelCriterias are read on every web and list visit.
        /// </summary>
        private QueryCriteria QueryCriteria { get; set; }        
        
        public PermissionSecurableObjectVisitor(QueryCriteria queryCriteria)
        {
            QueryCriteria = queryCriteria;            
        }

        public override void Visite(WebSecurableObject webSecurableObject)
        {
            var web = webSecurableObject.SPSecurableObject as SPWeb;
            // This scope supplies the scope type, name, security, image URL, manage-permission
            // page and path for every row of this web.
            var webScope = AopProxyWrapper.GetProxy<IScope>(new WebScope(web));
            if (ShouldAddRow(webScope))
            {
                // Pairs of a principal and the role assignment through which it holds rights; a
                // null result means this web adds no rows.
                List<KeyValuePair<SPPrincipal, SPRoleAssignment>> principals = webScope.GetRoleAssignments(QueryCriteria.AccountCriterias);
                if (principals != null)
                {
                    foreach (var pair in principals)
                    {
                        SPPrincipal account = pair.Key;
                        SPRoleAssignment roleAssignment = pair.Value;

                        // Computed once for each principal, before the inner loop, so every row
                        // for that account shares these three values.
                        string givenVia = GetGivenViaString(roleAssignment, account);
                        string accountName = GetAccountDisplayName(account);
                        string accountTypeName = GetAccountTypeName(account);

                        // Fan-out: an account bound to two permission levels that NeedAdd both
                        // accepts produces two rows, differing only in permissionLevelId and
                        // permissionLevelName.
                        foreach (SPRoleDefinition roleDefinition in roleAssignment.RoleDefinitionBindings)
                        {
                            //filters the permission level by criterion
                            bool needAdd = NeedAdd(QueryCriteria.PermissionLevelCriterias, roleDefinition.Id);
                            if (needAdd)
                            {
                                // listId is Guid.Empty for web rows, which sets them apart from
                                // list rows, whose listId is the list's ID.
                                AddRow(
                                    web.ID,
                                    System.Guid.Empty,
                                    webScope.ScopeType, 
                                    webScope.ScopeName,
                                    accountName,
                                    accountTypeName,
                                    account.LoginName,
                                    roleDefinition.Id,
                                    roleDefinition.Name,
                                    givenVia,
                                    webScope.ScopeSecurity,
                                    webScope.ImageUrl,
                                    webScope.ParentPermissionPage,
                                    webScope.Path);
                            }
                        }
                    }
                }
            }
        }

        public override void Visite(ListSecurableObject listSecurableObject)
        {
            var list = listSecurableObject.SPSecurableObject as SPList;
            // Built from the parent web and the list. The row's webId is the parent web's ID, and
            // its path comes from this list scope.
            var listScope = AopProxyWrapper.GetProxy<IScope>(new ListScope(list.ParentWeb, list));            
            if (ShouldAddRow(listScope))
            {
                // Same flow as the web visit, using the list scope's values and the list's own ID
                // as listId.
                List<KeyValuePair<SPPrincipal, SPRoleAssignment>> principals = listScope.GetRoleAssignments(QueryCriteria.AccountCriterias);
                if (principals != null)
                {
                    foreach (var pair in principals)
                    {
                        SPPrincipal account = pair.Key;
                        SPRoleAssignment roleAssignment = pair.Value;

                        string givenVia = GetGivenViaString(roleAssignment, account);
                        string accountName = GetAccountDisplayName(account);
                        string accountTypeName = GetAccountTypeName(account);
                        
                        foreach (SPRoleDefinition roleDefinition in roleAssignment.RoleDefinitionBindings)
                        {
                            //filters the permission level by criterion
                            bool needAdd = NeedAdd(QueryCriteria.PermissionLevelCriterias, roleDefinition.Id);
                            if (needAdd)
                            {
                                AddRow(
                                    list.ParentWeb.ID,
                                    list.ID,
                                    listScope.ScopeType,
                                    listScope.ScopeName,
                                    accountName,
                                    accountTypeName,
                                    account.LoginName,
                                    roleDefinition.Id,
                                    roleDefinition.Name,
                                    givenVia,
                                    listScope.ScopeSecurity,
                                    listScope.ImageUrl,
                                    listScope.ParentPermissionPage,
                                    listScope.Path);
                            }
                        }
                    }
                }
            }
        }

        // The report has rows for webs and lists only (their scopes, WebScope and ListScope); a item adds none.
        public override void Visite(ItemSecurableObject itemSecurableObject)
        {
        }

        /// <summary>
        /// Column names must match AddRow's keys. webId and listId are Guid, permissionLevelId is
        /// Int32 and all other columns are strings, which is why AddRow stores scopeType through
        /// ToString.
        /// </summary>
        protected override DataTable CreateReportTable()
        {
            var reportDataTable = new DataTable();

            var webIdColumn = new DataColumn("webId", typeof(System.Guid));
            reportDataTable.Columns.Add(webIdColumn);
            var listIdColumn = new DataColumn("listId", typeof(System.Guid));
            reportDataTable.Columns.Add(listIdColumn);
            var scopeTypeColumn = new DataColumn("scopeType", typeof(System.String));
            reportDataTable.Columns.Add(scopeTypeColumn);
            var scopeNameColumn = new DataColumn("scopeName", typeof(System.String));
            reportDataTable.Columns.Add(scopeNameColumn);
            var accountDisplayNameColumn = new DataColumn("accountDisplayName", typeof(System.String));
            reportDataTable.Columns.Add(accountDisplayNameColumn);
            var accountLoginNameColumn = new DataColumn("accountLoginName", typeof(System.String));
            reportDataTable.Columns.Add(accountLoginNameColumn);
            var accountTypeColumn = new DataColumn("accountType", typeof(System.String));
            reportDataTable.Columns.Add(accountTypeColumn);
            var permissionLevelIdColumn = new DataColumn("permissionLevelId", typeof(System.Int32));
            reportDataTable.Columns.Add(permissionLevelIdColumn);
            var permissionLevelNameColumn = new DataColumn("permissionLevelName", typeof(System.String));
            reportDataTable.Columns.Add(permissionLevelNameColumn);
            var givenViaColumn = new DataColumn("givenVia", typeof(System.String));
            reportDataTable.Columns.Add(givenViaColumn);
            var securityColumn = new DataColumn("security", typeof(System.String));
            reportDataTable.Columns.Add(securityColumn);
            var imageUrlColumn = new DataColumn("imageUrl", typeof(System.String));
            reportDataTable.Columns.Add(imageUrlColumn);
            var managePermissionUrlColumn = new DataColumn("managePermissionUrl", typeof(System.String));
            reportDataTable.Columns.Add(managePermissionUrlColumn);
            var pathColumn = new DataColumn("path", typeof(System.String));
            reportDataTable.Columns.Add(pathColumn);

            return reportDataTable;
        }

        /// <summary>
        /// Public, so rows can also be appended from outside the visitor. The ScopeType enum value
        /// is stored as its member name in the string column.
        /// </summary>
        public void AddRow(
            System.Guid webId,
            System.Guid listId,
            ScopeType scopeType,
            string scopeName,
            string accountDisplayName,
            string accountType,
            string accountLoginName,
            int permissionLevelId,
            string permissionLevelName,
            string givenVia,
            string security,
            string imageUrl,
            string managePermissionUrl,
            string path)
        {
            DataRow reportDataRow = ReportData.NewRow();
            reportDataRow["webId"] = webId;
            reportDataRow["listId"] = listId;
            reportDataRow["scopeType"] = scopeType.ToString();
            reportDataRow["scopeName"] = scopeName;
            reportDataRow["accountDisplayName"] = accountDisplayName;
            reportDataRow["accountType"] = accountType;
            reportDataRow["accountLoginName"] = accountLoginName;
            reportDataRow["permissionLevelId"] = permissionLevelId;
            reportDataRow["permissionLevelName"] = permissionLevelName;
            reportDataRow["givenVia"] = givenVia;
            reportDataRow["security"] = security;
            reportDataRow["imageUrl"] = imageUrl;
            reportDataRow["managePermissionUrl"] = managePermissionUrl;
            reportDataRow["path"] = path;
            ReportData.Rows.Add(reportDataRow);
        }

        /// <summary>
        /// Same filter as the inheritance report: All passes every scope, and Inherited and Unique
        /// pass only when ScopeSecurity equals the matching RelationshipReport string. Any other
        /// setting rejects the scope, so no role assignments are fetched for it.
        /// </summary>
        private bool ShouldAddRow(IScope scope)
        {
            if(QueryCriteria.PermissionInheritance == PermissionInheritance.All)
                return true;

            if (QueryCriteria.PermissionInheritance == PermissionInheritance.Inherited
                && scope.ScopeSecurity == RelationshipReport.Security_Inherited)
                return true;

            if (QueryCriteria.PermissionInheritance == PermissionInheritance.Unique
                && scope.ScopeSecurity == RelationshipReport.Security_Unique)
                return true;

            return false;
        }

        /// <summary>
        /// Returns GivenVia_GivenDirectly for any group principal, for a user whose login equals
        /// the assignment member's login, or when the assignment member's login is
        /// SHAREPOINT\system. Otherwise the display name of the assignment member is returned. For
        /// example, if the member is the group 'Team Members', the row reads 'Team Members'.
        /// </summary>
        private string GetGivenViaString(SPRoleAssignment roleAssignment, SPPrincipal account)
        {
            string givenVia;
            if (account is SPGroup)
            {
                givenVia = RelationshipReport.GivenVia_GivenDirectly;
            }
            else if (account.LoginName.Equals(roleAssignment.Member.LoginName)
                || roleAssignment.Member.LoginName.Equals("SHAREPOINT\\system"))
            {
                givenVia = RelationshipReport.GivenVia_GivenDirectly;
            }
            else
            {
                givenVia = GetAccountDisplayName(roleAssignment.Member);
            }
            return givenVia;
        }

        /// <summary>
        /// Any principal that isn't an SPGroup is handled as an SPUser. Order matters: an empty
        /// Name falls back to LoginName before the domain-group check. Domain groups, and users
        /// whose Name equals LoginName, show Name alone. Others show both with no space: Name
        /// 'Sales Lead' and login 'DOMAIN\lead' give 'Sales Lead(DOMAIN\lead)'.
        /// </summary>
        private string GetAccountDisplayName(SPPrincipal account)
        {
            if (account is SPGroup)
            {
                return account.Name;
            }
            else
            {
                var user = account as SPUser;                
                if(string.IsNullOrEmpty(user.Name))
                {
                    return user.LoginName;
                }
                if(user.IsDomainGroup)
                {
                    return user.Name;
                }
                if(user.Name.Equals(user.LoginName))
                {
                    return user.Name;
                }
                else
                {
                    return string.Format("{0}({1})", user.Name, user.LoginName);
                }
            }
        }

        /// <summary>
        /// Group principals report SharePointGroup, and users are split into DomainGroup or User by
        /// IsDomainGroup. Any other principal type returns an empty string.
        /// </summary>
        private string GetAccountTypeName(SPPrincipal account)
        {
            string accountTypeName = string.Empty;
            if (account is SPGroup)
            {
                accountTypeName = RelationshipReport.AccountType_SharePointGroup;
            }
            else if (account is SPUser)
            {
                var user = account as SPUser;
                if (user.IsDomainGroup)
                {
                    accountTypeName = RelationshipReport.AccountType_DomainGroup;
                }
                else
                {
                    accountTypeName = RelationshipReport.AccountType_User;
                }
            }
            return accountTypeName;
        }

        /// <summary>
        /// A null or empty criteria list turns the filter off and accepts every level. Otherwise
        /// only listed Ids pass: with criteria Ids 3 and 5, level 5 returns true and level 7
        /// returns false.
        /// </summary>
        private bool NeedAdd(List<PermissionLevelCriteria> permissionLevelCriterias, int permissionLevelId)
        {
            if (permissionLevelCriterias != null && permissionLevelCriterias.Count > 0)
            {
                foreach (var p in permissionLevelCriterias)
                {
                    if (p.Id == permissionLevelId)
                        return true;
                }
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
