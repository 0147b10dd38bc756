// Stand-in for Microsoft.SharePoint.WebPartPages.ListViewWebPart, which no registry serves:
// shows the items of a list view (ListName is the list's ID in braces, ViewGuid the view's).
using System;
using System.Web.UI;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class ListViewWebPart : WebPart
    {
        public string ListName { get; set; }
        public string ViewGuid { get; set; }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            if (string.IsNullOrEmpty(ListName))
                return;
            Microsoft.SharePoint.WebControls.ListView view = new Microsoft.SharePoint.WebControls.ListView();
            view.ListId = new Guid(ListName).ToString("B");
            view.ViewId = string.IsNullOrEmpty(ViewGuid) ? null : new Guid(ViewGuid).ToString("B");
            Controls.Add(view);
        }
    }
}
