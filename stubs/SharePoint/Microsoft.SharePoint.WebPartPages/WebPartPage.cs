// Stand-in for Microsoft.SharePoint.WebPartPages.WebPartPage, which no registry serves:
// a page of web parts; its SPWebPartManager is the one in its control tree (on SharePoint's master page).
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class WebPartPage : Page
    {
        internal SPWebPartManager SPWebPartManager
        {
            get { return SPWebPartManager.Find(this); }
        }
    }
}
