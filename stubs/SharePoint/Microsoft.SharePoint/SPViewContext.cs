// Stand-in for Microsoft.SharePoint.SPViewContext, which no registry serves: the view of the current request
// (query string "View", else the view whose page the request is for, else the list's default view).
using System;
using System.Web;

namespace Microsoft.SharePoint
{
    public partial class SPViewContext
    {
        private readonly SPContext context;
        private readonly string viewId;

        internal SPViewContext(SPContext context, string viewId)
        {
            this.context = context;
            this.viewId = viewId;
        }

        public SPView View
        {
            get
            {
                return context.List == null ? null : ForRequest(context.List, viewId, HttpContext.Current);
            }
        }

        internal static SPView ForRequest(SPList list, string viewId, HttpContext http)
        {
            Guid id;
            if (!string.IsNullOrEmpty(viewId) && Guid.TryParse(viewId, out id))
                return list.GetView(id);
            string path = http == null ? null : Uri.UnescapeDataString(http.Request.Url.AbsolutePath);
            foreach (SPView view in list.Views)
            {
                if (string.Equals(view.ServerRelativeUrl, path, StringComparison.OrdinalIgnoreCase))
                    return view;
            }
            return list.DefaultView;
        }

        public Guid ViewId
        {
            get { SPView view = View; return view == null ? Guid.Empty : view.ID; }
        }
    }
}
