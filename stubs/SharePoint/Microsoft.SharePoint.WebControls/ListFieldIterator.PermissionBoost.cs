// Stand-in for Microsoft.SharePoint.WebControls.ListFieldIterator (part of the Permission Boost helper's area): the
// iterator builds its field controls when the page loads, so that controls placed before it on the page (008's
// SiteActionAddPoint) can hide or lock them before they render.
using System;

namespace Microsoft.SharePoint.WebControls
{
    public partial class ListFieldIterator
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
        }
    }
}
