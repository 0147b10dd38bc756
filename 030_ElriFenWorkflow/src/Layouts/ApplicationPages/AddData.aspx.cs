/*
 * Code-behind for a dialog that adds a workflow data item. It offers nine SharePoint field types
 * as radio buttons and lists the workflow's variables in a drop-down. It also emits those
 * variables with their field types as the g_variables script array. Page_Load creates the helper
 * and wires the variable picker on every request but binds the lists only on the first. When the
 * picker raises RecoverAndUpdatePageData, the radios are rebuilt with their selection kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ElriFen.Workflow.Common;
using Microsoft.SharePoint;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class AddData : ChildDialogPageBase
    {
        private ConfigPageHelper helper;

        private class ResourceKey
        {
            public static readonly string DefaultVariableSelection = "AddData_DropdownList_DefaultVariableSelection";

        }

        protected void Page_Load(object sender, EventArgs e)
        {
            helper = new ConfigPageHelper(this);
            VariablePickerControl.WorkflowID = Request.QueryString["WorkflowID"];
            VariablePickerControl.RecoverAndUpdatePageData += new EventHandler(VariableManager_RecoverAndUpdatePageData);
            this.OkButton.UseSubmitBehavior = true;
            // The client handler returns false, so clicking OK runs closePage in the browser
            // instead of posting the form.
            base.OkButton.OnClientClick = "closePage(); return false;";
            // Binding only on the first request keeps the posted choice, because
            // BindVariableRadios always resets the selection to the first item.
            if (!IsPostBack)
            {
                BindVariableRadios();
                BindVariables();
            }
        }

        private void VariableManager_RecoverAndUpdatePageData(object sender, EventArgs e)
        {
            // BindVariableRadios resets the selection to index 0, so the current value is read
            // first and restored afterwards; if that value is no longer offered, the first type
            // stays selected.
            string selectedItem = DataTypeRadios.SelectedValue;
            BindVariableRadios();
            ListItem item = DataTypeRadios.Items.FindByValue(selectedItem);
            if (item != null)
            {
                DataTypeRadios.ClearSelection();
                item.Selected = true;
            }
        }

        private void BindVariableRadios()
        {
            DataTypeRadios.Items.Clear();
            // Each item shows the web's display name for the type and keeps the enum name, such as
            // "Note", as its value, the same form used for the variable option values and
            // g_variables.
            DataTypeRadios.Items.Add(new ListItem(this.GetFieldTypeText(SPFieldType.Text), SPFieldType.Text.ToString()));
            DataTypeRadios.Items.Add(new ListItem(this.GetFieldTypeText(SPFieldType.Note), SPFieldType.Note.ToString()));
            DataTypeRadios.Items.Add(new ListItem(this.GetFieldTypeText(SPFieldType.Choice), SPFieldType.Choice.ToString()));
            DataTypeRadios.Items.Add(new ListItem(this.GetFieldTypeText(SPFieldType.Integer), SPFieldType.Integer.ToString()));
            DataTypeRadios.Items.Add(new ListItem(this.GetFieldTypeText(SPFieldType.Number), SPFieldType.Number.ToString()));
            DataTypeRadios.Items.Add(new ListItem(this.GetFieldTypeText(SPFieldType.Currency), SPFieldType.Currency.ToString()));
            DataTypeRadios.Items.Add(new ListItem(this.GetFieldTypeText(SPFieldType.DateTime), SPFieldType.DateTime.ToString()));
            DataTypeRadios.Items.Add(new ListItem(this.GetFieldTypeText(SPFieldType.Boolean), SPFieldType.Boolean.ToString()));
            DataTypeRadios.Items.Add(new ListItem(GetFieldTypeText(SPFieldType.User), SPFieldType.User.ToString()));

            DataTypeRadios.SelectedIndex = 0;
            for (var i = 0; i < DataTypeRadios.Items.Count; i++)
            {
                (DataTypeRadios.Items[i]).Attributes.Add("onclick", "filterVariables(this)");
            }
        }

        private string GetFieldTypeText(SPFieldType type)
        {
            return this.Web.FieldTypeDefinitionCollection[type.ToString()].TypeDisplayName;
        }

        private void BindVariables()
        {
            this.DDLVariables.Items.Clear();
            List<Variable> variables = helper.GetVariables();
            ListItem defaultItem = new ListItem(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.DefaultVariableSelection));
            this.DDLVariables.Items.Add(defaultItem);
            foreach (Variable variable in variables)
            {
                // The option value is the variable's mapped SPFieldType name, not the variable
                // itself, so two variables of one type share a value; the placeholder added before
                // the loop has no value set, so its Value reads as its text.
                defaultItem = new ListItem(variable.Name, WorkflowUtility.GetSPFieldTypeByVariableType(variable.VariableType).ToString());
                this.DDLVariables.Items.Add(defaultItem);
            }
        }

        protected override void RegisterScript()
        {
            base.RegisterScript();
            // Passing true makes ClientScript wrap the line in script tags; the array is rebuilt
            // from the helper on every request.
            string scriptContent = string.Format("var g_variables = {0};", MakeVariableJson());
            ClientScript.RegisterStartupScript(GetType(), "RegisterVariableType", scriptContent, true);
        }

        private string MakeVariableJson()
        {
            StringBuilder json = new StringBuilder("[");
            List<Variable> variables = helper.GetVariables();
            for (int i = 0; i < variables.Count; i++)
            {
                Variable variable = variables[i];
                if (i > 0)
                {
                    json.Append(", ");
                }
                // Entries after the first are preceded by ", ", so two variables give [{...},
                // {...}] and none give [].
                json.AppendFormat(@"{{""variableName"": ""{0}"", ""variableTypeValue"": ""{1}""}}", EncodeJsString(variable.Name), EncodeJsString(WorkflowUtility.GetSPFieldTypeByVariableType(variable.VariableType).ToString()));
            }
            json.Append("]");
            return json.ToString();
        }

        private static string EncodeJsString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            StringBuilder encoded = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
                {
                    encoded.Append(c);
                }
                else
                {
                    encoded.AppendFormat("\\u{0:x4}", (int)c);
                }
            }
            return encoded.ToString();
        }

    }
}
