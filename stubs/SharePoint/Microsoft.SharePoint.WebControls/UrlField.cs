// Stand-in for Microsoft.SharePoint.WebControls.UrlField, which no registry serves:
// a hyperlink or picture column's control.
namespace Microsoft.SharePoint.WebControls
{
    public partial class UrlField : BaseFieldControl
    {
    }
}
