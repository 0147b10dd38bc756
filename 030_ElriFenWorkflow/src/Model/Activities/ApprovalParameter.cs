/*
 * Configuration of an approval step that keeps its complex parts as serialized strings: approvers
 * as a Recipient, subject and body as TextWithReferenceTags, and per-user results as a list of
 * PerApprovalResult. The attributes pair the names Context, WorkflowProperties, WorkflowVariables
 * and WorkflowVariablesType with their binders and name ApprovalProperty as the mapping target.
 * Validate checks the serialized parts against the references of the workflow given by WorkflowId.
 */
using System;
using System.Collections.Generic;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Runtime;
using ElriFen.SharePoint.WebControls;
namespace ElriFen.Workflow.Model.Activities
{
    [Serializable]
    [WorkflowContextBinder(PropertyName = "Context")]
    [WorkflowPropertiesBinder(PropertyName = "WorkflowProperties")]
    [WorkflowVariablesBinder(PropertyName = "WorkflowVariables")]
    [WorkflowVariablesTypeBinder(PropertyName = "WorkflowVariablesType")]
    [WorkflowParameterMapping(TargetPropertyName = "ApprovalProperty")]
    public class ApprovalParameter : ActivityConfigBase, IValidatable
    {
        public string Approvers { get; set; }
        public string TaskName { get; set; }
        public ApprovalOptions ApprovalOption { get; set; }
        public string CC { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public long ExpectedDuration { get; set; }
        public bool EnableExpectedDuration { get; set; }
        public ApprovalOutcome DefaultApprovalOutcome { get; set; }
        public bool IsHandled { get; set; }
        public string ApprovalResult { get; set; }
        public string ListID { get; set; }
        public int ItemID { get; set; }
        public string Outcome { get; set; }
        /// <summary>
        /// The backing field starts true, so email sending is on unless turned off, unlike the bool
        /// auto-properties, which start false.
        /// </summary>
        private bool enableSendEmail = true;
        public bool EnableSendEmail
        {
            get { return enableSendEmail; }
            set { enableSendEmail = value; }
        }
        public List<PerApprovalResult> GetApprovalResult()
        {
            // Returns null when nothing is stored, and also when the stored text deserializes to
            // some other type.
            if (string.IsNullOrEmpty(ApprovalResult))
                return null;

            return SerializeUtil.Deserialize(typeof(List<PerApprovalResult>), ApprovalResult) as List<PerApprovalResult>;
        }

        public void SetApprovalResult(List<PerApprovalResult> ApprovalResult)
        {
            this.ApprovalResult = SerializeUtil.Seralize(ApprovalResult);
        }

        public List<string> GetApprovers()
        {
            // Approvers must be non-null; the split keeps empty entries, so "a;;b" gives three
            // items with an empty middle one.
            return new List<string>(Approvers.Split(';'));
        }

        public bool Validate()
        {
            // Checks run in order and stop at the first failure. Approvers must be present and
            // free of bad references. Then, only when email is enabled, the subject must be
            // non-empty, and both subject and body must be free of bad references.
            bool valid = !string.IsNullOrEmpty(Approvers);
            ReferenceContext context = new WorkflowReferenceContext(WorkflowId);
            try
            {
                if (valid)
                {
                    Recipient recipient = SerializeUtil.Deserialize(typeof(Recipient), Approvers) as Recipient;
                    valid = recipient.CheckBadReference(context).Count == 0;
                }

                if (valid && EnableSendEmail)
                {
                    valid = !string.IsNullOrEmpty(Subject);
                    if (valid)
                    {
                        TextWithReferenceTags subjectTexts = (TextWithReferenceTags)SerializeUtil.Deserialize(typeof(TextWithReferenceTags), this.Subject);
                        valid = subjectTexts.CheckBadReference(context).Count == 0;
                    }
                    if (valid)
                    {
                        TextWithReferenceTags bodyTexts = (TextWithReferenceTags)SerializeUtil.Deserialize(typeof(TextWithReferenceTags), this.Body);
                        valid = bodyTexts.CheckBadReference(context).Count == 0;
                    }
                }
            }
            catch 
            {
                valid = false;
            }
            finally
            {
                // The reference context is disposed on every path, including after an exception.
                context.Dispose();
            }
            return valid;
        }
    }

    public class PerApprovalResult
    {
        public string UserName { get; set; }
        public ApprovalOutcome Outcome { get; set; }
        public string Comment { get; set; }
    }
}
