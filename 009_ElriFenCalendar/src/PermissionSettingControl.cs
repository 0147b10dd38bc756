/*
 * A user control groups three UserAssignControl children for the add, edit and delete permissions.
 * Values assigned through the setters are only held in fields and are pushed into the children in
 * OnLoad on the first request. The getters always read the children, so on a postback they return
 * what the user submitted.
 */
using System;
using System.Web.UI;
using ElriFen.Calendar.Model;
namespace ElriFen.Calendar
{
    /// <summary>
    /// permission setting
    /// </summary>
    public class PermissionSettingControl : UserControl
    {
        private PermissionProfile deletePermission;
        private PermissionProfile editPermission;
        private PermissionProfile addPermission;

        protected UserControl AddUserAssignControl;
        protected UserControl EditUserAssignControl;
        protected UserControl DeleteUserAssignControl;

        public PermissionProfile AddPermission
        {
            get
            {
                // Each read overwrites the cached field with a fresh profile built by the child.
                addPermission = (AddUserAssignControl as UserAssignControl).UserAssign;
                return addPermission;
            }
            set
            {
                addPermission = value;
            }
        }

        public PermissionProfile DeletePermission
        {
            get
            {
                deletePermission = (DeleteUserAssignControl as UserAssignControl).UserAssign;
                return deletePermission;
            }
            set
            {
                deletePermission = value;
            }
        }

        /// <summary>
        /// edit permission.
        /// </summary>
        public PermissionProfile EditPermission
        {
            get
            {
                editPermission = (EditUserAssignControl as UserAssignControl).UserAssign;
                return editPermission;
            }
            set
            {
                editPermission = value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // This runs before the children's own OnLoad, so each child binds the profile assigned
            // here. The setters must therefore be called before this point to take effect.
            if (!IsPostBack)
            {
                (AddUserAssignControl as UserAssignControl).UserAssign = addPermission;
                (DeleteUserAssignControl as UserAssignControl).UserAssign = deletePermission;
                (EditUserAssignControl as UserAssignControl).UserAssign = editPermission;
            }
            base.OnLoad(e);
        }
    }
}
