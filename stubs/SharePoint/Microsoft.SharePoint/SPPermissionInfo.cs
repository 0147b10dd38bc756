// Stand-in for Microsoft.SharePoint.SPPermissionInfo, which no registry serves: a user's effective permissions on
// a securable object and the role assignments (the user's own and its groups') they come from.
using System.Collections.ObjectModel;

namespace Microsoft.SharePoint
{
    public sealed partial class SPPermissionInfo
    {
        internal SPPermissionInfo(SPBasePermissions basePermissions, Collection<SPRoleAssignment> roleAssignments)
        {
            BasePermissions = basePermissions;
            RoleAssignments = roleAssignments;
        }

        public SPBasePermissions BasePermissions { get; }

        public Collection<SPRoleAssignment> RoleAssignments { get; }
    }
}
