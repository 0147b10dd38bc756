/*
 * Code-behind of the approval step's configuration dialog. On the first request Page_Load reads
 * the step's saved ApprovalParameter through ConfigPageHelper, or a new one, and deserializes its
 * stored recipient and text fields into the controls. OnSave validates the input, rebuilds the
 * parameter with each recipient and text field serialized back to a string, saves it through the
 * same helper and closes the window. The duration is kept in days on the page and as ticks in the
 * parameter.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Designer;
using ElriFen.Workflow.Model.Activities;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    /// <summary>
    /// The approval step's dialog (ApprovalActivityDesigner's configuration page): the approvers, the task name, how
    /// their answers decide, the expected duration in days and the mail to the approvers, saved as the settings the
    /// runtime's approval step reads.
    /// </summary>
    public class ApprovalActivity : DialogPageBase
    {
        protected RecipientSelector RecipientSelectorApprovers;
        protected HtmlGenericControl txtApproversRequired;
        protected TextBox txtTaskName;
        protected RadioButtonList rblApprovalOption;
        protected TextBox DurationDayTextBox;
        protected HtmlGenericControl DurationDayError;
        protected CheckBox chkEnableSendEmail;
        protected RecipientSelector RecipientSelectorCC;
        protected FieldEditControl fieldEditControlSubject;
        protected HtmlGenericControl txtSubjectRequired;
        protected TextBox txtBody;
        private ConfigPageHelper Helper;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The helper is created on every request, as both Page_Load and OnSave use it for the
            // list, workflow and saved settings.
            this.Helper = new ConfigPageHelper(this);
            string pickerUrl = string.Format("{0}/_layouts/ElriFen.Workflow/{1}", Web.Url, "RecipientPickerPage.aspx");

            // The selectors' list, picker page and validation target are set on every request,
            // outside the first-request branch.
            RecipientSelectorApprovers.ListID = Helper.ListID.ToString();
            RecipientSelectorApprovers.EnableWorkflowVariable = true;
            RecipientSelectorApprovers.DialogUrl = pickerUrl;
            RecipientSelectorApprovers.ClientValidateMsgCtrlID = txtApproversRequired.ClientID;

            RecipientSelectorCC.ListID = Helper.ListID.ToString();
            RecipientSelectorCC.EnableEmail = true;
            RecipientSelectorCC.EnableWorkflowVariable = true;
            RecipientSelectorCC.DialogUrl = pickerUrl;

            // As in the other step dialogs, the saved settings are shown on the first request only.
            if (!IsPostBack)
            {
                ApprovalParameter parameter = Helper.GetActivityConfig<ApprovalParameter>() ?? new ApprovalParameter();
                if (!string.IsNullOrEmpty(parameter.Approvers))
                { RecipientSelectorApprovers.Value = (Recipient)SerializeUtil.Deserialize(typeof(Recipient), parameter.Approvers); }
                txtTaskName.Text = parameter.TaskName;
                // The radio list holds the option names, so this and Enum.Parse in OnSave
                // round-trip; a name missing from the list makes setting SelectedValue throw.
                rblApprovalOption.SelectedValue = parameter.ApprovalOption.ToString();
                // Ticks are shown as whole days: three days' ticks give 3, 36 hours gives 1, and a
                // new parameter's 0 gives 0.
                DurationDayTextBox.Text = TimeSpan.FromTicks(parameter.ExpectedDuration).Days.ToString();
                chkEnableSendEmail.Checked = parameter.EnableSendEmail;
                if (!string.IsNullOrEmpty(parameter.CC))
                { RecipientSelectorCC.Value = (Recipient)SerializeUtil.Deserialize(typeof(Recipient), parameter.CC); }
                if (!string.IsNullOrEmpty(parameter.Subject))
                { fieldEditControlSubject.Value = (TextWithReferenceTags)SerializeUtil.Deserialize(typeof(TextWithReferenceTags), parameter.Subject); }
                if (!string.IsNullOrEmpty(parameter.Body))
                { txtBody.Text = ((TextWithReferenceTags)SerializeUtil.Deserialize(typeof(TextWithReferenceTags), parameter.Body)).Text; }

                fieldEditControlSubject.SourceListId = Helper.ListID.ToString();
                fieldEditControlSubject.WorkflowID = Helper.WorkflowID;
                fieldEditControlSubject.ClientValidateMsgCtrlID = txtSubjectRequired.ClientID;
            }
        }

        /// <summary>
        /// Saves and closes when there are approvers, the duration is a whole number of days and, with the mail on, the
        /// subject is filled; else the messages show.
        /// </summary>
        protected override void OnSave(object sender, EventArgs e)
        {
            base.OnSave(sender, e);

            int days;
            // All three checks run before any return, so every failing field shows its message at
            // once.
            txtApproversRequired.Visible = string.IsNullOrEmpty(RecipientSelectorApprovers.Content);
            // Anything but a whole number of zero or more days fails: 2.5, -1 and an empty box all
            // show the error, and days is only used after this check passes.
            DurationDayError.Visible = !int.TryParse(DurationDayTextBox.Text, out days) || days < 0;
            // The subject is required only with the mail switched on.
            txtSubjectRequired.Visible = chkEnableSendEmail.Checked
                                         && (fieldEditControlSubject.Value == null || string.IsNullOrEmpty(fieldEditControlSubject.Value.Text));
            if (txtApproversRequired.Visible || DurationDayError.Visible || txtSubjectRequired.Visible)
            {
                return;
            }

            // The body's references to the workflow's variables are recorded, so that checking the step finds those
            // that no longer exist.
            PickerItemGroup variables = new PickerItemGroup(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.VariableTitle));
            // The group holds the workflow's variables under a localized title and is the source
            // data the body's text is matched against.
            variables.AddRange(WorkflowUtility.GetWorkflowVariableList(Helper.WorkflowID));
            PickerItemGroupCollection groups = new PickerItemGroupCollection();
            groups.Add(variables);

            // CC and Subject stay null when their controls are empty, while the body is always
            // serialized, even when blank; TimeSpan.FromDays(3).Ticks stores 3 days as
            // 2,592,000,000,000 ticks.
            ApprovalParameter parameter = new ApprovalParameter
            {
                Approvers = SerializeUtil.Seralize(RecipientSelectorApprovers.Value),
                TaskName = txtTaskName.Text,
                ApprovalOption = (ApprovalOptions)Enum.Parse(typeof(ApprovalOptions), rblApprovalOption.SelectedValue),
                ExpectedDuration = TimeSpan.FromDays(days).Ticks,
                EnableSendEmail = chkEnableSendEmail.Checked,
                CC = RecipientSelectorCC.Value == null ? null : SerializeUtil.Seralize(RecipientSelectorCC.Value),
                Subject = fieldEditControlSubject.Value == null ? null : SerializeUtil.Seralize(fieldEditControlSubject.Value),
                Body = SerializeUtil.Seralize(new TextWithReferenceTags(txtBody.Text)
                {
                    ReferenceTags = ConditionTagReferenceAnalyzer.GetInReferencedTagsBySourceData(txtBody.Text, groups)
                })
            };
            Helper.SaveActivityConfig<ApprovalParameter>(parameter);
            Helper.CloseWindow();
        }

        private class ResourceKey
        {
            /// <summary>
            /// Resource key of the variable group's title, read through the core resource manager.
            /// </summary>
            public static readonly string VariableTitle = "Control_ColumnPicker_ItemGroup_WorkflowVariable";
        }
    }
}
