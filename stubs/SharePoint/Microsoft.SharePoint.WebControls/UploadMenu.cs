// Stand-in for Microsoft.SharePoint.WebControls.UploadMenu, which no registry serves: a library's "Upload" menu.
namespace Microsoft.SharePoint.WebControls
{
    public partial class UploadMenu : ToolBarMenuButton
    {
    }
}
