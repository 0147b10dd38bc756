// Stand-in for Microsoft.SharePoint.WebControls.ActionsMenu, which no registry serves: a list view's "Actions" menu.
namespace Microsoft.SharePoint.WebControls
{
    public partial class ActionsMenu : ToolBarMenuButton
    {
    }
}
