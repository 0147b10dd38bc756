// Stand-in for Microsoft.SharePoint.ApplicationPages.PeoplePage, which no registry serves:
// _layouts/people.aspx, the users of the site in the list view UserListView (its view menu is MenuTemplateView).
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class PeoplePage : LayoutsPageBase
    {
        protected ListView UserListView;
        protected MenuTemplate MenuTemplateView;

        protected override SPBasePermissions RightsRequired
        {
            get { return SPBasePermissions.BrowseUserInfo; }
        }
    }
}
