using System;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Runtime;

namespace ElriFen.Workflow.Model.Activities
{
    /// <summary>
    /// Settings of the send-mail step: recipients (To, CC) and subject and body texts with column,
    /// variable and special-value tokens. The whole parameter goes to the runtime activity.
    /// </summary>
    [Serializable]
    [WorkflowContextBinder(PropertyName = "Context")]
    [WorkflowPropertiesBinder(PropertyName = "WorkflowProperties")]
    [WorkflowVariablesBinder(PropertyName = "WorkflowVariables")]
    [WorkflowVariablesTypeBinder(PropertyName = "WorkflowVariablesType")]
    public class SendEmailParameter : ActivityConfigBase, IValidatable
    {
        public Recipient To { get; set; }

        public Recipient CC { get; set; }

        public TextWithReferenceTags SubjectValue { get; set; }

        public TextWithReferenceTags BodyValue { get; set; }

        /// <summary>The whole setting as XML, which the runtime activity gets (markup keeps it as one attribute).</summary>
        [WorkflowParameterMapping(TargetPropertyName = "EmailConfig")]
        public string EmailConfig
        {
            get { return SerializeUtil.Seralize(this); }
        }

        /// <summary>A mail needs a recipient and a subject.</summary>
        public bool Validate()
        {
            bool hasRecipient = To != null && (To.Peoples.Count > 0 || To.Emails.Count > 0 || To.UserFields.Count > 0 || To.WorkflowVariables.Count > 0);
            return hasRecipient && SubjectValue != null && !string.IsNullOrEmpty(SubjectValue.Text);
        }
    }
}
