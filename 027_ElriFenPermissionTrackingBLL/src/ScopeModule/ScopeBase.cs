/*
 * Base for permission scopes: it holds the SharePoint web, display details, and a
 * parent-permission page and path that are computed lazily. It also collects a securable object's
 * role assignments as principal/assignment pairs. Subclasses set the display properties, supply
 * the page and path computations, and implement GetRoleAssignments. GetFilteredRoleAssignmentInfos
 * returns every assignment when no accounts are given; otherwise it looks up each group or user
 * account against the object.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.BLL.CriteriaExpressionModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.BLL.Utility;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.BLL.ScopeModule
{
    public abstract class ScopeBase : IScope
    {
        public Microsoft.SharePoint.SPWeb Web { get; protected set; }
        public string ScopeName { get; protected set; }
        public string ScopeSecurity { get; protected set; }
        public string ImageUrl { get; protected set; }
        public ElriFen.PermissionTracking.SystemInterface.ScopeModule.ScopeType ScopeType { get; protected set; }
        
        private string parentPermissionPage;
        public string ParentPermissionPage
        {
            get
            {
                // The value is computed on first read and cached, but an empty result is not
                // cached, so GetParentPermissionPage runs again on each read until it returns
                // text.
                if (string.IsNullOrEmpty(parentPermissionPage))
                {
                    parentPermissionPage = GetParentPermissionPage();
                }
                return parentPermissionPage;
            }
        }

        private string path;
        public string Path
        {
            get
            {
                // Same caching as ParentPermissionPage: GetPath runs on each read until it returns
                // a non-empty string.
                if (string.IsNullOrEmpty(path))
                {
                    path = GetPath();
                }
                return path;
            }
        }

        protected ScopeBase(Microsoft.SharePoint.SPWeb web)
        {
            this.Web = web;
        }

        protected List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>> GetFilteredRoleAssignmentInfos(
            Microsoft.SharePoint.SPSecurableObject securableObject, AccountCriteria[] accountCriterias)
        {
            List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>> roleAssignmentInfos;
            // An empty criteria array means no filter and returns every assignment; a null array
            // throws NullReferenceException.
            if (accountCriterias.Length > 0)
            {
                roleAssignmentInfos = GetRoleAssignmentInfosByAccounts(securableObject, accountCriterias);
            }
            else
            {
                roleAssignmentInfos = GetAllRoleAssignmentInfos(securableObject);
            }
            return roleAssignmentInfos;
        }

        private List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>> GetAllRoleAssignmentInfos(Microsoft.SharePoint.SPSecurableObject securableObject)
        {
            List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>> roleAssignmentInfos = 
                new List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>>();
            foreach (Microsoft.SharePoint.SPRoleAssignment roleAssignment in securableObject.RoleAssignments)
            {
                // Each pair keys the assignment by its Member, so one list holds users and groups
                // alike, one entry per direct assignment.
                roleAssignmentInfos.Add(new KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>(roleAssignment.Member, roleAssignment));
            }
            return roleAssignmentInfos;
        }

        private List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>> GetRoleAssignmentInfosByAccounts(Microsoft.SharePoint.SPSecurableObject securableObject, 
            IEnumerable<AccountCriteria> accountCriterias)
        {
            List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>> roleAssignmentInfos 
                = new List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>>();
            // The flag is overwritten by each criterion that gets checked, so after the loop it
            // reflects only the last one: criteria [unresolvable user, valid group] end false,
            // while [valid group, unresolvable user] end true and make the method return null.
            bool isInvalidated = false;

            foreach (AccountCriteria criteria in accountCriterias)
            {
                if (criteria.IsGroup)
                {
                    // Group criteria are skipped, and the flag left as it was, when the object has
                    // no role assignments at all.
                    if (securableObject.RoleAssignments.Count > 0)
                    {
                        try
                        {
                            var group = Web.SiteGroups[criteria.LoginName];
                            try
                            {
                                // Only the group's own assignment on this object is taken; when it
                                // has none, the catch below adds no entry while the group still
                                // counts as valid.
                                var roleAssignment = securableObject.RoleAssignments.GetAssignmentByPrincipal(group);
                                roleAssignmentInfos.Add(new KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>(group, roleAssignment));
                            }
                            catch (System.ArgumentException)//valid group without a direct assignment on this object
                            {
                            }
                            isInvalidated = false;
                        }
                        catch//invalid group, do nothing with invalid groups
                        {
                            isInvalidated = true;
                        }
                    }
                }
                else
                {
                    try
                    {
                        // EnsureUser resolves the login and adds the user to the web when absent;
                        // a login that cannot be resolved throws and marks the criterion invalid.
                        var user = Web.EnsureUser(criteria.LoginName);
                        // Effective permission info lists every assignment that contributes to the
                        // user's access, including assignments held through groups, and each is
                        // paired with the user, so one user can add several entries.
                        var roleAssignments = securableObject.GetUserEffectivePermissionInfo(criteria.LoginName).RoleAssignments;
                        foreach (Microsoft.SharePoint.SPRoleAssignment roleAssignment in roleAssignments)
                        {
                            roleAssignmentInfos.Add(
                                new KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>(user, roleAssignment));
                        }
                        isInvalidated = false;
                    }
                    catch//invalid user, do nothing with invalid users
                    {
                        isInvalidated = true;
                    }
                }
            }

            if (isInvalidated)
            {
                // When the flag is set, callers receive null instead of the partial list gathered
                // so far.
                roleAssignmentInfos = null;
            }

            return roleAssignmentInfos;
        }

        public abstract List<KeyValuePair<Microsoft.SharePoint.SPPrincipal, Microsoft.SharePoint.SPRoleAssignment>> GetRoleAssignments(List<AccountCriteria> accountCriterias);
        protected abstract string GetParentPermissionPage();
        protected abstract string GetPath();
    }
}
