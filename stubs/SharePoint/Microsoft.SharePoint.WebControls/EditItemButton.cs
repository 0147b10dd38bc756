// Stand-in for Microsoft.SharePoint.WebControls.EditItemButton, which no registry serves:
// the item form's "Edit Item" (needs EditListItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class EditItemButton : FormButton
    {
        public EditItemButton() { Permissions = SPBasePermissions.EditListItems; }
    }
}
