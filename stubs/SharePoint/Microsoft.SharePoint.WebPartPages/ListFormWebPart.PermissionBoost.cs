// Stand-in for Microsoft.SharePoint.WebPartPages.ListFormWebPart (part of the Permission Boost helper's area): on a
// list's form page the web part names its list (ListName, the list's ID, as SharePoint's web part definition does) and
// builds its form when the page loads, so controls placed before it on the page (008's SiteActionAddPoint) find the
// list and its field controls.
using System;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class ListFormWebPart
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (string.IsNullOrEmpty(ListName) && SPContext.Current != null && SPContext.Current.List != null)
                ListName = SPContext.Current.List.ID.ToString("B");
            EnsureChildControls();
        }
    }
}
