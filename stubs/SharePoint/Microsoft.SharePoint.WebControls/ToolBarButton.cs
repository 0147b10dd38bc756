// Stand-in for Microsoft.SharePoint.WebControls.ToolBarButton, which no registry serves:
// a toolbar link with text, image, URL and client click script, trimmed by permissions.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class ToolBarButton : SPSecurityTrimmedControl
    {
        public string Text { get; set; }
        public string ImageUrl { get; set; }
        public string NavigateUrl { get; set; }
        public string OnClientClick { get; set; }
        public string ToolTip { get; set; }

        protected override void RenderContents(HtmlTextWriter output)
        {
            output.Write("<a id=\"" + ClientID + "\" class=\"ms-toolbar\" href=\"");
            output.Write(HttpUtility.HtmlAttributeEncode(string.IsNullOrEmpty(NavigateUrl) ? "javascript:;" : NavigateUrl));
            output.Write("\"");
            if (!string.IsNullOrEmpty(OnClientClick))
                output.Write(" onclick=\"" + HttpUtility.HtmlAttributeEncode(OnClientClick) + "\"");
            if (!string.IsNullOrEmpty(ToolTip))
                output.Write(" title=\"" + HttpUtility.HtmlAttributeEncode(ToolTip) + "\"");
            output.Write(">");
            if (!string.IsNullOrEmpty(ImageUrl))
                output.Write("<img src=\"" + HttpUtility.HtmlAttributeEncode(ImageUrl) + "\" alt=\"\" border=\"0\" /> ");
            output.Write(HttpUtility.HtmlEncode(Text ?? string.Empty));
            output.Write("</a>");
        }
    }
}
