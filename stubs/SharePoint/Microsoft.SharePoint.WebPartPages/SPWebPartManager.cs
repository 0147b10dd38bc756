// Stand-in for Microsoft.SharePoint.WebPartPages.SPWebPartManager, which no registry serves:
// the page's web part manager; SPWebParts lists the web parts on the page.
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class SPWebPartManager : WebPartManager
    {
        internal SPWebPartCollection SPWebParts
        {
            get
            {
                System.Collections.Generic.List<System.Web.UI.WebControls.WebParts.WebPart> parts = new System.Collections.Generic.List<System.Web.UI.WebControls.WebParts.WebPart>();
                foreach (System.Web.UI.WebControls.WebParts.WebPart part in WebParts)
                    parts.Add(part);
                return new SPWebPartCollection(parts);
            }
        }
    }
}
