// Stand-in for Microsoft.SharePoint.WebControls.NewMenu, which no registry serves: a list view's "New" menu.
namespace Microsoft.SharePoint.WebControls
{
    public partial class NewMenu : ToolBarMenuButton
    {
    }
}
