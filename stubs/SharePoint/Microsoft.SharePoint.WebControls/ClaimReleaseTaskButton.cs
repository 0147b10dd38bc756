// Stand-in for Microsoft.SharePoint.WebControls.ClaimReleaseTaskButton, which no registry serves:
// the item form's "Claim/Release Task" (needs EditListItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class ClaimReleaseTaskButton : FormButton
    {
        public ClaimReleaseTaskButton() { Permissions = SPBasePermissions.EditListItems; }
    }
}
