// Stand-in for Microsoft.SharePoint.WebControls.WorkflowsButton, which no registry serves:
// the item form's "Workflows" (needs EditListItems) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class WorkflowsButton : FormButton
    {
        public WorkflowsButton() { Permissions = SPBasePermissions.EditListItems; }
    }
}
