// Stand-in for Microsoft.SharePoint.WebControls.SPGridView, which no registry serves:
// a GridView with SharePoint's list styles; columns are added by the page.
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPGridView : GridView
    {
        public SPGridView()
        {
            AutoGenerateColumns = false;
            CssClass = "ms-listviewtable";
            HeaderStyle.CssClass = "ms-viewheadertr";
            AlternatingRowStyle.CssClass = "ms-alternating";
            GridLines = GridLines.None;
        }
    }
}
