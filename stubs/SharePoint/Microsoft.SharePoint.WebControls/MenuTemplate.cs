// Stand-in for Microsoft.SharePoint.WebControls.MenuTemplate, which no registry serves:
// the entries (MenuItemTemplate children) of the menus that name it; the menus render them, it renders nothing itself.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(false)]
    public partial class MenuTemplate : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
