/*
 * Defines what a column permission provider answers for a user: whether one item field is hidden
 * in a given control mode or read-only, and flag lists for all, listed or list-wide fields.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace GarriRex.ColumnViewPermission.API.ColumnPermissionModule
{
    public interface IColumnPermissionProvider
    {
        bool DoesItemFieldHiddenForUser(SPListItem listItem, SPField field, SPUser user, SPControlMode controlMode);

        bool DoesItemFieldReadOnlyForUser(SPListItem listItem, SPField field, SPUser user);

        ItemFieldsPermission GetAllItemFieldsPermission(SPListItem listItem, SPUser user);

        ItemFieldsPermission GetSpecificItemFieldsPermission(SPListItem listItem, SPUser user, List<SPField> fields);

        ListFieldsMayBeStatus GetListFieldsMayBeStatus(SPUser user);
    }
}
