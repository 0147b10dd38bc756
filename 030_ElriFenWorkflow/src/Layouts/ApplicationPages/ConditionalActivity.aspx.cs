/*
 * Configuration dialog for a condition activity, offering a basic condition editor and an advanced
 * expression editor. Page_Load builds picker groups of list columns, workflow variables and
 * special values, gives all three to the advanced editor and the first two to the basic one, and
 * on the first request restores the saved ConditionParameter into the editor its category names.
 * OnSave builds a Condition from whichever editor the radio list selects, and saves it and closes
 * only when that editor validates. OnPreRender adds client script that copies the basic editor's
 * expression into the advanced text box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using System.Web.UI.WebControls;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Controls.Data;
using Microsoft.SharePoint.Administration;
using ElriFen.Workflow.Model.Activities;
using ElriFen.SharePoint.WebControls;
using ElriFen.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using WorkflowUtility = ElriFen.Workflow.Common.WorkflowUtility;



namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class ConditionalActivity : DialogPageBase
    {
        /// <summary>
        /// Gives access to the list id, workflow id, variables and saved activity config of this
        /// dialog; it is created in Page_Load, so the later handlers depend on Page_Load having
        /// run.
        /// </summary>
        private ConfigPageHelper configPageHelper;
        private SPList list;

        protected RadioButtonList rbtnType;
        protected BasicConditionEditor BasicConditionEditor;
        protected AdvancedConditionEditor AdvancedControl;

        private static string ActivityId = "8A794492-3DD1-4B47-9FFA-4932A5D56E19";

        private class ResourceKey
        {
            public static readonly string ColumnTitle = "Control_ColumnPicker_ItemGroup_Column";
            public static readonly string VariableTitle = "Control_ColumnPicker_ItemGroup_WorkflowVariable";
            public static readonly string SpecialTitle = "Control_ColumnPicker_ItemGroup_Special";
            public static readonly string RequriedMessage = "Activity_Common_Label_ConditionNotConfig";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            configPageHelper = new ConfigPageHelper(this);
            // The list whose columns the condition can test, found by the helper's list id.
            list = SPContext.Current.Web.Lists.GetList(configPageHelper.ListID, true);

            PickerItemGroup columnGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnTitle));
            PickerItemGroup variableGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle));
            PickerItemGroup specialGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SpecialTitle));

           

            AdvancedControl.List = SPContext.Current.Web.Lists.GetList(list.ID, true);
            // Column items and special-value items are both read from the list set on the advanced
            // editor, using the workflow keyword set.
            ColumnHandler columnHandler = new ColumnHandler(AdvancedControl.List, null, new WorkflowKeyWords());
            SpecialColumnHandler specialColumnHandler = new SpecialColumnHandler(AdvancedControl.List, null, new WorkflowKeyWords());

            specialGroup.AddRange(specialColumnHandler.GetSpecialColumnList(new SpecialPickerItemFormater(new WorkflowKeyWords())));
            columnGroup.AddRange(columnHandler.GetColumnList());
            // Variables come from the workflow being configured.
            variableGroup.AddRange(WorkflowUtility.GetWorkflowVariableList(configPageHelper.WorkflowID));

            PickerItemGroupCollection columnSelections = new PickerItemGroupCollection();
            columnSelections.Add(columnGroup);
            columnSelections.Add(variableGroup);
            columnSelections.Add(specialGroup);

            AdvancedControl.EnableColumnGroup = true;
            AdvancedControl.DataSource = columnSelections;
            AdvancedControl.DataBind();

            // The Test action of the advanced editor calls back into
            // AdvancedControl_OnTestCondition.
            AdvancedControl.OnTestCondition += new AdvancedConditionEditor.TestCondition(AdvancedControl_OnTestCondition);

            //资源加载
            BasicConditionEditor.DataSource.Add(variableGroup);
            // The order differs from the advanced editor: variables come before columns, and the
            // special group is left out.
            BasicConditionEditor.DataSource.Add(columnGroup);

            // The basic editor uses the same kind of parser set as the test handler, built for
            // this list.
            BasicConditionEditor.NodeParsers = GetNodeParsers(list);

            //设置“确定”按钮为submit类型
            OkButton.UseSubmitBehavior = true;
            // The client function validBasicCondition decides whether the submit goes ahead; a
            // false result stops the postback.
            OkButton.OnClientClick = "return validBasicCondition();";


            // The saved config is restored only on the first request, so postbacks keep the user's
            // edits. An advanced category selects index 1 and loads the expression text; any other
            // category, or no saved condition, selects index 0, and basic content is loaded as
            // CAML.
            if (!this.IsPostBack)
            {
                ConditionParameter condition = configPageHelper.GetActivityConfig<ConditionParameter>();

                if (condition != null && condition.Condition != null)
                {
                    if (condition.Condition.Category == ConditionCategory.Advance)
                    {
                        rbtnType.SelectedIndex = 1;
                        AdvancedControl.Condition = condition.Condition.AdvancedContent;
                    }
                    else
                    {
                        rbtnType.SelectedIndex = 0;
                        BasicConditionEditor.CAMLValue = condition.Condition.Content;
                    }
                }
                else
                {
                    rbtnType.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Empty input fails with the resource text under RequriedMessage without any parsing;
        /// otherwise ConditionHandler tests the text with parsers built for the given list and
        /// returns its verdict and message.
        /// </summary>
        private bool AdvancedControl_OnTestCondition(SPList list, string condition, out string message)
        {
            if (string.IsNullOrEmpty(condition))
            {
                message = ProjectGlobal.ResourceManager.UI.GetText(ResourceKey.RequriedMessage);
                return false;
            }

            ConditionHandler handler = new ConditionHandler();
            NodeParserCollection parsers = GetNodeParsers(list);
            return handler.Test(condition, out message, parsers);
        }

        /// <summary>
        /// Three parsers are added in a fixed order: list fields, workflow variables taken from the
        /// helper, and workflow activation properties; each gets a formatter for its own kind of
        /// item built on the workflow keyword set.
        /// </summary>
        private NodeParserCollection GetNodeParsers(SPList list)
        {
            NodeParserCollection parsers = new NodeParserCollection(Web);
            FieldNodeParser fieldNodeParser = new FieldNodeParser(list, new ColumnPickerItemFormater("", new WorkflowKeyWords()));
            parsers.Add(fieldNodeParser);

            ConditionWithWorkflowVariable variableNodeParser = new ConditionWithWorkflowVariable()
            {
                Variables = configPageHelper.GetVariables()
            };
            variableNodeParser.NodeFormater = new VariablesPickerItemFormater(new WorkflowKeyWords());
            parsers.Add(variableNodeParser);

            SPWorkflowActivationPropertiesHandler handler = new SPWorkflowActivationPropertiesHandler(null);
            handler.NodeFormater = new SpecialPickerItemFormater(new WorkflowKeyWords());
            parsers.Add(handler);

            return parsers;
        }

        /// <summary>
        /// base.OnSave runs first. Both branches record the editor's expression, its picker tags
        /// and the tags the expression actually uses, and only the basic branch also keeps the CAML
        /// form. In both branches references are analysed against the basic editor's data source,
        /// which holds the variable and column groups.
        /// </summary>
        protected override void OnSave(object sender, EventArgs e)
        {
            base.OnSave(sender, e);

            Condition condition = null;
            ConditionParameter activityConfig = null;

            ConditionTagReferenceAnalyzer analyzer;

            if (rbtnType.SelectedValue == "basic")
            {
                analyzer = new ConditionTagReferenceAnalyzer(BasicConditionEditor.AdvancedValue, BasicConditionEditor.DataSource);

                condition = new Condition()
                {
                    Category = ConditionCategory.Basic,
                    AdvancedContent = BasicConditionEditor.AdvancedValue,
                    Content = BasicConditionEditor.CAMLValue,
                    PickerTags = BasicConditionEditor.DataSource.GetDataSourceListTags(),
                    ReferenceTags = analyzer.GetInUsedReferenceTags()
                };

                activityConfig = new ConditionParameter()
                {
                    WorkflowId = configPageHelper.WorkflowID,
                    Condition = condition,
                    IsValid = BasicConditionEditor.Validate()
                };
                
            }
            else
            {
                analyzer = new ConditionTagReferenceAnalyzer(AdvancedControl.Condition, BasicConditionEditor.DataSource);

                condition = new Condition()
                {
                    Category = ConditionCategory.Advance,
                    AdvancedContent = AdvancedControl.Condition,
                    PickerTags = AdvancedControl.SourceListTags,
                    ReferenceTags = analyzer.GetInUsedReferenceTags()
                };

                activityConfig = new ConditionParameter()
                {
                    WorkflowId = configPageHelper.WorkflowID,
                    Condition = condition,
                    IsValid = AdvancedControl.Validate()
                };
            }

            // An invalid condition is neither saved nor closed, so the dialog stays open for
            // correction.
            if (activityConfig.IsValid)
            {
                configPageHelper.SaveActivityConfig<ConditionParameter>(activityConfig);
                configPageHelper.CloseWindow();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Builds the client function rbtnType_AdvancedControl_Onchecked: when the basic
            // editor's client object exists, the advanced editor's ConditionTextBox gets the
            // result of its getAdvancedExpression(), carrying the basic condition over into the
            // advanced text.
            Control basicEditor = this.BasicConditionEditor;
            Control advancedEditor = this.AdvancedControl;

            string key = "rbtnType_AdvancedControl_checked";
            StringBuilder script = new StringBuilder();

            script.Append("function rbtnType_AdvancedControl_Onchecked()");
            script.Append("{");
            script.Append("if (");
            script.Append(basicEditor.ClientID);
            script.Append(")");
            script.Append("{");

            TextBox conditionTextbox = advancedEditor.FindControl("ConditionTextBox") as TextBox;
            // Without that text box the function is still written, but its if block is empty.
            if (conditionTextbox != null)
            {
                script.Append("$('#");
                script.Append(conditionTextbox.ClientID);
                script.Append("').val(");
                script.Append(basicEditor.ClientID);
                script.Append(".getAdvancedExpression());");
            }

            script.Append("}");
            script.Append("}");

            // Registered only once per page under the key; the final true wraps the code in script
            // tags.
            if (!Page.ClientScript.IsStartupScriptRegistered(key))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), key, script.ToString(), true);
            }
        }
    }
}
