// Stand-in for Microsoft.SharePoint.SPRoleAssignmentCollection (the non-public member 029's PermissionUtility calls by
// reflection, for 008): removes the principals' assignments; with a role definition id, only that role's binding.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPRoleAssignmentCollection
    {
        private void RemoveMembers(int[] principalIds, int roleId)
        {
            foreach (XElement assignment in OwnContainer().Elements("RoleAssignment")
                .Where(x => principalIds.Contains(SecurityXml.GetInt(x, "Principal"))).ToList())
            {
                if (roleId < 0)
                    assignment.Remove();
                else
                    assignment.Elements("Binding").Where(b => SecurityXml.GetInt(b, "RoleDefinition") == roleId).Remove();
            }
            SecurityXml.Save();
        }
    }
}
