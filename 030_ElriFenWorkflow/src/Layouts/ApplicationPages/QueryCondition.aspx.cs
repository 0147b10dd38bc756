/*
 * Code-behind of a dialog page that edits a match condition. The user picks a match type and
 * writes either a basic condition or an advanced expression. These can refer to columns of the
 * current list, workflow variables, special values, the list selected earlier and an optional list
 * picked in the dialog. Page_Load builds each editor's picker groups and parsers, then either
 * loads a condition posted back as JSON or clears both editors when the list changes. On OK, the
 * control state is gathered into a QueryCondition, validated, serialized to JSON and returned
 * through the helper before the window closes. View state keeps the basic editor's list tags
 * between postbacks.
 */
using System;
using System.Text;

using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using Microsoft.SharePoint.Utilities;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;
using ElriFen.SharePoint;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Script.Serialization;
using ElriFen.Workflow;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Controls;
using Microsoft.SharePoint.Workflow;
using ElriFen.Workflow.Model;
using Condition = ElriFen.SharePoint.WebControls.Condition;
using ConditionCategory = ElriFen.SharePoint.WebControls.ConditionCategory;
using WorkflowUtility = ElriFen.Workflow.Common.WorkflowUtility;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public partial class MatchCondition : global::ElriFen.SharePoint.PageBase
    {
        /// <summary>
        /// Event target of a client postback that signals a changed list; Page_Load then empties
        /// both editors.
        /// </summary>
        public static readonly string CHANGELISTEVT = "__changematchconditionlist__";
        /// <summary>
        /// Event target of a postback that carries a saved condition in the _returnValue form
        /// field, which Page_Load loads into the controls.
        /// </summary>
        public static readonly string LOADCONDITION = "__loadcondition__";
        /// <summary>
        /// Created in Page_Load, so List, the variable groups and RegisterScript must not run
        /// before that.
        /// </summary>
        private ConfigPageHelper helper;

        protected Label LbMatchType;
        protected DropDownList DDLMatchType;
        protected Label LbOtherListTitle;
        protected Literal ConditionSelTitle;
        /// <summary>
        /// The client fills these hidden fields with the web and list ids of the list picked in the
        /// dialog; NextWebId and NextListId read them from the posted form.
        /// </summary>
        protected HiddenField returnWebId;
        protected HiddenField returnListId;
        protected Label LbDescription;
        protected Label LbConditionCategory;
        /// <summary>
        /// Holds "true" once a LOADCONDITION postback has happened; see SetDataLoad.
        /// </summary>
        protected HiddenField HFDataLoaded;
        /// <summary>
        /// OnInit gives the items the values "basic" and "advanced", and a loaded condition selects
        /// index 0 or 1 to match.
        /// </summary>
        protected RadioButtonList RBLCategory;
        protected BasicConditionEditor BasicConditionEditor;
        protected AdvancedConditionEditor AdvancedControl;
        protected Button btnOk;
        protected Button btnCancel;

        private class ResourceKey
        {
            public static readonly string ColumnTitle = "Control_ColumnPicker_ItemGroup_Column";
            public static readonly string VariableTitle = "Control_ColumnPicker_ItemGroup_WorkflowVariable";
            public static readonly string SpecialTitle = "Control_ColumnPicker_ItemGroup_Special";
            public static readonly string NullListText = "Activity_QueryData_Label_NullListText";
            public static readonly string RequiredMessage = "MatchCondition_Label_ConditionError";
            public static readonly string WithAnotherList = "MatchCondition_WithAnotherList";
        }

        /// <summary>
        /// Looks the list up by the helper's id on every access, so it fails if read before the
        /// helper exists.
        /// </summary>
        private SPList List { get { return Web.Lists[helper.ListID]; } }

        /// <summary>
        /// The earlier selected web and list come from the query string; a missing value becomes
        /// the empty string.
        /// </summary>
        private string PreviousWebId { get { return string.IsNullOrEmpty(Request.QueryString["selectedWeb"]) ? string.Empty : Request.QueryString["selectedWeb"]; } }

        private string PreviousListId { get { return string.IsNullOrEmpty(Request.QueryString["selectedList"]) ? string.Empty : Request.QueryString["selectedList"]; } }

        private SPList previousList = null;
        /// <summary>
        /// Opens the web named by selectedWeb and caches the list named by selectedList for the
        /// rest of the request. It returns null when either id is missing, and an id that is not a
        /// GUID makes new Guid throw.
        /// </summary>
        public SPList PreviousList
        {
            get
            {
                if (previousList == null && !string.IsNullOrEmpty(PreviousWebId) && !string.IsNullOrEmpty(PreviousListId))
                {
                    using (SPWeb web = SPContext.Current.Site.OpenWeb(new Guid(PreviousWebId)))
                    {
                        previousList = web.Lists[new Guid(PreviousListId)];
                    }

                }
                return previousList;
            }
        }

        /// <summary>
        /// The client may post the literal text "null" into the hidden field, which counts as no
        /// value.
        /// </summary>
        private string NextWebId { get { return (string.IsNullOrEmpty(Request.Form[returnWebId.UniqueID]) || Request.Form[returnWebId.UniqueID] == "null") ? string.Empty : Request.Form[returnWebId.UniqueID]; } }

        private string NextListId { get { return (string.IsNullOrEmpty(Request.Form[returnListId.UniqueID]) || Request.Form[returnListId.UniqueID] == "null") ? string.Empty : Request.Form[returnListId.UniqueID]; } }

        private SPList nextList = null;

        /// <summary>
        /// Opens the web again on each read while both ids are present. The field keeps the last
        /// list found and stays null until a list has been picked.
        /// </summary>
        public SPList NextList
        {
            get
            {
                if (!string.IsNullOrEmpty(NextWebId) && !string.IsNullOrEmpty(NextListId))
                {
                    using (SPWeb web = SPContext.Current.Site.OpenWeb(new Guid(NextWebId)))
                    {
                        nextList = web.Lists[new Guid(NextListId)];
                    }
                }

                return nextList;
            }
        }

        private ColumnPickerListTagCollection tagCollection = null;

        /// <summary>
        /// The setter writes only to view state and does not refresh the cached field, so reads see
        /// whatever view state held at the first read in the request.
        /// </summary>
        private ColumnPickerListTagCollection TagCollection
        {
            get
            {
                if (tagCollection == null)
                {
                    tagCollection = (ColumnPickerListTagCollection)ViewState["ConditionTagCollection"];
                }

                return tagCollection;
            }
            set { ViewState["ConditionTagCollection"] = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            BindConditionCategory();

            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The helper has to exist before anything touches List or the workflow id, so it is
            // built first.
            helper = new ConfigPageHelper(this);

            // With a known earlier list, both match type entries show its title, and the second
            // adds the localized "with another list" text.
            if (PreviousList != null)
            {
                DDLMatchType.Items[0].Text = PreviousList.Title;
                DDLMatchType.Items[1].Text = string.Format("{0} {1}", previousList.Title, ProjectGlobal.ResourceManager.UI.GetText(ResourceKey.WithAnotherList));
            }

            // Any exception from binding is discarded. Because the advanced editor is bound first,
            // a failure there also skips binding the basic editor.
            try
            {
                BindAdvancedCondition();
                BindBasicCondtion();
            }
            catch
            {
            }

            if (Page.Request.Form["__EVENTTARGET"] == LOADCONDITION)
            {
                // A trailing comma is trimmed before parsing, e.g. "{...}," becomes "{...}".
                String json = Request.Form["_returnValue"].TrimEnd(',');

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                QueryCondition queryCondition = serializer.Deserialize<QueryCondition>(json);
                DDLMatchType.Text = queryCondition.MatchType;
                // The condition arrives as a serialized string in ConditionStr and is rebuilt
                // through SerializeUtil before its category is read.
                queryCondition.Condition = (Condition)SerializeUtil.Deserialize(typeof(Condition), queryCondition.ConditionStr);

                // A basic condition restores its CAML text; any other category restores the
                // advanced expression.
                if (queryCondition.Condition.Category == ConditionCategory.Basic)
                {
                    RBLCategory.SelectedIndex = 0;
                    BasicConditionEditor.CAMLValue = queryCondition.Condition.Content;
                }
                else
                {
                    RBLCategory.SelectedIndex = 1;
                    AdvancedControl.Condition = queryCondition.Condition.AdvancedContent;
                }
            }
            else if (Page.Request.Form["__EVENTTARGET"] == CHANGELISTEVT)
            {
                // Switching lists drops any condition typed against the old columns.
                BasicConditionEditor.CAMLValue = "";
                AdvancedControl.Condition = "";
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            SetListName();

            // Runs after the postback events, so the flag reflects this request's event target.
            SetDataLoad();

            base.OnPreRender(e);
        }

        #region BindData

        /// <summary>
        /// These values are the strings that TryGetData and SetData compare RBLCategory.Text
        /// against.
        /// </summary>
        private void BindConditionCategory()
        {
            RBLCategory.Items[0].Value = "basic";
            RBLCategory.Items[1].Value = "advanced";
        }

        /// <summary>
        /// sort is the group's order value in the picker; the columns come from the current list
        /// through ColumnHandler.
        /// </summary>
        private PickerItemGroup GetCurrentColumnGroup(int sort)
        {
            PickerItemGroup result = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnTitle), sort);
            result.AddRange(new ColumnHandler(List, null, new WorkflowKeyWords()).GetColumnList());
            return result;
        }

        /// <summary>
        /// The list title is the formatter prefix, which sets these items apart from current-list
        /// columns, which use an empty prefix in the parsers.
        /// </summary>
        private PickerItemGroup GetExternalColumnGroup(SPList list, string groupTitle, int sort)
        {
            PickerItemGroup result = new PickerItemGroup(groupTitle, sort);

            ColumnHandler handler = new ColumnHandler(list, null);
            ColumnPickerItemFormater formater = new ColumnPickerItemFormater(list.Title, new WorkflowKeyWords());

            result.AddRange(handler.GetColumnList(formater));

            return result;
        }

        /// <summary>
        /// Lists the variables of the workflow whose id the helper supplies.
        /// </summary>
        private PickerItemGroup GetVariableGroup(int sort)
        {
            PickerItemGroup result = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle), sort);
            result.AddRange(WorkflowUtility.GetWorkflowVariableList(helper.WorkflowID));

            return result;
        }

        /// <summary>
        /// Builds special values for the current list with the special formatter; only the advanced
        /// editor is given this group.
        /// </summary>
        private PickerItemGroup GetSpecialGroup(int sort)
        {
            PickerItemGroup result = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SpecialTitle), sort);

            SpecialColumnHandler handler = new SpecialColumnHandler(List, null, new WorkflowKeyWords());
            SpecialPickerItemFormater formater = new SpecialPickerItemFormater(new WorkflowKeyWords());

            result.AddRange(handler.GetSpecialColumnList(formater));

            return result;
        }

        /// <summary>
        /// Adds parsers in a fixed order: workflow variables, current-list fields with an empty
        /// prefix, then one field parser for each tag in TagCollection, using that tag's prefix and
        /// its list opened through GetListFromListTag.
        /// </summary>
        private NodeParserCollection GetParsersWithoutSpecial(ColumnPickerListTagCollection tagCollection)
        {
            NodeParserCollection result = new NodeParserCollection(this.Web);

            ConditionWithWorkflowVariable parserVariables = new ConditionWithWorkflowVariable()
            {
                Variables = helper.GetVariables()
            };
            parserVariables.NodeFormater = new VariablesPickerItemFormater(new WorkflowKeyWords());
            result.Add(parserVariables);

            FieldNodeParser parserCurrentList = new FieldNodeParser(List, new ColumnPickerItemFormater("", new WorkflowKeyWords()));
            result.Add(parserCurrentList);

            foreach (ColumnPickerListTag tag in TagCollection)
            {
                SPList list = GetListFromListTag(tag);
                FieldNodeParser parser = new FieldNodeParser(list, new ColumnPickerItemFormater(tag.Prefix, new WorkflowKeyWords()));

                result.Add(parser);
            }

            return result;
        }

        /// <summary>
        /// Same parsers plus, added last, an activation-properties handler with the special
        /// formatter, so advanced conditions that reference special values can be tested.
        /// </summary>
        private NodeParserCollection GetParsersWithSpecial(ColumnPickerListTagCollection tagCollection)
        {
            NodeParserCollection result = GetParsersWithoutSpecial(tagCollection);

            SPWorkflowActivationPropertiesHandler specialParser = new SPWorkflowActivationPropertiesHandler(null);
            specialParser.NodeFormater = new SpecialPickerItemFormater(new WorkflowKeyWords());
            result.Add(specialParser);

            return result;
        }

        /// <summary>
        /// Opens the tag's site and web by their GUIDs just long enough to fetch the list by id.
        /// </summary>
        private SPList GetListFromListTag(ColumnPickerListTag tag)
        {
            SPList result = null;
            using (SPSite site = new SPSite(new Guid(tag.SiteID)))
            {
                using (SPWeb web = site.OpenWeb(new Guid(tag.WebID)))
                {
                    result = web.Lists[new Guid(tag.ListID)];
                }
            }

            return result;
        }

        /// <summary>
        /// Order values are 0 for special values, 1 for variables, 2 for the current list, 3 for
        /// the earlier list (flagged as the query group) and 4 for the dialog-picked list when one
        /// exists. The test handler is attached before DataBind.
        /// </summary>
        private void BindAdvancedCondition()
        {
            AdvancedControl.List = List;
            AdvancedControl.EnableColumnGroup = true;
            AdvancedControl.DataSource.Add(GetSpecialGroup(0));

            AdvancedControl.DataSource.Add(GetVariableGroup(1));
            AdvancedControl.DataSource.Add(GetCurrentColumnGroup(2));
            PickerItemGroup query = GetExternalColumnGroup(PreviousList, PreviousList.Title, 3);
            query.IsQuery = true;
            AdvancedControl.DataSource.Add(query);

            if (NextList != null)
            {
                // External Column
                AdvancedControl.DataSource.Add(GetExternalColumnGroup(NextList, NextList.Title, 4));
            }
            AdvancedControl.OnTestCondition += new AdvancedConditionEditor.TestCondition(AdvancedControl_OnTestCondition);
            AdvancedControl.DataBind();
        }

        /// <summary>
        /// Empty input fails at once with the localized required message. Otherwise
        /// ConditionHandler.Test parses the expression with every parser, special ones included,
        /// and supplies the message itself.
        /// </summary>
        private bool AdvancedControl_OnTestCondition(SPList list, string condition, out string message)
        {
            if (string.IsNullOrEmpty(condition))
            {
                message = ProjectGlobal.ResourceManager.UI.GetText(ResourceKey.RequiredMessage);
                return false;
            }

            ConditionHandler handler = new ConditionHandler();
            NodeParserCollection parsers = GetParsersWithSpecial(AdvancedControl.SourceListTags);
            return handler.Test(condition, out message, parsers);
        }

        /// <summary>
        /// The basic editor gets no special group. Its order values are 0 for variables, 1 for the
        /// current list, 2 for the earlier list and 4 for the dialog-picked list.
        /// </summary>
        private void BindBasicCondtion()
        {
            BasicConditionEditor.DataSource.Add(GetVariableGroup(0));
            BasicConditionEditor.DataSource.Add(GetCurrentColumnGroup(1));
            BasicConditionEditor.DataSource.Add(GetExternalColumnGroup(PreviousList, PreviousList.Title, 2));

            if (NextList != null)
            {
                BasicConditionEditor.DataSource.Add(GetExternalColumnGroup(NextList, NextList.Title, 4));
            }

            // Index 2 addresses the third group added above, which is the earlier list's group.
            BasicConditionEditor.DataSource[2].IsQuery = true;

            // The tags go to view state before the parsers are built, because
            // GetParsersWithoutSpecial walks TagCollection and TryGetData later stores the same
            // tags with a basic condition.
            TagCollection = BasicConditionEditor.DataSource.GetDataSourceListTags();
            BasicConditionEditor.NodeParsers = GetParsersWithoutSpecial(TagCollection);
        }

        #endregion

        /// <summary>
        /// A null argument leaves the controls unchanged. Category Basic restores the CAML text;
        /// anything else restores the advanced expression.
        /// </summary>
        private void SetData(QueryCondition queryCondition)
        {
            if (queryCondition != null)
            {
                // MatchType
                DDLMatchType.Text = queryCondition.MatchType;

                //Condition
                Condition condition = queryCondition.Condition;

                if (condition.Category == ConditionCategory.Basic) // basic
                {
                    RBLCategory.Text = "basic";
                    BasicConditionEditor.CAMLValue = condition.Content;

                }
                else // advanced
                {
                    RBLCategory.Text = "advanced";
                    AdvancedControl.Condition = condition.AdvancedContent;
                }
            }
        }

        /// <summary>
        /// Returns false if the active editor fails validation. The out value is assigned even
        /// then, so callers should use it only when the result is true.
        /// </summary>
        private bool TryGetData(out QueryCondition queryCondition)
        {
            queryCondition = new QueryCondition();

            // MatchType
            queryCondition.MatchType = DDLMatchType.Text;

            // Target ids come from the dialog-picked list; without one, these fields are left
            // unset.
            if (NextList != null)
            {
                queryCondition.SiteId = NextList.ParentWeb.Site.ID.ToString();
                queryCondition.WebId = NextList.ParentWeb.ID.ToString();
                queryCondition.ListId = NextList.ID.ToString();
                queryCondition.ListTitle = SPHttpUtility.HtmlEncode(NextList.Title);
            }

            //Condition

            Condition condition = new Condition();
            ConditionTagReferenceAnalyzer analyzer;

            // A basic condition stores both its CAML and its advanced-expression form, while an
            // advanced one stores only the expression. In both cases the reference tags are those
            // the analyzer finds in use among the editor's groups.
            if (RBLCategory.Text == "basic")
            {
                // Basic
                condition.Category = ConditionCategory.Basic;
                condition.PickerTags = TagCollection;
                condition.Content = BasicConditionEditor.CAMLValue;
                condition.AdvancedContent = BasicConditionEditor.AdvancedValue;

                analyzer = new ConditionTagReferenceAnalyzer(BasicConditionEditor.AdvancedValue, BasicConditionEditor.DataSource);
                condition.ReferenceTags = analyzer.GetInUsedReferenceTags();

                // Validation runs after the condition is filled, so a failure returns with
                // MatchType and the list fields set but no Condition attached.
                if (!BasicConditionEditor.Validate())
                {
                    return false;
                }

            }
            else
            {
                // Advanced
                condition.Category = ConditionCategory.Advanced;
                condition.PickerTags = AdvancedControl.SourceListTags;
                condition.AdvancedContent = AdvancedControl.Condition;

                analyzer = new ConditionTagReferenceAnalyzer(AdvancedControl.Condition, AdvancedControl.DataSource);
                condition.ReferenceTags = analyzer.GetInUsedReferenceTags();

                if (!AdvancedControl.Validate())
                {
                    return false;
                }
            }

            queryCondition.Condition = condition;

            return true;
        }

        /// <summary>
        /// Emits a global g_activityBase object for client scripts. Only sequenceActivityID, taken
        /// from the query string, is script-encoded; the other values come from the web and the
        /// helper.
        /// </summary>
        protected override void RegisterScript()
        {
            base.RegisterScript();

            string scriptBlock = string.Format("var g_activityBase = {{ \"webUrl\": \"{0}\", \"listId\": \"{1}\", \"workflowId\": \"{2}\", \"sequenceActivityID\": \"{3}\"}};",
                Web.Url, 
                helper.ListID.ToString(), 
                helper.WorkflowID.ToString(), 
                SPHttpUtility.EcmaScriptStringLiteralEncode(Request.QueryString["sequenceActivityID"] ?? string.Empty));
            Page.ClientScript.RegisterStartupScript(this.GetType(), "ActivityBaseInfo", scriptBlock, true);

            RegisterCondition();
        }

        /// <summary>
        /// Emits a client function that copies the basic editor's getAdvancedExpression() result
        /// into the advanced editor's ConditionTextBox with jQuery, but only when the basic
        /// editor's client object exists.
        /// </summary>
        private void RegisterCondition()
        {
            // Script Name
            String scriptName = "rbtnType_AdvancedControl_checked";

            // Build The Script
            StringBuilder script = new StringBuilder();

            // Function
            script.Append("function rbtnType_AdvancedControl_Onchecked()");
            script.Append("{");
            script.Append(string.Format("if ({0})", BasicConditionEditor.ClientID));
            script.Append("{");

            TextBox advancedTextBox = AdvancedControl.FindControl("ConditionTextBox") as TextBox;

            // Without the text box, the function holds an empty if block and does nothing.
            if (advancedTextBox != null)
            {
                script.Append(string.Format("$('#{0}').val(", advancedTextBox.ClientID));
                script.Append(string.Format("{0}.getAdvancedExpression());", BasicConditionEditor.ClientID));
            }

            script.Append("}");
            script.Append("}");

            // Register Script
            if (!Page.ClientScript.IsStartupScriptRegistered(scriptName))
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), scriptName, script.ToString(), true);
            }
        }

        /// <summary>
        /// If validation fails nothing is returned, and the page simply renders again.
        /// </summary>
        protected void btnOk_Click(object sender, EventArgs e)
        {
            QueryCondition queryCondition;
            if (TryGetData(out queryCondition))
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                helper.ReturnValue = serializer.Serialize(queryCondition);

                helper.CloseWindow();

            }
        }

        /// <summary>
        /// Shows "web title &gt;&gt; list title" for the picked list, e.g. "Sales &gt;&gt; Orders".
        /// The localized null-list text stays when no ids were posted or the lookup throws.
        /// </summary>
        private void SetListName()
        {
            ConditionSelTitle.Text = ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.NullListText);

            if (!string.IsNullOrEmpty(NextWebId) && !string.IsNullOrEmpty(NextListId))
            {
                try
                {
                    using (SPWeb web = SPContext.Current.Site.OpenWeb(new Guid(Request.Form[returnWebId.UniqueID])))
                    {
                        SPList ReturnList = web.Lists[new Guid(Request.Form[returnListId.UniqueID])];
                        ConditionSelTitle.Text = string.Format("{0} >> {1}", web.Title, ReturnList.Title);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Once "true", the flag stays set across postbacks. Otherwise it records whether this
        /// request is a LOADCONDITION postback; e.g. a LOADCONDITION post gives "True" lowered to
        /// "true", and a later CHANGELISTEVT post leaves it unchanged.
        /// </summary>
        private void SetDataLoad()
        {
            if (HFDataLoaded.Value.ToLower() != "true")
            {
                HFDataLoaded.Value = (Page.Request.Form["__EVENTTARGET"] == LOADCONDITION).ToString().ToLower();
            }
        }

    }
}
