// Stand-in for Microsoft.SharePoint.WebControls.SPHtmlSelect, which no registry serves: a select element.
using System.Web.UI.HtmlControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class SPHtmlSelect : HtmlSelect
    {
    }
}
