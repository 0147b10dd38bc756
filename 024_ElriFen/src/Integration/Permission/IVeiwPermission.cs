using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.Integration.Permission
{
    /// <summary>
    /// View permission contract of the same product; view access can also depend on column
    /// permissions.
    /// </summary>
    public interface IVeiwPermission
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
        /// Determines if the current controls user has permission to access the view.
        /// </summary>
        bool DoesUserHavePermissionToAccessView(SPUser user, string viewName);

        /// <summary>
        /// Determines if the current controls user has permission to access the view.
        /// </summary>
        bool DoesUserHavePermissionToAccessView(SPUser user, SPView view);

        /// <summary>
        /// Determines if the current controls user has permission to access the view.
        /// </summary>
        bool DoesUserHavePermissionToAccessView(SPUser user, Guid viewId); 

        /// <summary>
        /// Determines if the current controls user has permission to access the view.
        /// if the ColumnViewModifyPermission is enable to the current list, and fields in the view exist column permission settings,
        /// it will check if the user is able to access these fields. If any fields are inaccessible, it returns false.
        /// If you want to Ignore the column permission in the view, you should use follow methods.
        /// </summary>
        bool DoesUserHavePermissionToAccessView(SPUser user, string viewName, bool ignoreColumnPermission);

        /// <summary>
        /// Determines if the current controls user has permission to access the view.
        /// if the ColumnViewModifyPermission is enable to the current list, and fields in the view exist column permission settings,
        /// it will check if the user is able to access these fields. If any fields are inaccessible, it returns false.
        /// If you want to Ignore the column permission in the view, you should use follow methods.
        /// </summary>
        bool DoesUserHavePermissionToAccessView(SPUser user, SPView view, bool ignoreColumnPermission);

        /// <summary>
        /// Determines if the current controls user has permission to access the view.
        /// if the ColumnViewModifyPermission is enable to the current list, and fields in the view exist column permission settings,
        /// it will check if the user is able to access these fields. If any fields are inaccessible, it returns false.
        /// If you want to Ignore the column permission in the view, you should use follow methods.
        /// </summary>
        bool DoesUserHavePermissionToAccessView(SPUser user, Guid viewId, bool ignoreColumnPermission); 

        /// <summary>
        /// Gets views which the current user is allowed to access.
        /// </summary>
        IList<SPView> GetAccessibleViews(SPUser user);

        /// <summary>
        /// Gets views which the current user is allowed to access, include the ColumnPermission setting.
        /// </summary>
        IList<SPView> GetAccessibleViews(SPUser user, bool ignoreColumnPermission);
    }
}
