// Stand-in for Microsoft.SharePoint.WebControls.CheckInCheckOutButton, which no registry serves:
// the item form's "Check In/Check Out" (needs EditListItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class CheckInCheckOutButton : FormButton
    {
        public CheckInCheckOutButton() { Permissions = SPBasePermissions.EditListItems; }
    }
}
