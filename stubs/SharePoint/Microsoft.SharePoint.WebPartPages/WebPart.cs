// Stand-in for Microsoft.SharePoint.WebPartPages.WebPart, which no registry serves:
// SharePoint's web part base, an ASP.NET web part.
namespace Microsoft.SharePoint.WebPartPages
{
    public partial class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        // The page is being edited (its web part manager is not in browse mode).
        protected bool BrowserDesignMode
        {
            get
            {
                System.Web.UI.WebControls.WebParts.WebPartManager manager = WebPartManager;
                return manager != null && manager.DisplayMode != System.Web.UI.WebControls.WebParts.WebPartManager.BrowseDisplayMode;
            }
        }

        // Fills the web part's drop-down menu; the stand-in draws no web part chrome, so there is nothing to add.
        public virtual void CreateWebPartMenu()
        {
        }
    }
}
