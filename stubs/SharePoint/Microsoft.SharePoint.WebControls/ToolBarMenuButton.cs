// Stand-in for Microsoft.SharePoint.WebControls.ToolBarMenuButton, which no registry serves:
// a menu on a list view's toolbar, bound to the context web, list and view.
using System;

namespace Microsoft.SharePoint.WebControls
{
    public partial class ToolBarMenuButton : Menu
    {
        public SPWeb Web
        {
            get { return SPContext.Current == null ? null : SPContext.Current.Web; }
        }

        public SPList List
        {
            get { return SPContext.Current == null ? null : SPContext.Current.List; }
        }

        public SPView View
        {
            get { return GetContextView(List); }
        }

        internal static SPView GetContextView(SPList list)
        {
            if (list == null)
                return null;
            System.Web.HttpContext context = System.Web.HttpContext.Current;
            return SPViewContext.ForRequest(list, context == null ? null : context.Request.QueryString["View"], context);
        }

        public Guid ViewId
        {
            get { return View == null ? Guid.Empty : View.ID; }
        }
    }
}
