// Stand-in for Microsoft.SharePoint.WebControls.ManageCopiesButton, which no registry serves:
// the item form's "Manage Copies" (needs EditListItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class ManageCopiesButton : FormButton
    {
        public ManageCopiesButton() { Permissions = SPBasePermissions.EditListItems; }
    }
}
