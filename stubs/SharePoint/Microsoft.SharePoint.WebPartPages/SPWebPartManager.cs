// Stand-in for Microsoft.SharePoint.WebPartPages.SPWebPartManager, which no registry serves:
// the page's web part manager; its web parts are the web parts in the page's control tree. Mono's System.Web has no
// WebPartManager (nor WebPartCollection), so it is a plain control here; WebParts works only where System.Web has them.
// For that missing type, markup declares it without attributes (Mono's page compiler then reflects on no property).
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class SPWebPartManager : Control
    {
        internal SPWebPartCollection SPWebParts
        {
            get { return new SPWebPartCollection(PageWebParts()); }
        }

        public WebPartCollection WebParts
        {
            get { return new WebPartCollection(PageWebParts()); }
        }

        internal List<System.Web.UI.WebControls.WebParts.WebPart> PageWebParts()
        {
            List<System.Web.UI.WebControls.WebParts.WebPart> parts = new List<System.Web.UI.WebControls.WebParts.WebPart>();
            if (Page != null)
                Collect(Page, parts);
            return parts;
        }

        private static void Collect(Control control, List<System.Web.UI.WebControls.WebParts.WebPart> parts)
        {
            foreach (Control child in control.Controls)
            {
                System.Web.UI.WebControls.WebParts.WebPart part = child as System.Web.UI.WebControls.WebParts.WebPart;
                if (part != null)
                    parts.Add(part);
                else
                    Collect(child, parts);
            }
        }

        internal static SPWebPartManager Find(Control control)
        {
            foreach (Control child in control.Controls)
            {
                SPWebPartManager manager = child as SPWebPartManager ?? Find(child);
                if (manager != null)
                    return manager;
            }
            return null;
        }
    }
}
