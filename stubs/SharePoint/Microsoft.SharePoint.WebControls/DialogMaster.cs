// Stand-in for Microsoft.SharePoint.WebControls.DialogMaster, which no registry serves:
// the master page of SharePoint's dialogs (dialog.master), whose OK button a page sets up.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public partial class DialogMaster : MasterPage
    {
        public Button OkButton
        {
            get { return (Button)FindControl("OkButton"); }
        }
    }
}
