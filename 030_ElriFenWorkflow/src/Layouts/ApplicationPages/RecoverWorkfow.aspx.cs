/*
 * Shows a hint naming who last changed a workflow and when. It reads the workflow's config items
 * from the repository by the workflowID in the query string.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.SharePoint;
using ElriFen.Workflow.Designer;
using Microsoft.SharePoint;
using System.Web.UI.WebControls.WebParts;
using ElriFen.Workflow.Common;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class RecoverWorkfow : PageBase
    {
        private sealed class ResourceKey
        {
            public static readonly string Hint = "RecoverWorkflow_Label_Hint";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            ConfigPageHelper helper = new ConfigPageHelper(this);
            WorkflowRepository repository = new WorkflowRepository();
            List<Model.WorkflowConfigItem> configs = repository.GetWorkflowConfigItems(Request["workflowID"]);
            string operateUserDisplayName;
            string operateTime;
            // When the first item is a draft, its editor and time are shown; otherwise the second
            // item is used, so the list must then hold at least two items. The hint text takes the
            // user as placeholder 0 and the time as placeholder 1.
            if (configs[0].Version == VersionType.Draft.ToString())
            {
                operateUserDisplayName = configs[0].ModifiedBy;
                operateTime = configs[0].Modified;
            }
            else
            {
                operateUserDisplayName = configs[1].ModifiedBy;
                operateTime = configs[1].Modified;
            }
            lblHit.Text = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Hint), operateUserDisplayName, operateTime);
        }
    }
}
