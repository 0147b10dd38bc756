// Stand-in for Microsoft.SharePoint.WebControls.VersionHistoryButton, which no registry serves:
// the item form's "Version History" (needs ViewVersions) button.
namespace Microsoft.SharePoint.WebControls
{
    public partial class VersionHistoryButton : FormButton
    {
        public VersionHistoryButton() { Permissions = SPBasePermissions.ViewVersions; }
    }
}
