// Stand-in for Microsoft.SharePoint.Portal.WebControls.SocialDataFrame, which no registry serves:
// the _layouts page that shows the tags and notes of a page; RecentItemControl lists the recent entries.
using System.Web.UI;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.Portal.WebControls
{
    public partial class SocialDataFrame : LayoutsPageBase
    {
        protected Control RecentItemControl;
    }
}
