// Stand-in for Microsoft.SharePoint.WebControls.SPBoundField, which no registry serves: a bound column of an SPGridView.
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPBoundField : BoundField
    {
        public SPBoundField()
        {
            HtmlEncode = true;
        }
    }
}
