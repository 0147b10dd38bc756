// Stand-in for Microsoft.SharePoint.WebControls.NewItemButton, which no registry serves:
// the item form's "New Item" (needs AddListItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class NewItemButton : FormButton
    {
        public NewItemButton() { Permissions = SPBasePermissions.AddListItems; }
    }
}
