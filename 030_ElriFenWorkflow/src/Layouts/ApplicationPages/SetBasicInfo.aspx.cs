/*
 * Page for entering a workflow's name and description. On load, when a workflowID is in the query
 * string, the draft version of that workflow fills the fields. Before rendering, the page passes
 * the ids, and whether the workflow is new, to client script.
 */
using System;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using ElriFen.SharePoint;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using Microsoft.SharePoint.Utilities;
using ElriFen.License;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public class SetBasicInfo : PageBase
    {
        private String workflowID;
        private String listID;
        private ConfigPageHelper helper;

        protected System.Web.UI.WebControls.Label lblName;
        protected System.Web.UI.WebControls.HiddenField txtOriginalName;
        protected InputFormTextBox txtName;
        protected System.Web.UI.HtmlControls.HtmlGenericControl txtNameRequired;
        protected System.Web.UI.HtmlControls.HtmlGenericControl txtWorkflowNameInvalid;
        protected System.Web.UI.HtmlControls.HtmlGenericControl txtWorkflowNameTooLong;
        protected System.Web.UI.WebControls.Label lblDescription;
        protected InputFormTextBox txtDescription;
        protected System.Web.UI.WebControls.Button btnOk;
        protected System.Web.UI.WebControls.Button btnCancel;

        protected void Page_Load(Object sender, EventArgs e)
        {
            helper = new ConfigPageHelper(this);

            workflowID = Request.QueryString["workflowID"];
            listID = Request.QueryString["listID"];

            // Without a workflowID the fields stay empty, and OnPreRender marks the workflow as
            // new.
            if (!String.IsNullOrEmpty(workflowID))
            {
                WorkflowRepository inst = new WorkflowRepository();
                global::ElriFen.Workflow.Model.Workflow wf = inst.GetWorkflow(workflowID, VersionType.Draft);
                txtDescription.Text = wf.Description;
                txtName.Text = wf.WorkflowName;
                // A copy of the loaded name is kept in a hidden field, so it returns with the form
                // next to any edited name.
                txtOriginalName.Value = txtName.Text;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Posts "true" when workflowID is missing or empty and "false" otherwise.
            // Boolean.ToString gives "True" or "False", hence the ToLower.
            ClientScript.RegisterHiddenField("NewWorkflow", String.IsNullOrEmpty(workflowID).ToString().ToLower());

            // Each id is encoded as a JavaScript string literal before it goes inside the quotes.
            // With workflowID 42 and no listID the script is workflowBaseInfo = { workflowID:'42',
            // listID: ''};.
            ClientScript.RegisterStartupScript(GetType(), "WorkflowBaseInfo", String.Format("workflowBaseInfo = {{ workflowID:'{0}', listID: '{1}'}};", (String.IsNullOrEmpty(workflowID) ? "" : SPHttpUtility.EcmaScriptStringLiteralEncode(workflowID)), (String.IsNullOrEmpty(listID) ? "" : SPHttpUtility.EcmaScriptStringLiteralEncode(listID))), true);

            base.OnPreRender(e);
        }
    }
}
