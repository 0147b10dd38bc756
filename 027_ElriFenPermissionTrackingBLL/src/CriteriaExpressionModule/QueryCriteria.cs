/*
 * Holds a permission query's inputs in one bundle: the scope, account and permission-level
 * criteria lists, the inheritance setting, the current user's login name and the SharePoint URL
 * zone. The setters are private, so the constructor is the only place these properties are
 * assigned. The lists are stored as passed, not copied, so the caller's later changes to them show
 * through.
 */
using System.Collections.Generic;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.BLL.CriteriaExpressionModule
{
    internal class QueryCriteria
    {
        public List<ScopeCriteria> ScopeCriterias { get; private set; }
        public List<AccountCriteria> AccountCriterias { get; private set; }
        public List<PermissionLevelCriteria> PermissionLevelCriterias { get; private set; }

        public PermissionInheritance PermissionInheritance { get; private set; }
        public string CurrentUserLoginName { get; private set; }
        public SPUrlZone UrlZone { get; private set; }

        /// <summary>
        /// Nothing is checked here: null lists or a null login name are kept as given.
        /// </summary>
        public QueryCriteria(List<ScopeCriteria> scopeCriterias, List<AccountCriteria> accountCriterias, List<PermissionLevelCriteria> permissionLevelCriterias, PermissionInheritance permissionInheritance, string currentUserLoginName, SPUrlZone urlZone)
        {
            this.ScopeCriterias = scopeCriterias;
            this.AccountCriterias = accountCriterias;
            this.PermissionLevelCriterias = permissionLevelCriterias;
            this.PermissionInheritance = permissionInheritance;
            this.CurrentUserLoginName = currentUserLoginName;
            this.UrlZone = urlZone;
        }
    }
}
