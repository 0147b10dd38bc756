// Stand-in for Microsoft.SharePoint.WebControls.ViewSelectorMenu, which no registry serves:
// the menu that switches between the context list's views.
namespace Microsoft.SharePoint.WebControls
{
    public partial class ViewSelectorMenu : Menu
    {
        public SPWeb Web
        {
            get { return SPContext.Current == null ? null : SPContext.Current.Web; }
        }

        public SPList List
        {
            get { return SPContext.Current == null ? null : SPContext.Current.List; }
        }

        public SPView View
        {
            get { return ToolBarMenuButton.GetContextView(List); }
        }
    }
}
