// Stand-in for Microsoft.SharePoint.WebControls.DeleteItemButton, which no registry serves:
// the item form's "Delete Item" (needs DeleteListItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class DeleteItemButton : FormButton
    {
        public DeleteItemButton() { Permissions = SPBasePermissions.DeleteListItems; }
    }
}
