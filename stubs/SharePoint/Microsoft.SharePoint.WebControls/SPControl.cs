// Stand-in for Microsoft.SharePoint.WebControls.SPControl, which no registry serves:
// the base of SharePoint controls; it finds the request's site and web.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPControl : Control
    {
        public static SPWeb GetContextWeb(HttpContext context)
        {
            SPContext spContext = SPContext.GetContext(context);
            return spContext == null ? null : spContext.Web;
        }

        public static SPSite GetContextSite(HttpContext context)
        {
            SPContext spContext = SPContext.GetContext(context);
            return spContext == null ? null : spContext.Site;
        }
    }
}
