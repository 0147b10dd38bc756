// Stand-in for Microsoft.SharePoint.WebControls.ApprovalButton, which no registry serves:
// the item form's "Approve/Reject" (needs ApproveItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class ApprovalButton : FormButton
    {
        public ApprovalButton() { Permissions = SPBasePermissions.ApproveItems; }
    }
}
