// Stand-in for Microsoft.SharePoint.ApplicationPages.VersionsPage, which no registry serves:
// _layouts/Versions.aspx, the version history of an item; it requires the right to view versions.
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class VersionsPage : LayoutsPageBase
    {
        protected override SPBasePermissions RightsRequired
        {
            get { return SPBasePermissions.ViewVersions; }
        }
    }
}
