/*
 * Adapts the older column permission interface to IColumnAPI. PermissionFactory.Create supplies
 * the provider for the list, and a provider that reports itself disabled allows every field.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using ElriFen.Integration.Permission;

namespace ElriFen.ListManagement.Core.Compatibility.Permission.CvpAPIV1
{
    public class ColumnAPIV1Adapter : IColumnAPI
    {
        IColumnPermission provider;

        public ColumnAPIV1Adapter(SPList list)
        {
            provider = PermissionFactory.Create<IColumnPermission>(list);
        }

        public bool CanUserEditField(SPListItem item, SPField field, SPUser user)
        {
            if (!provider.Enabled)
                return true;
            // Editing needs both the edit right and visibility on the edit form. Because of &&,
            // the access check is skipped when the edit check already fails.
            return provider.DoesUserHavePermissionToEditField(item, user, field) &&
               provider.DoesUserHavePermissionToAccessField(item, user, SPControlMode.Edit, field);
        }

        public bool CanUserAccessField(SPListItem item, SPField field, SPUser user, SPControlMode model)
        {
            if (!provider.Enabled)
                return true;
            return provider.DoesUserHavePermissionToAccessField(item, user, model, field);
        }
    }
}
