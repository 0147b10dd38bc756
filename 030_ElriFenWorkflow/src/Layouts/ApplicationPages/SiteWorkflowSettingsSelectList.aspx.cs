/*
 * Dialog page that lists the current web's lists and returns the chosen one to the opening page.
 * Page_Load fills the dropdown on the first request with visible lists on which the current user
 * has AddAndCustomizePages. The OK handler builds a script that closes the modal dialog with the
 * selected list ID, and RegisterScript emits that script once.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.SharePoint;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Designer;
using Microsoft.SharePoint.Administration;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class SiteWorkflowSettingsSelectList : PageBase
    {
        protected Label lblDescription;
        protected DropDownList DropDownList_SiteListCollection;
        protected Button btnOk;
        protected Button btnCancel;
        protected EncodedLiteral EncodedLiteral1;

        private String scriptKey = "SiteWorkflowSettingsSelectList_btnOk_Click";
        private String scriptBlock = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            ConfigPageHelper helper = new ConfigPageHelper(this);
            // Cleared on every request, so the script is only non-empty when the OK handler ran
            // during this request.
            scriptBlock = String.Empty;
            if (!IsPostBack)
            {
                foreach (SPList list in base.Web.Lists)
                {
                    if (!list.Hidden && list.DoesUserHavePermissions((SPContext.Current.Web.CurrentUser), SPBasePermissions.AddAndCustomizePages))//THE USER MUST HAVE Add and Customize Pages TO SEE THE LIST THE DROPDOWN.
                    {
                        // The value is the list GUID in braces; the title is HTML-encoded before
                        // it is shown.
                        String strListId = "{" + list.ID.ToString() + "}";
                        String strTitle = SPHttpUtility.HtmlEncode(list.Title);
                        DropDownList_SiteListCollection.Items.Add(new ListItem(strTitle, strListId));
                    }
                }
            }
        }

        protected override void RegisterScript()
        {
            base.RegisterScript();
            // Nothing is emitted until the OK handler has set a script, and the key check keeps it
            // from being registered twice.
            if (!string.IsNullOrEmpty(this.scriptBlock) && !Page.ClientScript.IsStartupScriptRegistered(scriptKey))
            {
                Page.ClientScript.RegisterStartupScript(base.GetType(), scriptKey, this.scriptBlock,true);
            }
        }
        protected void btnOk_Click(object sender, EventArgs e)
        {
            // A dropdown with items always has a selection, so this closes with result 1 and the
            // braced list ID; an empty dropdown gives -1 and closes with result 0 and an empty
            // value.
            if (DropDownList_SiteListCollection.SelectedIndex >= 0)
            {
                scriptBlock = String.Format("SP.UI.ModalDialog.commonModalDialogClose(1, '{0}');", DropDownList_SiteListCollection.SelectedValue);
            }
            else
            {
                scriptBlock = "SP.UI.ModalDialog.commonModalDialogClose(0, '');";
            }
        }
    }
}
