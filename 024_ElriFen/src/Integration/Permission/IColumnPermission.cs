using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.Integration.Permission
{
    /// <summary>
    /// Column permission contract of the older product API, used by the V1 adapter.
    /// </summary>
    public interface IColumnPermission
    {
        /// <summary>
        /// The flag to represent if the ColumnViewModifyPermission feature exists.
        /// </summary>
        bool ProductExists { get; }

        /// <summary>
        /// The flag to represent if the permission control is enable for current list.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Determines if the current controls user has permission to access the field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPUser user, SPField field);

        /// <summary>
        /// Determines if the current controls user has permission to access the field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPUser user, string fieldName);

        /// <summary>
        /// Determines if the current controls user has permission to access the field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPUser user, Guid fieldId);

        /// <summary>
        /// Determines if the current controls user has permission to access the form field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPUser user, SPControlMode controlMode, SPField field);

        /// <summary>
        /// Determines if the current controls user has permission to access the form field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPUser user, SPControlMode controlMode, string fieldName);

        /// <summary>
        /// Determines if the current controls user has permission to access the form field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPUser user, SPControlMode controlMode, Guid fieldId);

        /// <summary>
        /// Determines if the current controls user has permission to access the form field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPListItem item, SPUser user, SPControlMode controlMode, SPField field);

        /// <summary>
        /// Determines if the current controls user has permission to access the form field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPListItem item, SPUser user, SPControlMode controlMode, string fieldName);

        /// <summary>
        /// Determines if the current controls user has permission to access the form field data.
        /// </summary>
        bool DoesUserHavePermissionToAccessField(SPListItem item, SPUser user, SPControlMode controlMode, Guid fieldId);

        /// <summary>
        /// Gets fields which the current user is allowed to access
        /// </summary>
        IList<SPField> GetAccessibleFields(SPUser user);

        /// <summary>
        /// Gets fields which to the current user is allowed to access
        /// </summary>
        IList<SPField> GetAccessibleFields(SPUser user, SPControlMode controlMode);

        /// <summary>
        /// Determines if the current controls user has permission to edit field data.
        /// </summary>
        bool DoesUserHavePermissionToEditField(SPUser user, SPField field);

        /// <summary>
        /// Determines if the current controls user has permission to edit field data.
        /// </summary>
        bool DoesUserHavePermissionToEditField(SPUser user, string fieldName);

        /// <summary>
        /// Determines if the current controls user has permission to edit field data.
        /// </summary>
        bool DoesUserHavePermissionToEditField(SPUser user, Guid fieldId);

        /// <summary>
        /// Determines if the current controls user has permission to edit field data.
        /// </summary>
        bool DoesUserHavePermissionToEditField(SPListItem item, SPUser user, SPField field);

        /// <summary>
        /// Determines if the current controls user has permission to edit field data.
        /// </summary>
        bool DoesUserHavePermissionToEditField(SPListItem item, SPUser user, string fieldName);

        /// <summary>
        /// Determines if the current controls user has permission to edit field data.
        /// </summary>
        bool DoesUserHavePermissionToEditField(SPListItem item, SPUser user, Guid fieldId);

        /// <summary>
        /// Gets fields which the current user is allowed to edit.
        /// </summary>
        IList<SPField> GetEditableFields(SPUser user);      
    }
}
