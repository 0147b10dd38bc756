using System.Collections.ObjectModel;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.ScopeModule
{
    /// <summary>
    ///     SPPermissionInfo
    /// </summary>
    public sealed class SPPermissionInfo
    {
        #region properties
        /// <summary>
        ///     Gets the permissions.
        /// </summary>
        /// <value>The permissions.</value>
        public SPBasePermissions Permissions { get; private set; }

        /// <summary>
        ///     Gets the role assignments.
        /// </summary>
        /// <value>The role assignments.</value>
        public Collection<SPRoleAssignment> RoleAssignments { get; private set; }
        #endregion

        #region constructors
        /// <summary>
        ///     Initializes a new instance of the <see cref="SPPermissionInfo" /> class.
        /// </summary>
        /// <param name="basePermissions">The base permissions.</param>
        /// <param name="roleAssignments">The role assignments.</param>
        public SPPermissionInfo(SPBasePermissions basePermissions, Collection<SPRoleAssignment> roleAssignments)
        {
            // Holds the mask and, optionally, the assignments; the setters are private, so
            // instances cannot be changed once built.
            Permissions = basePermissions;
            // Stored as given: null when assignments were not requested, and the collection object
            // itself otherwise.
            RoleAssignments = roleAssignments;
        }

        #endregion

    }
}
