/*
 * Backs the dialog that configures a loop's condition and its maximum loop count. Each request
 * rebuilds picker groups of special values, workflow variables and list columns and feeds them to
 * a basic editor and an advanced expression editor. On first load a saved LoopParameter is
 * restored into the controls. Saving reads whichever editor the radio list selects, builds a
 * Condition, and stores it only when that editor validates. Prerender adds client script that
 * copies the basic expression into the advanced box, filters keys in the count box and toggles
 * that box with its checkbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ConditionEditor = ElriFen.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class LoopActivity : DialogPageBase
    {
        /// <summary>
        /// Keys looked up in the resource managers for the picker group titles and for the message
        /// shown when a tested condition is empty.
        /// </summary>
        private sealed class ResourceKey
        {
            public static readonly string ColumnTitle = "Control_ColumnPicker_ItemGroup_Column";
            public static readonly string VariableTitle = "Control_ColumnPicker_ItemGroup_WorkflowVariable";
            public static readonly string SpecialTitle = "Control_ColumnPicker_ItemGroup_Special";
            public static readonly string RequiredMessage = "Activity_Common_Label_ConditionNotConfig";
        }

        private ConfigPageHelper configPageHelper;
        private SPList list;
        /// <summary>
        /// Used when the count is first enabled for an unconfigured activity, as the fallback when
        /// the count text can't be parsed, and in the client blur handler.
        /// </summary>
        private static readonly int DefaultLoopCount = 100;
        protected void Page_Load(object sender, EventArgs e)
        {
            OkButton.UseSubmitBehavior = true;
            OkButton.OnClientClick = "return validBasicCondition();";
            configPageHelper = new ConfigPageHelper(this);

            // The field parser built in GetNodeParsersWihoutProperty reads this field, so it must
            // be set before any parser is made.
            list = SPContext.Current.Web.Lists.GetList(configPageHelper.ListID, true);

            this.BasicConditionEditor.Width = this.AdvancedControl.Width = new Unit(550, UnitType.Pixel);
            this.BasicConditionEditor.Height = this.AdvancedControl.Height = new Unit(380, UnitType.Pixel);

            // These groups are rebuilt on every request, not only the first: OnSave reads
            // BasicConditionEditor.DataSource for tags, so it must be filled on postbacks too.
            ConditionEditor.PickerItemGroup columnGroup = new global::ElriFen.SharePoint.WebControls.PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnTitle));

            ConditionEditor.PickerItemGroup variableGroup = new global::ElriFen.SharePoint.WebControls.PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle));

            ConditionEditor.PickerItemGroup specialGroup = new global::ElriFen.SharePoint.WebControls.PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SpecialTitle));

            this.AdvancedControl.List = SPContext.Current.Web.Lists.GetList(list.ID, true);

            ColumnHandler columnHandler = new ColumnHandler(this.AdvancedControl.List, null, new WorkflowKeyWords());
            SpecialColumnHandler specialHandler = new SpecialColumnHandler(this.AdvancedControl.List, null, new WorkflowKeyWords());
            specialGroup.AddRange(specialHandler.GetSpecialColumnList(new SpecialPickerItemFormater(new WorkflowKeyWords())));

            columnGroup.AddRange(columnHandler.GetColumnList());

            // The test handler is attached on every request, because event subscriptions are not
            // kept between postbacks.
            AdvancedControl.OnTestCondition += new AdvancedConditionEditor.TestCondition(AdvancedControl_OnTestCondition);
            variableGroup.AddRange(WorkflowUtility.GetWorkflowVariableList(this.configPageHelper.WorkflowID));

            this.AdvancedControl.EnableColumnGroup = true;
            AdvancedControl.DataSource.Add(specialGroup);
            AdvancedControl.DataSource.Add(variableGroup);
            AdvancedControl.DataSource.Add(columnGroup);
            AdvancedControl.DataBind();

            // The basic editor gets variables and columns but no special group, matching its
            // parsers, which also leave out the activation-properties parser.
            BasicConditionEditor.DataSource.Add(variableGroup);
            BasicConditionEditor.DataSource.Add(columnGroup);

            BasicConditionEditor.NodeParsers = GetNodeParsersWihoutProperty();


            // Saved settings are restored only on the first request, so values the user changed
            // are not overwritten on postback.
            if (!IsPostBack)
            {
                LoopParameter config = this.configPageHelper.GetActivityConfig<LoopParameter>();


                if (config != null)
                {
                    chbEnableMaxLoopCount.Checked = config.EnableMaxLoopCount;
                    txtMaxLoopCount.Text = config.MaxLoopCount.ToString();

                    // A config with no condition, not valid, count disabled and count 0 is treated
                    // as never configured. For example, a fresh activity shows the checkbox ticked
                    // with 100 instead of unticked with 0.
                    if (config.LoopCondition == null && !config.IsValid && !config.EnableMaxLoopCount && config.MaxLoopCount == 0)
                    {
                        chbEnableMaxLoopCount.Checked = true;
                        txtMaxLoopCount.Text = DefaultLoopCount.ToString();
                    }

                    // Index 1 selects the advanced editor and loads the stored expression. Every
                    // other case uses the basic editor and restores its CAML content when a
                    // condition exists.
                    if (config.LoopCondition != null && config.LoopCondition.Category == ConditionCategory.Advanced)
                    {
                        ConditionTypeRadioButtonList.SelectedIndex = 1;
                        AdvancedControl.Condition = config.LoopCondition.AdvancedContent;
                    }
                    else
                    {
                        ConditionTypeRadioButtonList.SelectedIndex = 0;
                        if (config.LoopCondition != null)
                            BasicConditionEditor.CAMLValue = config.LoopCondition.Content;

                    }
                }
                else
                {
                    ConditionTypeRadioButtonList.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Called by the advanced editor when the user tests an expression, and an empty expression
        /// fails at once with the localized required message. Otherwise the field and variable
        /// parsers are joined by an activation-properties parser built with null properties, so
        /// special values still parse. ConditionHandler.Test then sets the message and the result.
        /// </summary>
        private bool AdvancedControl_OnTestCondition(SPList list, string condition, out string message)
        {
            if (string.IsNullOrEmpty(condition))
            {
                message = ProjectGlobal.ResourceManager.UI.GetText(ResourceKey.RequiredMessage);
                return false;
            }
            ConditionHandler handler = new ConditionHandler();
            NodeParserCollection nodes = GetNodeParsersWihoutProperty();
            SPWorkflowActivationPropertiesHandler propertiesNode = new SPWorkflowActivationPropertiesHandler(null);
            propertiesNode.NodeFormater = new SpecialPickerItemFormater(new WorkflowKeyWords());
            nodes.Add(propertiesNode);
            return handler.Test(condition, out message, nodes);

        }

        /// <summary>
        /// Builds a new collection on each call: a field parser over this page's list and a
        /// variable parser loaded with the workflow's configured variables. Because each caller
        /// gets its own copy, the test handler can add a parser without affecting the basic editor.
        /// It relies on list and configPageHelper being set in Page_Load.
        /// </summary>
        private NodeParserCollection GetNodeParsersWihoutProperty()
        {
            NodeParserCollection nodes = new NodeParserCollection(this.Web);
            FieldNodeParser fieldNode = new FieldNodeParser(list, new ColumnPickerItemFormater("", new WorkflowKeyWords()));
            nodes.Add(fieldNode);

            ConditionWithWorkflowVariable variablesNode = new ConditionWithWorkflowVariable();
            variablesNode.Variables = this.configPageHelper.GetVariables();
            variablesNode.NodeFormater = new VariablesPickerItemFormater(new WorkflowKeyWords());
            nodes.Add(variablesNode);
            return nodes;
        }

        /// <summary>
        /// Any selected value other than "basic" is treated as the advanced editor.
        /// </summary>
        protected override void OnSave(object sender, EventArgs e)
        {
            base.OnSave(sender, e);
            ConditionEditor.Condition condition = new SharePoint.WebControls.Condition();
            ConditionTagReferenceAnalyzer analyzer = null;
            bool validated = false;

            if (ConditionTypeRadioButtonList.SelectedValue == "basic")
            {
                // For the basic editor both forms are stored: the expression text in
                // AdvancedContent and the CAML in Content, which is what Page_Load restores into
                // the editor. The runtime condition activity evaluates AdvancedContent, so it must
                // be set here as well.
                analyzer = new ConditionTagReferenceAnalyzer(this.BasicConditionEditor.AdvancedValue, BasicConditionEditor.DataSource);
                condition.Category = ConditionCategory.General;
                condition.AdvancedContent = BasicConditionEditor.AdvancedValue;
                condition.Content = BasicConditionEditor.CAMLValue;
                condition.PickerTags = BasicConditionEditor.DataSource.GetDataSourceListTags();
                condition.ReferenceTags = analyzer.GetInUsedReferenceTags();
                validated = BasicConditionEditor.Validate();

            }
            else
            {
                // The advanced category stores only AdvancedContent, which Page_Load reloads into
                // the advanced editor.
                analyzer = new ConditionTagReferenceAnalyzer(this.AdvancedControl.Condition, BasicConditionEditor.DataSource);
                condition.Category = ConditionCategory.Advanced;
                condition.AdvancedContent = AdvancedControl.Condition;
                condition.PickerTags = AdvancedControl.SourceListTags;
                condition.ReferenceTags = analyzer.GetInUsedReferenceTags();
                validated = AdvancedControl.Validate();

            }
            // When the selected editor fails validation nothing is saved and the dialog stays
            // open. Otherwise IsValid is always true in what is stored.
            if (validated)
            {
                configPageHelper.SaveActivityConfig<LoopParameter>(new LoopParameter()
                {
                    WorkflowId = this.configPageHelper.WorkflowID,
                    LoopCondition = condition,
                    IsValid = validated,
                    EnableMaxLoopCount = this.chbEnableMaxLoopCount.Checked,
                    MaxLoopCount = GetMaxLoopCount()
                });
                this.configPageHelper.CloseWindow();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Produces, for example, checkNullValue(this,100,'<checkbox client ID>'). The default
            // count fills placeholder 1 and the checkbox ID fills placeholder 0.
            txtMaxLoopCount.Attributes.Add("onblur", string.Format("checkNullValue(this,{1},'{0}')", this.chbEnableMaxLoopCount.ClientID, DefaultLoopCount.ToString()));


            Type type = this.GetType();
            string scriptKey = "rbtnType_AdvancedControl_checked";


            StringBuilder script = new StringBuilder();

            // Defines a client function that, when the basic editor's client object exists, copies
            // its getAdvancedExpression() result into the advanced editor's ConditionTextBox. If
            // that text box isn't found, the function body does nothing.
            script.Append("function rbtnType_AdvancedControl_Onchecked()");
            script.Append("{");
            script.Append("if (");
            script.Append(BasicConditionEditor.ClientID);
            script.Append(")");
            script.Append("{");
            var expressionTextBox = AdvancedControl.FindControl("ConditionTextBox") as TextBox;
            if (expressionTextBox != null)
            {
                script.Append("$('#");
                script.Append(expressionTextBox.ClientID);
                script.Append("').val(");
                script.Append(BasicConditionEditor.ClientID);
                script.Append(".getAdvancedExpression());");
            }
            script.Append("}");
            script.Append("}");

            script.Append("\r\n");
            // Binds a keypress filter to the count box. When jQuery reports an msie browser, only
            // key codes 48 to 57 (digits) pass. Elsewhere, backspace, tab, delete, arrow keys 37
            // to 40 and character codes 48 to 57 pass, and every other key is cancelled.
            script.Append(string.Format(@"$(""#{0}"").keypress(", txtMaxLoopCount.ClientID));


            script.Append("function checkNumber(event) {");

            script.Append("      if ($.browser.msie) { ");
            script.Append("         if (event.keyCode < 48 || event.keyCode > 57) {");
            script.Append("              event.preventDefault();");
            script.Append("          }");
            script.Append("      }");
            script.Append("      else {");
            script.Append("          if (event.keyCode != 8 && event.keyCode != 9 && event.keyCode != 46 &&event.keyCode != 37 && event.keyCode != 38 && event.keyCode != 39 && event.keyCode != 40 &&(event.charCode < 48 || event.charCode > 57)) {");
            script.Append("              event.preventDefault();");
            script.Append("          }");
            script.Append("      }");
            script.Append("   });");

            script.Append("\r\n");
            // checkChange enables the count box when the checkbox is ticked and disables it
            // otherwise. The same logic is bound to the checkbox's change event, and checkChange
            // runs once at load so the initial state matches.
            script.Append(@"    function checkChange() {");


            script.Append(string.Format(@"       var checkCtrl = document.getElementById(""{0}"");", chbEnableMaxLoopCount.ClientID));

            script.Append(string.Format(@"      var maxLoopInput = document.getElementById(""{0}"");", txtMaxLoopCount.ClientID));

            script.Append(@"      if (checkCtrl.checked) {");

            script.Append(@"         if (maxLoopInput.getAttribute('disabled'))");
            script.Append(@"            maxLoopInput.removeAttribute(""disabled"");");
            script.Append("    }");



            script.Append("   else {");

            script.Append(@"       maxLoopInput.setAttribute(""disabled"", ""disabled"");");
            script.Append("  }");
            script.Append("  }\r\n");


            script.Append(string.Format(@"$(""#{0}"").change(", chbEnableMaxLoopCount.ClientID));
            script.Append(@"    function checkChangeC() {");

            script.Append(string.Format(@"       var checkCtrl = document.getElementById(""{0}"");", chbEnableMaxLoopCount.ClientID));

            script.Append(string.Format(@"      var maxLoopInput = document.getElementById(""{0}"");", txtMaxLoopCount.ClientID));

            script.Append(@"      if (checkCtrl.checked) {");
            script.Append(@"         if (maxLoopInput.getAttribute('disabled'))");
            script.Append(@"            maxLoopInput.removeAttribute(""disabled"");");
            script.Append("    }");
            script.Append("   else {");

            script.Append(@"       maxLoopInput.setAttribute(""disabled"", ""disabled"");");
            script.Append("  }");
            script.Append("  }\r\n");
            script.Append(");");

            script.Append("\r\ncheckChange();");


            if (!Page.ClientScript.IsStartupScriptRegistered(scriptKey))
            {
                Page.ClientScript.RegisterStartupScript(GetType(), scriptKey, script.ToString(), true);
            }
        }

        /// <summary>
        /// Returns the typed count, or 100 when parsing throws. Example: "25" gives 25, while an
        /// empty box, "abc" or "3000000000" (beyond int range) gives 100. A leading minus sign
        /// parses, so "-5" gives -5.
        /// </summary>
        private int GetMaxLoopCount()
        {
            int maxCount = DefaultLoopCount;
            try
            {
                maxCount = int.Parse(txtMaxLoopCount.Text);
            }
            catch { }

            return maxCount;
        }
    }
}
