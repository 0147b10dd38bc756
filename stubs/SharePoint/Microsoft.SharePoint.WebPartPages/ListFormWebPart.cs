// Stand-in for Microsoft.SharePoint.WebPartPages.ListFormWebPart, which no registry serves:
// the form (display, edit or new) of the context item of a list; ListName is the list's ID.
using System.Web.UI;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint.WebPartPages
{
    public partial class ListFormWebPart : WebPart
    {
        public string ListName { get; set; }
        public SPControlMode ControlMode { get; set; }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            ListFieldIterator iterator = new ListFieldIterator();
            iterator.ID = "ListFieldIterator";
            if (ControlMode != SPControlMode.Invalid)
                iterator.ControlMode = ControlMode;
            Controls.Add(iterator);
        }
    }
}
