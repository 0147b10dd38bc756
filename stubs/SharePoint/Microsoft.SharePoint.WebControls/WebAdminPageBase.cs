// Stand-in for Microsoft.SharePoint.WebControls.WebAdminPageBase, which no registry serves:
// the base of site administration pages; it requires the right to manage the web.
namespace Microsoft.SharePoint.WebControls
{
    public partial class WebAdminPageBase : LayoutsPageBase
    {
        protected override SPBasePermissions RightsRequired
        {
            get { return SPBasePermissions.ManageWeb; }
        }
    }
}
