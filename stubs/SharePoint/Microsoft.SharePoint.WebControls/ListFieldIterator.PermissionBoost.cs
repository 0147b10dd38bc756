// Stand-in for Microsoft.SharePoint.WebControls.ListFieldIterator, CompositeField and FormField (part of the Permission
// Boost helper's area): the iterator builds its field rows, each row its FormField and each FormField its field's own
// control when the page loads, so that controls placed before them on the page (008's SiteActionAddPoint) can hide or
// lock them before they render.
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

    public partial class CompositeField
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
        }
    }

    public partial class FormField
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
        }
    }
}
