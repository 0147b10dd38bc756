// Stand-in for Microsoft.SharePoint.WebPartPages.WebPart, which no registry serves:
// SharePoint's web part base, an ASP.NET web part.
namespace Microsoft.SharePoint.WebPartPages
{
    public partial class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        // Whether the page is being edited; the host serves pages in browse mode only (Mono's System.Web has no
        // WebPartManager to switch modes).
        protected bool BrowserDesignMode
        {
            get { return false; }
        }

        // Mono's WebPart does not implement the panel attributes (Direction) that its Render writes: the part is a
        // plain div of its contents.
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            writer.Write("<div id=\"" + ClientID + "\">");
            RenderContents(writer);
            writer.Write("</div>");
        }

        // Fills the web part's drop-down menu; the stand-in draws no web part chrome, so there is nothing to add.
        public virtual void CreateWebPartMenu()
        {
        }
    }
}
