/*
 * Code-behind for a settings page showing how a workflow starts and which task list it uses.
 * Page_Load fills the task list drop-down on the first request only. On every load, postbacks
 * included, it then takes the workflow id from a ConfigPageHelper. When that id is present, it
 * loads the draft version of the workflow and copies the draft's three start flags and task list
 * id into the controls.
 */
using System;
using System.Collections.Generic;
using ElriFen.SharePoint;
using Microsoft.SharePoint;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class StartOption : PageBase
    {
        private string workflowID;
        public string StartOptionRex { get; set; }
        private ConfigPageHelper helper;        

        protected System.Web.UI.WebControls.Label StartOptions;
        protected System.Web.UI.WebControls.CheckBox chkStartmanullay;
        protected System.Web.UI.WebControls.CheckBox chkStartOnCreated;
        protected System.Web.UI.WebControls.CheckBox chkStartOnModified;
        protected System.Web.UI.WebControls.Label TaskList;
        protected System.Web.UI.WebControls.DropDownList listboxTaskList;
        protected System.Web.UI.WebControls.Button btnOk;
        protected System.Web.UI.WebControls.Button btnCancel;
        protected Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral1;

        protected void Page_Load(object sender, EventArgs e)
        {
            helper = new ConfigPageHelper(this);

            if (!IsPostBack)
            {   
                List<SPList> tasklists= WorkflowTaskList.GetAllTaskLists(Web);
                foreach (SPList list in tasklists)
                {
                    // Item values are list GUIDs in the braced "B" format, so a stored TaskListID
                    // must use that same format to match an item.
                    listboxTaskList.Items.Add(new System.Web.UI.WebControls.ListItem(list.Title,list.ID.ToString("B")));
                }
            }
            workflowID = helper.WorkflowID;

            if (!string.IsNullOrEmpty(workflowID))
            {
                var rep = new WorkflowRepository();
                Model.Workflow currentWorkflow=rep.GetWorkflow(workflowID, VersionType.Draft);                    
                this.chkStartmanullay.Checked = currentWorkflow.StartManully;
                this.chkStartOnCreated.Checked = currentWorkflow.StartOnCreated;
                this.chkStartOnModified.Checked = currentWorkflow.StartOnModified;
                // DropDownList throws when SelectedValue names no existing item, so the draft's
                // TaskListID has to be one of the listed values.
                this.listboxTaskList.SelectedValue = currentWorkflow.TaskListID;
            }
        }
    }
}
