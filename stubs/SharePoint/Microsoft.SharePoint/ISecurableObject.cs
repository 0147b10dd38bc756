// Stand-in for Microsoft.SharePoint.ISecurableObject, which no registry serves: what webs, lists and items share
// as securable objects.
namespace Microsoft.SharePoint
{
    public partial interface ISecurableObject
    {
        SPRoleAssignmentCollection RoleAssignments { get; }
        bool HasUniqueRoleAssignments { get; }
        ISecurableObject FirstUniqueAncestorSecurableObject { get; }
        SPReusableAcl ReusableAcl { get; }
        SPBasePermissions EffectiveBasePermissions { get; }
        bool DoesUserHavePermissions(SPBasePermissions permissionMask);
        void CheckPermissions(SPBasePermissions permissionMask);
        void BreakRoleInheritance(bool copyRoleAssignments);
        void ResetRoleInheritance();
    }
}
