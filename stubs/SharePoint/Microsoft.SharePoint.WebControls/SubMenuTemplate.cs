// Stand-in for Microsoft.SharePoint.WebControls.SubMenuTemplate, which no registry serves:
// a menu entry that opens a submenu of the menu items added to its Controls.
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SubMenuTemplate : MenuItemTemplate
    {
        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<span class=\"ms-submenu\">" + System.Web.HttpUtility.HtmlEncode(Text) + "</span><ul>");
            foreach (Control item in Controls)
                item.RenderControl(writer);
            writer.Write("</ul>");
        }
    }
}
