/*
 * Builds a permission report table while a scope tree is visited. Each web and list is wrapped in
 * a proxied scope object and kept or skipped by the query's inheritance filter. Its role
 * assignments, filtered by the query's account criteria, each give one row per bound permission
 * level that passes the permission level criteria. Folders and items add no rows. The helper
 * methods turn each principal into a display name, an account type and a given-via text for the
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableObjectModule;
using System.Data;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.BLL.CriteriaExpressionModule;
using ElriFen.PermissionTracking.BLL.ScopeModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.SharePoint.Aop.AopProxy;

namespace ElriFen.PermissionTracking.BLL.ScopeTreeModule.SecurableOjectVisitorModule
{
    internal class PermissionSecurableObjectVisitor : SearchSecurableObjectVisitor
    {
        /// <summary>
        /// Holds the filters for accounts, permission levels and inheritance, set once by the
        /// constructor and read on every visit.
        /// </summary>
        private QueryCriteria QueryCriteria { get; set; }

        public PermissionSecurableObjectVisitor(QueryCriteria queryCriteria)
        {
            this.QueryCriteria = queryCriteria;
        }

        public override void Visite(WebSecurableObject webSecurableObject)
        {
            // The scope is built through AopProxyWrapper, so calls such as GetRoleAssignments go
            // through the proxy instead of the plain WebScope.
            SPWeb spWeb = webSecurableObject.SPSecurableObject as SPWeb;
            IScope webScope = AopProxyWrapper.GetProxy<WebScope, IScope>(new WebScope(spWeb));
            // The inheritance filter applies to the whole web; a web that fails it adds no rows.
            if (ShouldAddRow(webScope))
            {
                // Each entry pairs the principal that matched the account criteria with the role
                // assignment that gives it access. A null result means no rows for this web.
                var roleAssignments = webScope.GetRoleAssignments(QueryCriteria.AccountCriterias);
                if (roleAssignments != null)
                {
                    foreach (var roleAssignment in roleAssignments)
                    {
                        SPPrincipal account = roleAssignment.Key;
                        SPRoleAssignment role = roleAssignment.Value;
                        // The given-via, display name and type texts depend only on the account
                        // and its assignment, so they are worked out once and shared by all its
                        // permission levels.
                        string givenViaString = GetGivenViaString(role, account);
                        string accountDisplayName = GetAccountDisplayName(account);
                        string accountTypeName = GetAccountTypeName(account);
                        // An assignment bound to several permission levels gives one row for each
                        // level that passes NeedAdd.
                        foreach (SPRoleDefinition spRoleDefinition in role.RoleDefinitionBindings)
                        {
                            bool needAdd = NeedAdd(QueryCriteria.PermissionLevelCriterias, spRoleDefinition.Id);
                            if (needAdd)
                            {
                                // Web rows store Guid.Empty as the list id, which separates them
                                // from list rows.
                                AddRow(spWeb.ID, Guid.Empty, webScope.ScopeType, webScope.ScopeName,
                                    accountDisplayName, accountTypeName, account.LoginName, spRoleDefinition.Id, spRoleDefinition.Name,
                                    givenViaString, webScope.ScopeSecurity, webScope.ImageUrl, webScope.ParentPermissionPage, webScope.Path);
                            }
                        }
                    }
                }
            }
        }      

        public override void Visite(ListSecurableObject listSecurableObject)
        {
            SPList spList = listSecurableObject.SPSecurableObject as SPList;
            // A list scope is built from the list's parent web and the list, and is proxied the
            // same way as a web scope.
            IScope listScope = AopProxyWrapper.GetProxy<ListScope, IScope>(new ListScope(spList.ParentWeb, spList));
            if (ShouldAddRow(listScope))
            {
                var roleAssignments = listScope.GetRoleAssignments(QueryCriteria.AccountCriterias);
                if (roleAssignments != null)
                {
                    foreach (var roleAssignment in roleAssignments)
                    {
                        SPPrincipal account = roleAssignment.Key;
                        SPRoleAssignment role = roleAssignment.Value;
                        string givenViaString = GetGivenViaString(role, account);
                        string accountDisplayName = GetAccountDisplayName(account);
                        string accountTypeName = GetAccountTypeName(account);
                        foreach (SPRoleDefinition spRoleDefinition in role.RoleDefinitionBindings)
                        {
                            bool needAdd = NeedAdd(QueryCriteria.PermissionLevelCriterias, spRoleDefinition.Id);
                            if (needAdd)
                            {
                                // List rows carry the parent web's id together with the list's own
                                // id.
                                AddRow(spList.ParentWeb.ID, spList.ID, listScope.ScopeType, listScope.ScopeName,
                                    accountDisplayName, accountTypeName, account.LoginName, spRoleDefinition.Id, spRoleDefinition.Name,
                                    givenViaString, listScope.ScopeSecurity, listScope.ImageUrl, listScope.ParentPermissionPage, listScope.Path);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Column names here are the keys AddRow writes to; renaming one means changing both
        /// places.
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
        /// Fourteen columns, one for each AddRow parameter, with webId and listId as Guid and
        /// permissionLevelId as int.
        /// </summary>
        protected override DataTable CreateReportTable()
        {
            DataTable reportDataTable = new DataTable();

            DataColumn webIdColumn = new DataColumn("webId", typeof(Guid));
            reportDataTable.Columns.Add(webIdColumn);

            DataColumn listIdColumn = new DataColumn("listId", typeof(Guid));
            reportDataTable.Columns.Add(listIdColumn);

            DataColumn scopeTypeColumn = new DataColumn("scopeType", typeof(string));
            reportDataTable.Columns.Add(scopeTypeColumn);

            DataColumn scopeNameColumn = new DataColumn("scopeName", typeof(string));
            reportDataTable.Columns.Add(scopeNameColumn);

            DataColumn accountDisplayNameColumn = new DataColumn("accountDisplayName", typeof(string));
            reportDataTable.Columns.Add(accountDisplayNameColumn);

            DataColumn accountLoginNameColumn = new DataColumn("accountLoginName", typeof(string));
            reportDataTable.Columns.Add(accountLoginNameColumn);

            DataColumn accountTypeColumn = new DataColumn("accountType", typeof(string));
            reportDataTable.Columns.Add(accountTypeColumn);

            DataColumn permissionLevelIdColumn = new DataColumn("permissionLevelId", typeof(int));
            reportDataTable.Columns.Add(permissionLevelIdColumn);

            DataColumn permissionLevelNameColumn = new DataColumn("permissionLevelName", typeof(string));
            reportDataTable.Columns.Add(permissionLevelNameColumn);

            DataColumn givenViaColumn = new DataColumn("givenVia", typeof(string));
            reportDataTable.Columns.Add(givenViaColumn);

            DataColumn securityColumn = new DataColumn("security", typeof(string));
            reportDataTable.Columns.Add(securityColumn);

            DataColumn imageUrlColumn = new DataColumn("imageUrl", typeof(string));
            reportDataTable.Columns.Add(imageUrlColumn);

            DataColumn managePermissionUrlColumn = new DataColumn("managePermissionUrl", typeof(string));
            reportDataTable.Columns.Add(managePermissionUrlColumn);

            DataColumn pathColumn = new DataColumn("path", typeof(string));
            reportDataTable.Columns.Add(pathColumn);

            return reportDataTable;
        }

        /// <summary>
        /// Fills one row by column name, so each key here must match a column made in
        /// CreateReportTable; DataRow throws on a name the table lacks.
        /// </summary>
        public void AddRow(Guid webId, Guid listId, ScopeType scopeType, string scopeName,
            string accountDisplayName, string accountType, string accountLoginName,
            int permissionLevelId,string permissionLevelName,
            string givenVia, string security,
            string imageUrl, string managePermissionUrl, string path)
        {
            DataRow dataRow = this.ReportData.NewRow();
            dataRow["webId"] = webId;
            dataRow["listId"] = listId;
            // The scope type is stored as its enum name, since the column holds strings.
            dataRow["scopeType"] = scopeType.ToString();
            dataRow["scopeName"] = scopeName;
            dataRow["accountDisplayName"] = accountDisplayName;
            dataRow["accountType"] = accountType;
            dataRow["accountLoginName"] = accountLoginName;
            dataRow["permissionLevelId"] = permissionLevelId;
            dataRow["permissionLevelName"] = permissionLevelName;
            dataRow["givenVia"] = givenVia;
            dataRow["security"] = security;
            dataRow["imageUrl"] = imageUrl;
            dataRow["managePermissionUrl"] = managePermissionUrl;
            dataRow["path"] = path;
            this.ReportData.Rows.Add(dataRow);
        }

        /// <summary>
        /// Keeps a scope when the filter is All, or when the scope's security text equals the
        /// resource text for the chosen kind, Inherited or Unique. Any other filter value drops
        /// every scope.
        /// </summary>
        private bool ShouldAddRow(IScope scope)
        {
            // The match is made on localized resource strings, so ScopeSecurity must return those
            // same texts.
            if (QueryCriteria.PermissionInheritance == SystemInterface.ScopeModule.PermissionInheritance.All)
            {
                return true;
            }
            else if (QueryCriteria.PermissionInheritance == SystemInterface.ScopeModule.PermissionInheritance.InheritedOnly &&
                scope.ScopeSecurity == RelationshipReport.Security_Inherited)
            {
                return true;
            }
            else if (QueryCriteria.PermissionInheritance == SystemInterface.ScopeModule.PermissionInheritance.UniqueOnly &&
                scope.ScopeSecurity == RelationshipReport.Security_Unique)
            {
                return true;
            }
            return false;
        }

        private string GetGivenViaString(SPRoleAssignment roleAssignment, SPPrincipal account)
        {
            string givenViaString;
            // A group holding the assignment got it directly, as the group.
            if (account is SPGroup)
            {
                givenViaString = RelationshipReport.GivenVia_GivenDirectly;
            }
            else if ((account.LoginName.Equals(roleAssignment.Member.LoginName) || roleAssignment.Member.LoginName.Equals("SHAREPOINT\\system")))
            {
                // A user counts as given directly when the assignment's member is the user or the
                // system account.
                givenViaString = RelationshipReport.GivenVia_GivenDirectly;
            }
            else
            {
                // Otherwise the member is a group through which the user got the level, and the
                // row shows that group's display name.
                givenViaString = GetAccountDisplayName(roleAssignment.Member);
            }
            return givenViaString;
        }

        /// <summary>
        /// Groups show their name. A user with an empty name shows the login, and a domain group or
        /// a user whose name equals the login shows the name.
        /// </summary>
        private string GetAccountDisplayName(SPPrincipal account)
        {
            if (account is SPGroup)//Is SharePoint group
            {
                return account.Name;
            }
            else //Is User
            {
                SPUser user = account as SPUser;
                if (string.IsNullOrEmpty(user.Name))
                {
                    return user.LoginName;
                }
                if (user.IsDomainGroup)
                {
                    return user.Name;
                }
                if (user.Name.Equals(user.LoginName))
                {
                    return user.Name;
                }
                else
                {
                    // Otherwise both are shown: name "Reader" with login "dom\reader1" gives
                    // "Reader(dom\reader1)".
                    return string.Format("{0}({1})", user.Name, user.LoginName);
                }
            }
        }

        /// <summary>
        /// Splits SharePoint users into domain groups and single users; a principal that is neither
        /// a SharePoint group nor a user gets an empty string.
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
                SPUser user = account as SPUser;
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
        /// With no criteria, or an empty list, every permission level passes. Otherwise a level
        /// passes only when some criterion has its id: with criteria ids 3 and 5, level 5 passes
        /// and level 4 does not.
        /// </summary>
        private bool NeedAdd(List<PermissionLevelCriteria> permissionLevelCriterias, int permissionLevelId)
        {
            bool needAdd = false;
            if (permissionLevelCriterias != null && permissionLevelCriterias.Count > 0)
            {
                foreach (var item in permissionLevelCriterias)
                {
                    // Returns on the first matching id, so duplicate criteria do not change the
                    // result.
                    if (item.Id == permissionLevelId)
                    {
                        return true;
                    }
                }
            }
            else
            {
                needAdd = true;
            }
            return needAdd;
        }
    }
}
