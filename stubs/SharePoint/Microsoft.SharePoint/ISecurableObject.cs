// Stand-in for Microsoft.SharePoint.ISecurableObject, which no registry serves: what webs, lists and items share
// as securable objects.
namespace Microsoft.SharePoint
{
    public partial interface ISecurableObject
    {
        SPRoleAssignmentCollection RoleAssignments { get; }
        bool HasUniqueRoleAssignments { get; }
        void BreakRoleInheritance(bool copyRoleAssignments);
        void ResetRoleInheritance();
        SPReusableAcl ReusableAcl { get; }
        bool DoesUserHavePermissions(SPBasePermissions permissionMask);
    }
}
