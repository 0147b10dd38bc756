// Stand-in for Microsoft.SharePoint.WebControls.SPLinkButton, which no registry serves:
// a link that runs client script or posts back (Click).
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPLinkButton : LinkButton
    {
        public string NavigateUrl { get; set; }

        protected override void AddAttributesToRender(System.Web.UI.HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(NavigateUrl))
                writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Href, ResolveClientUrl(NavigateUrl));
        }
    }
}
