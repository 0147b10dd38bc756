/*
 * Lists a workflow's variables in a repeater and fills each row's type label with a localized type
 * name. The variables come from the config page helper, and binding runs on every request,
 * postbacks included. The workflow and list IDs are also written into client script as global
 * variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.WebControls;
using SPBWC = ElriFen.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ElriFen.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Designer;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class VariablesSettings : PageBase
    {
        /// <summary>
        /// Resource keys for the type display names; Choice and Lookup have no key.
        /// </summary>
        private sealed class ResourceKey
        {
            public static readonly string SingleLineOfText = "AddVariable_RadioButton_SingleLineOfText";
            public static readonly string Integer = "AddVariable_RadioButton_Integer";
            public static readonly string PersonOrGroup = "AddVariable_RadioButton_PersonOrGroup";
            public static readonly string Number = "AddVariable_RadioButton_Number";
            public static readonly string DateAndTime = "AddVariable_RadioButton_DateAndTime";
            public static readonly string ListItemID = "AddVariable_RadioButton_ListItemID";
            public static readonly string Boolean = "AddVariable_RadioButton_Boolean";
            public static readonly string MultipleLineOfText = "AddVariable_RadioButton_MultipleLineOfText";
        }

        private ConfigPageHelper helper;



        protected void Page_Load(object sender, EventArgs e)
        {
            helper = new ConfigPageHelper(this);
            VariableDataBind();
        }

        protected void VariableDataBind()
        {
            List<Variable> datasource = helper.GetVariables();

            // The ItemDataBound handler must be attached before DataBind, since rows are created
            // and bound during that call.
            VariablesRepeater.DataSource = datasource;
            VariablesRepeater.ItemDataBound += new RepeaterItemEventHandler(VariablesRepeater_ItemDataBound);
            VariablesRepeater.DataBind();
        }

        private void VariablesRepeater_ItemDataBound(Object sender, RepeaterItemEventArgs e)
        {

            // Only data rows carry a Variable, so header, footer and separator rows are skipped.
            // The row template must contain a Label with ID lblVariableType.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Variable item = e.Item.DataItem as Variable;
                Label lblVariableType = e.Item.FindControl("lblVariableType") as Label;
                lblVariableType.Text = GetVariableTypeDisplayName(item.VariableType);

            }
        }

        /// <summary>
        /// Maps a variable type to its localized display name. Choice, Lookup and any unlisted type
        /// return an empty string, so such rows show a blank type label.
        /// </summary>
        protected string GetVariableTypeDisplayName(VariableType variableType)
        {
            switch (variableType)
            {
                case VariableType.SingleLineOfText:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SingleLineOfText);
                case VariableType.MultipleLineOfText:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.MultipleLineOfText);
                case VariableType.Choice:
                    return string.Empty;
                case VariableType.Number:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Number);
                case VariableType.DateAndTime:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.DateAndTime);
                case VariableType.Boolean:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Boolean);
                case VariableType.PersonOrGroup:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.PersonOrGroup);
                case VariableType.Integer:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Integer);
                case VariableType.Lookup:
                    return string.Empty;
                case VariableType.ListItemId:
                    return ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ListItemID);
                default:
                    return string.Empty;
            }
        }
        protected override void RegisterScript()
        {
            base.RegisterScript();


            // Emits, for example, var workflowID='<id>'; var listID='<id>';. It reads helper,
            // which Page_Load assigns, so it relies on running after Page_Load.
            Page.ClientScript.RegisterClientScriptBlock(
               GetType(), "RegisteID",
               string.Format("var workflowID='{0}'; var listID='{1}';", this.helper.WorkflowID, this.helper.ListID), true);
        }
    }
}
