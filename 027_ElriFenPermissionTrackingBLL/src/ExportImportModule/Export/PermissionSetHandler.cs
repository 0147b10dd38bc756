namespace ElriFen.PermissionTracking.BLL.ExportImportModule.Export
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using System.Web.Script.Serialization;
    using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
    using Microsoft.SharePoint;
    using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

    internal abstract class PermissionSetHandler : IPermissionSetHandler
    {
        protected PermissionSetHandler()
        {
            // Limits are raised so that large grids of rows serialised to JSON can be
            // deserialised; the defaults would reject big exports.
            JavaScriptSerializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue, RecursionLimit = 100 };
        }

        /// <summary>
        /// Covert the the SPRoleAssignment collection
        /// to ScopePermission class instance.
        /// </summary>
        /// <param name="roleAssigns">The SPRoleAssignment collection.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="web">The web.</param>
        /// <param name="scopeType">Scope type.</param>
        /// <returns>
        /// The ScopePermission instance.
        /// </returns>
        protected ScopePermissionPersistance GetScopePermissionPersistance(SPRoleAssignmentCollection roleAssigns, Guid siteId, SPWeb web, ScopeType scopeType)
        {
            // Returns a persistance object with an empty ACL collection, never null, even when
            // there are no assignments.
            ScopePermissionPersistance scopePermissionPersistance = new ScopePermissionPersistance();
            Collection<ACLPersistance> collection = new Collection<ACLPersistance>();
            scopePermissionPersistance.ACLs = collection;
            scopePermissionPersistance.ScopeType = scopeType;
            scopePermissionPersistance.SiteId = siteId;
            if (roleAssigns.Count > 0)
            {
                foreach (SPRoleAssignment assignment in roleAssigns)
                {
                    ACLPersistance item = new ACLPersistance();
                    UserTokenPersistance userToken = new UserTokenPersistance();
                    Collection<PermissionLevelPersistance> permissionLevels = new Collection<PermissionLevelPersistance>();
                    SPUser user = null;
                    int id = -1;
                    string memberName = string.Empty;
                    bool isGroup = false;
                    SPRoleDefinitionBindingCollection roleDefinitionBindings = assignment.RoleDefinitionBindings;
                    foreach (SPRoleDefinition definition in roleDefinitionBindings)
                    {
                        PermissionLevelPersistance p = new PermissionLevelPersistance();
                        p.Id = definition.Id;
                        p.Name = definition.Name;
                        p.Permissions = definition.BasePermissions;
                        permissionLevels.Add(p);
                    }
                    // The member's string form is its group name or login name, and it is used
                    // both for group matching and for EnsureUser.
                    memberName = assignment.Member.ToString();
                    // Members that match a site group are stored by group id with no Sid; every
                    // other member is resolved to a user.
                    isGroup = this.IsSiteGroup(memberName, web, out id);
                    if (isGroup)
                    {
                        userToken.GroupId = id;
                        userToken.Sid = string.Empty;
                        userToken.LoginName = memberName;
                        userToken.Type = UserType.SPGroup;
                    }
                    else
                    {
                        // EnsureUser can add the principal to the web's user list if it is not
                        // there yet, and throws if the login cannot be resolved.
                        user = web.EnsureUser(memberName);
                        // For users and domain groups the id stays -1, because IsSiteGroup sets
                        // it only for a match.
                        userToken.GroupId = id;
                        userToken.Sid = user.Sid;
                        userToken.LoginName = user.LoginName;
                        if (user.IsDomainGroup)
                        {
                            userToken.Type = UserType.DomainGroup;
                        }
                        else
                        {
                            userToken.Type = UserType.DomainUser;
                        }
                    }
                    item.UserToken = userToken;
                    item.PermissionLevels = permissionLevels;
                    collection.Add(item);
                }
            }
            return scopePermissionPersistance;
        }

        /// <summary>
        /// Determines whether the specified member name is a site group.
        /// </summary>
        /// <param name="memberName">Name of the member.</param>
        /// <param name="web">The web.</param>
        /// <param name="groupId">The group id.</param>
        /// <returns>
        /// <c>true</c> if the specified member name is a site group; otherwise, <c>false</c>.
        /// </returns>
        private bool IsSiteGroup(string memberName, SPWeb web, out int groupId)
        {
            bool isGroup = false;
            groupId = -1;
            foreach (SPGroup group in web.SiteGroups)
            {
                // This is an exact, case-insensitive name match, so a member named "Team" does not
                // match a group named "Team Owners".
                if (string.Equals(group.Name, memberName, StringComparison.OrdinalIgnoreCase))
                {
                    isGroup = true;
                    groupId = group.ID;
                    break;
                }
            }
            return isGroup;
        }

        public abstract ScopePermissionPersistance HandleRequest(PermissionSetHandlerContext permissionSetHandlerContext);

        public IPermissionSetHandler Successor { get; set; }

        protected JavaScriptSerializer JavaScriptSerializer { get; set; }
    }
}
