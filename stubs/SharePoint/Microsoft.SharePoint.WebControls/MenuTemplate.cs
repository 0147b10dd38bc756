// Stand-in for Microsoft.SharePoint.WebControls.MenuTemplate, which no registry serves:
// the list of a menu's entries (MenuItemTemplate children), rendered as a list.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    [ParseChildren(false)]
    public partial class MenuTemplate : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<ul class=\"ms-menu\" id=\"" + ClientID + "\">");
            RenderChildren(writer);
            writer.Write("</ul>");
        }
    }
}
