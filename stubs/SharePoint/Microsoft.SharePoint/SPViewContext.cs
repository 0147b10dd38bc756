// Stand-in for Microsoft.SharePoint.SPViewContext, which no registry serves: the view of the current request
// (query string "View", else the list's default view).
using System;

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
                if (context.List == null)
                    return null;
                Guid id;
                if (!string.IsNullOrEmpty(viewId) && Guid.TryParse(viewId, out id))
                    return context.List.GetView(id);
                return context.List.DefaultView;
            }
        }

        public Guid ViewId
        {
            get { SPView view = View; return view == null ? Guid.Empty : view.ID; }
        }
    }
}
