/*
 * Configures the e-mail sending step of a workflow in a SharePoint dialog page. It gathers To and
 * CC recipients, a subject and a body that can embed list columns, special values and workflow
 * variables. Page_Load creates the shared ConfigPageHelper, binds the insertion picker and sets up
 * the recipient selectors on every request, and restores saved settings only on the first request.
 * OnSave runs after Page_Load on the save postback and relies on that helper and on the picker
 * data source being bound again. It checks the required fields, then stores a SendEmailParameter
 * and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;
using ElriFen.Workflow.Controls;
using ElriFen.Workflow.Controls.Data;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using System.Web.UI.HtmlControls;
using ColumnPicker = ElriFen.SharePoint.WebControls.ColumnPicker;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class SendEmailActivity : DialogPageBase
    {
        protected TinyMceEditor TinyMCE;
        protected RecipientSelector RecipientSelectorTo;
        protected HtmlGenericControl txtToRequired;
        protected RecipientSelector RecipientSelectorCC;
        protected FieldEditControl fieldEditControlSubject;
        protected HtmlGenericControl txtSubjectRequired;
        protected TextBox txtBody;
        protected ColumnPicker spbColumnPicker;
        protected DropDownList textddl1;
        /// <summary>
        /// Created at the start of each Page_Load; the picker source, the selectors and OnSave all
        /// read the list and workflow IDs from it, so it must exist before any of them run.
        /// </summary>
        private ConfigPageHelper Helper;

        private static string ActivityId = "79FEBE90-7DB6-4308-B45C-AF04D74639C0";
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Helper = new ConfigPageHelper(this);

            // Bound on every request, postbacks included, because OnSave reads
            // spbColumnPicker.DataSource to resolve the tags used in the body text.
            BoundColumnPicker();

            RecipientSelectorTo.ListID = Helper.ListID.ToString();
            RecipientSelectorTo.EnableEmail = true;
            RecipientSelectorTo.EnableWorkflowVariable = true;
            RecipientSelectorTo.DialogUrl = string.Format("{0}/_layouts/ElriFen.Workflow/{1}", Web.Url, "RecipientPickerPage.aspx");
            // Only the To selector is linked to a required-field message; CC gets no such link and
            // is treated as optional in OnSave.
            RecipientSelectorTo.ClientValidateMsgCtrlID = txtToRequired.ClientID;

            RecipientSelectorCC.ListID = Helper.ListID.ToString();
            RecipientSelectorCC.EnableEmail = true;
            RecipientSelectorCC.EnableWorkflowVariable = true;
            RecipientSelectorCC.DialogUrl = string.Format("{0}/_layouts/ElriFen.Workflow/{1}", Web.Url, "RecipientPickerPage.aspx");

            // Saved values are applied only on the first request, and each part only when it is
            // present, so a stored configuration without CC leaves that selector as it is.
            if (!IsPostBack)
            {
                SendEmailParameter parameter = Helper.GetActivityConfig<SendEmailParameter>();
                if (parameter != null)
                {
                    if (parameter.BodyValue != null)
                    { txtBody.Text = parameter.BodyValue.Text; }
                    if (parameter.SubjectValue != null)
                    { fieldEditControlSubject.Value = parameter.SubjectValue; }
                    if (parameter.To != null)
                    { RecipientSelectorTo.Value = parameter.To; }
                    if (parameter.CC != null)
                    { RecipientSelectorCC.Value = parameter.CC; }
                }

                fieldEditControlSubject.SourceListId = Helper.ListID.ToString();
                fieldEditControlSubject.WorkflowID = Helper.WorkflowID;
                fieldEditControlSubject.ClientValidateMsgCtrlID = txtSubjectRequired.ClientID;
            }
        }

        /// <summary>
        ///     Bound the column picker
        /// </summary>
        private void BoundColumnPicker()
        {
            PickerItemGroupCollection groups = GetPickerSource();
            spbColumnPicker.EnableGroup = true;
            spbColumnPicker.DataSource = groups;
            spbColumnPicker.DataBind();
            textddl1.Visible = false;
        }

        /// <summary>
        ///     Get the source for the column picker
        /// </summary>
        private PickerItemGroupCollection GetPickerSource()
        {
            SPList currentList = Web.Lists.GetList(Helper.ListID, true);
            ColumnHandler column = new ColumnHandler(currentList, null, new WorkflowKeyWords());
            SpecialColumnHandler special = new SpecialColumnHandler(currentList, null, new WorkflowKeyWords());
            PickerItemGroup columnGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.ColumnTitle));
            PickerItemGroup specialGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.SpecialTitle));
            PickerItemGroup variableGroup = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle));
            // Groups are added special first, then variables, then columns, and the picker
            // receives them in that order.
            specialGroup.AddRange(
                special.GetSpecialColumnList(new SpecialPickerItemFormater(new WorkflowKeyWords()))
                );
            columnGroup.AddRange(column.GetColumnList());
            variableGroup.AddRange(WorkflowUtility.GetWorkflowVariableList(Helper.WorkflowID));
            PickerItemGroupCollection groups = new PickerItemGroupCollection();
            groups.Add(specialGroup);
            groups.Add(variableGroup);
            groups.Add(columnGroup);
            return groups;
        }

        /// <summary>
        ///     Save the configuration
        /// </summary>
        protected override void OnSave(object sender, EventArgs e)
        {
            base.OnSave(sender, e);

            // Each check runs on its own and is combined with &=, so when both fields are missing
            // both required markers are shown at once.
            bool isValid = true;

            //validate required
            txtToRequired.Visible = string.IsNullOrEmpty(RecipientSelectorTo.Content);
            isValid &= !txtToRequired.Visible;

            //validate required
            txtSubjectRequired.Visible = fieldEditControlSubject.Value == null 
                                         || string.IsNullOrEmpty(fieldEditControlSubject.Value.Text);
            isValid &= !txtSubjectRequired.Visible;

            if (isValid)
            {
                SendEmailParameter parameter = new SendEmailParameter();
                parameter.To = RecipientSelectorTo.Value;
                // CC is copied only when the selector has a value; otherwise the parameter keeps
                // its own default.
                if (RecipientSelectorCC.Value != null)
                { parameter.CC = RecipientSelectorCC.Value; }
                parameter.SubjectValue = fieldEditControlSubject.Value;
                parameter.BodyValue = new global::ElriFen.Workflow.Controls.Data.TextWithReferenceTags(txtBody.Text)
                    {
                        // The body's reference tags are worked out by matching its text against
                        // the special, variable and column groups bound to the picker in
                        // Page_Load.
                        ReferenceTags = ConditionTagReferenceAnalyzer.GetInReferencedTagsBySourceData(txtBody.Text, spbColumnPicker.DataSource)
                    };

                Helper.SaveActivityConfig<SendEmailParameter>(parameter);
                // The dialog closes only after a valid save; when validation fails it stays open
                // with the required markers visible.
                Helper.CloseWindow();
            }
        }

        /// <summary>
        ///     Determine whether the recipient is empty or not
        /// </summary>
        private bool IsRecipientEmpty(Recipient recipient)
        {
            // Returns true only when all four collections are empty; a single e-mail, external
            // recipient, person or user field makes the recipient non-empty.
            if (recipient.Emails.Count == 0
                && recipient.ExternalRecipients.Count == 0
                && recipient.Peoples.Count == 0
                && recipient.UserFields.Count == 0)
            { return true; }
            return false;
        }

        /// <summary>
        /// Resource Index definition
        /// </summary>
        private class ResourceKey
        {
            public static readonly string ColumnTitle = "Control_ColumnPicker_ItemGroup_Column";
            public static readonly string SpecialTitle = "Control_ColumnPicker_ItemGroup_Special";
            public static readonly string VariableTitle = "Control_ColumnPicker_ItemGroup_WorkflowVariable";
        }
    }
}
