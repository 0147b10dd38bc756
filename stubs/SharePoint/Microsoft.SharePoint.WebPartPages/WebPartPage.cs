// Stand-in for Microsoft.SharePoint.WebPartPages.WebPartPage, which no registry serves:
// a page with web part zones; its SPWebPartManager is the page's web part manager.
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class WebPartPage : Page
    {
        internal SPWebPartManager SPWebPartManager
        {
            get { return WebPartManager.GetCurrentWebPartManager(this) as SPWebPartManager; }
        }
    }
}
