// Stand-in for Microsoft.SharePoint.WebControls.RichTextField, which no registry serves:
// a multiple-lines-of-text column's control in rich text mode.
namespace Microsoft.SharePoint.WebControls
{
    public partial class RichTextField : BaseFieldControl
    {
    }
}
