/*
 * Per-field edit and form-visibility checks for an item and user, implemented by each permission
 * adapter.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.ListManagement.Core.Compatibility.Permission
{
    public interface IColumnAPI
    {
        bool CanUserEditField(SPListItem item, SPField field, SPUser user);

        bool CanUserAccessField(SPListItem item, SPField field, SPUser user, SPControlMode model);
    }
}
