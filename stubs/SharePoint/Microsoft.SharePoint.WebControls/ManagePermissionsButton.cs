// Stand-in for Microsoft.SharePoint.WebControls.ManagePermissionsButton, which no registry serves:
// the item form's "Manage Permissions" (needs ManagePermissions) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class ManagePermissionsButton : FormButton
    {
        public ManagePermissionsButton() { Permissions = SPBasePermissions.ManagePermissions; }
    }
}
