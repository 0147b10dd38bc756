/*
 * Runs one approval step inside a SharePoint workflow. It saves a record to the approval history
 * list, makes sure the task list carries the approval content type, then creates one task per
 * resolved approver and, when enabled, emails each one. The task name, subject and body pass
 * through token replacement built from the current item, the workflow variable tables and the
 * activation properties. Recipients are stored as serialized strings and resolved by a separate
 * set of node parsers. The saved history item ID is exposed through ApprovalHistoryItemID and
 * stamped onto every task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint.Workflow;
using Microsoft.Office.Workflow.Utility;
using Microsoft.SharePoint.WorkflowActions;
using System.Collections;
using Microsoft.SharePoint;
using System.Collections.Specialized;
using Microsoft.SharePoint.Utilities;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Model.Activities;
using System.Text.RegularExpressions;
using Microsoft.SharePoint.Taxonomy;
using System.Xml.Serialization;

namespace ElriFen.Workflow.Runtime.Activities
{
    public class CreateApprovalHistoryAndSendEmailActivity : System.Workflow.ComponentModel.Activity
    {
        /// <summary>
        /// Content type ID passed to VerifyModifyTaskList before any task is created and then to
        /// CreateTaskWithContentType for each task, so the list is prepared for the same type it is
        /// asked to use.
        /// </summary>
        private static string ApprovalContentTypeID = "0x010801007793a46b576c49e1bd499fa21f37f4e0";

        /// <summary>
        /// Each property below is backed by a DependencyProperty registered on this type, so its
        /// value lives in the activity's dependency store through GetValue and SetValue. This one
        /// carries the task name, approvers, CC, subject, body, duration, option and email switch
        /// that Execute reads.
        /// </summary>
        public static DependencyProperty ApprovalPropertyProperty = System.Workflow.ComponentModel.DependencyProperty.Register("ApprovalProperty", typeof(ApprovalParameter), typeof(CreateApprovalHistoryAndSendEmailActivity));

        public ApprovalParameter ApprovalProperty
        {
            get { return ((ApprovalParameter)(base.GetValue(CreateApprovalHistoryAndSendEmailActivity.ApprovalPropertyProperty))); }
            set { base.SetValue(CreateApprovalHistoryAndSendEmailActivity.ApprovalPropertyProperty, value); }
        }

        /// <summary>
        /// Output of Execute: the ID of the saved history item, which is also written into every
        /// task's extended properties.
        /// </summary>
        public static DependencyProperty ApprovalHistoryItemIDProperty = System.Workflow.ComponentModel.DependencyProperty.Register("ApprovalHistoryItemID", typeof(int), typeof(CreateApprovalHistoryAndSendEmailActivity));

        public int ApprovalHistoryItemID
        {
            get { return ((int)(base.GetValue(CreateApprovalHistoryAndSendEmailActivity.ApprovalHistoryItemIDProperty))); }
            set { base.SetValue(CreateApprovalHistoryAndSendEmailActivity.ApprovalHistoryItemIDProperty, value); }
        }


        /// <summary>
        /// Supplies the instance ID, web, list ID and item ID recorded in the history item, and the
        /// context used to resolve email names.
        /// </summary>
        public static DependencyProperty ContextProperty = System.Workflow.ComponentModel.DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(CreateApprovalHistoryAndSendEmailActivity));

        public WorkflowContext Context
        {
            get { return ((WorkflowContext)(base.GetValue(CreateApprovalHistoryAndSendEmailActivity.ContextProperty))); }
            set { base.SetValue(CreateApprovalHistoryAndSendEmailActivity.ContextProperty, value); }
        }

        public static DependencyProperty WorkflowPropertiesProperty = System.Workflow.ComponentModel.DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(CreateApprovalHistoryAndSendEmailActivity));

        public SPWorkflowActivationProperties WorkflowProperties
        {
            get { return ((SPWorkflowActivationProperties)(base.GetValue(CreateApprovalHistoryAndSendEmailActivity.WorkflowPropertiesProperty))); }
            set { base.SetValue(CreateApprovalHistoryAndSendEmailActivity.WorkflowPropertiesProperty, value); }
        }

        /// <summary>
        /// Variable values and, in the next property, their types; both tables are handed to the
        /// variable parsers in GetParsers and GetRecipientParsers.
        /// </summary>
        public static DependencyProperty WorkflowVariablesProperty = System.Workflow.ComponentModel.DependencyProperty.Register("WorkflowVariables", typeof(Hashtable), typeof(CreateApprovalHistoryAndSendEmailActivity));

        public Hashtable WorkflowVariables
        {
            get { return ((Hashtable)(base.GetValue(CreateApprovalHistoryAndSendEmailActivity.WorkflowVariablesProperty))); }
            set { base.SetValue(CreateApprovalHistoryAndSendEmailActivity.WorkflowVariablesProperty, value); }
        }

        public static DependencyProperty WorkflowVariablesTypeProperty = System.Workflow.ComponentModel.DependencyProperty.Register("WorkflowVariablesType", typeof(Hashtable), typeof(CreateApprovalHistoryAndSendEmailActivity));

        public Hashtable WorkflowVariablesType
        {
            get { return ((Hashtable)(base.GetValue(CreateApprovalHistoryAndSendEmailActivity.WorkflowVariablesTypeProperty))); }
            set { base.SetValue(CreateApprovalHistoryAndSendEmailActivity.WorkflowVariablesTypeProperty, value); }
        }

        public CreateApprovalHistoryAndSendEmailActivity()
            : base()
        {
        }

        public CreateApprovalHistoryAndSendEmailActivity(string name)
            : base(name)
        {
        }

        /// <summary>
        /// The history item is written and saved first, then approvers are resolved, the task list
        /// is checked and the tasks are created. An empty approver list terminates the workflow
        /// only after the history item already exists. Returning Closed completes the activity in
        /// this single call.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            //Create Approval History List Item
            ApprovalHistory approvalHistory = new ApprovalHistory(this.WorkflowProperties.Web);
            SPList approvalHistoryList = approvalHistory.ApprovalHistoryList;

            SPListItem approvalHistoryListItem = approvalHistoryList.Items.Add();
            // A null or empty task name is stored as an empty string; otherwise tokens are
            // replaced and the result HTML-decoded, with any tags still present.
            approvalHistoryListItem[ApprovalHistory.FieldTaskName] = string.IsNullOrEmpty(ApprovalProperty.TaskName) ? "" : SPHttpUtility.HtmlDecode(ReplaceRichTextWithVariables(ApprovalProperty.TaskName));
            approvalHistoryListItem[ApprovalHistory.FieldWorkflowInstanceID] = this.Context.WorkflowInstanceId.ToString("B");
            // ExpectedDuration is a tick count added to now, so the field holds a due time rather
            // than a span: 36,000,000,000 ticks is one hour, giving a value one hour after the
            // start. DateTime.Now is read again for the start time, so the two can differ by the
            // ticks between the calls.
            approvalHistoryListItem[ApprovalHistory.FieldExpectedDuration] = DateTime.Now.AddTicks(this.ApprovalProperty.ExpectedDuration);
            approvalHistoryListItem[ApprovalHistory.FieldStartTime] = DateTime.Now;
            approvalHistoryListItem[ApprovalHistory.FieldWebID] = this.Context.Web.ID.ToString("B");
            approvalHistoryListItem[ApprovalHistory.FieldListID] = this.Context.ListId;
            approvalHistoryListItem[ApprovalHistory.FieldItemID] = this.Context.ItemId;
            approvalHistoryListItem[ApprovalHistory.FieldIsHandled] = "false";
            approvalHistoryListItem[ApprovalHistory.FieldApprovalOption] = (int)this.ApprovalProperty.ApprovalOption;

            // Update must run before ID is read, because a new list item gets its ID only once it
            // is saved.
            approvalHistoryListItem.Update();
            this.ApprovalHistoryItemID = approvalHistoryListItem.ID;

            // Approvers are resolved and the task list is prepared before the count check, so the
            // content type may be added to the list even when the workflow then terminates.
            List<string> approvers = ConvertToUsers(ApprovalProperty.Approvers);
            VerifyModifyTaskList(this.WorkflowProperties.TaskList, ApprovalContentTypeID);
            if (approvers.Count == 0)
            {
                throw new WorkflowTerminatedException(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.NoApprover));
            }

            // Each entry in the list, duplicates included, gets its own task and, if enabled, its
            // own email.
            foreach (string approver in approvers)
            {
                ITaskService taskService = executionContext.GetService(typeof(ITaskService)) as ITaskService;
                // The title has its tokens replaced and paired tags stripped before HTML-decoding;
                // SharePoint's own notification is turned off, so the email sent below is the only
                // message.
                SPWorkflowTaskProperties taskProperties = new SPWorkflowTaskProperties
                {
                    Title = SPHttpUtility.HtmlDecode(RemoveHtmlTag(ApprovalProperty.TaskName)),
                    AssignedTo = approver,
                    SendEmailNotification = false
                };
                // Links each task back to the history item saved above.
                taskProperties.ExtendedProperties["WorkflowApprovalHistoryItemID"] = ApprovalHistoryItemID;
                // A fresh GUID serves as each task's ID in the call; the returned integer task ID
                // goes into the email's response link.
                int taskId = taskService.CreateTaskWithContentType(Guid.NewGuid(), taskProperties, ApprovalContentTypeID, null);

                if (ApprovalProperty.EnableSendEmail)
                {
                    SendEmail(executionContext, taskId, approver);
                }
            }

            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Turns content types on for the list and asks BestMatch for the list content type closest
        /// to the expected ID. A site content type added to a list gets a child ID, so when it is
        /// already there the match's Parent equals the expected ID and nothing changes. Otherwise
        /// the site content type is fetched from the web's available types, added, and the list
        /// updated. Exceptions are rethrown unchanged.
        /// </summary>
        public static void VerifyModifyTaskList(SPList taskList, string contentType)
        {
            try
            {
                SPContentTypeId expectedCTId = new SPContentTypeId(contentType);
                taskList.ContentTypesEnabled = true;
                SPContentTypeId matchedCTId = taskList.ContentTypes.BestMatch(expectedCTId);
                if (matchedCTId.Parent.CompareTo(expectedCTId) != 0)
                {
                    SPContentType ctApproveReject = taskList.ParentWeb.AvailableContentTypes[expectedCTId];
                    taskList.ContentTypes.Add(ctApproveReject);
                    taskList.Update();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// "to" is the approver resolved to an email name, and "cc" and "subject" are added only
        /// when configured. Subject and body are stored serialized as TextWithReferenceTags: the
        /// subject is token-replaced, tag-stripped and decoded, while the body is wrapped in the
        /// HTML template. When Body is empty the mail goes out with an empty body instead of the
        /// template.
        /// </summary>
        private void SendEmail(ActivityExecutionContext executionContext, int taskID, string to)
        {
            StringDictionary emailEntries = new StringDictionary();
            string from = string.Empty;
            emailEntries["to"] = Helper.ResolveToEmailName(Context, to);
            string cc;
            if (!string.IsNullOrEmpty(ApprovalProperty.CC))
            {
                cc = ConvertRecipentStringToEmailsWithSemicolon(ApprovalProperty.CC);
                emailEntries["cc"] = cc;
            }

            if (!string.IsNullOrEmpty(ApprovalProperty.Subject))
            {
                TextWithReferenceTags subject = (TextWithReferenceTags)SerializeUtil.Deserialize(typeof(TextWithReferenceTags), ApprovalProperty.Subject);
                emailEntries["subject"] = SPHttpUtility.HtmlDecode(RemoveHtmlTag(subject.Text));
            }

            string body = string.Empty;
            if (!string.IsNullOrEmpty(ApprovalProperty.Body))
            {
                TextWithReferenceTags bodyPropertyWithReferenceTags = (TextWithReferenceTags)SerializeUtil.Deserialize(typeof(TextWithReferenceTags), ApprovalProperty.Body);
                body = BuildEmailBody(taskID, bodyPropertyWithReferenceTags.Text);
            }

            ISharePointService sharepointService = executionContext.GetService(typeof(ISharePointService)) as ISharePointService;
            sharepointService.SendEmail(WorkflowInstanceId, false, emailEntries, body);
        }

        /// <summary>
        /// Deserializes the stored recipient, resolves it against the current item to email
        /// addresses, and joins them with semicolons for the cc header.
        /// </summary>
        private string ConvertRecipentStringToEmailsWithSemicolon(string Recipient)
        {
            ElriFen.Workflow.Controls.Data.Recipient recipient = SerializeUtil.Deserialize(typeof(ElriFen.Workflow.Controls.Data.Recipient), Recipient) as ElriFen.Workflow.Controls.Data.Recipient;

            RecipientHandler recipientHandler = new RecipientHandler();
            recipientHandler.NodeParsers = GetRecipientParsers();
            recipientHandler.ListItem = this.WorkflowProperties.Item;
            recipientHandler.Recipient = recipient;

            return ConvertToStringWithSemicolon(recipientHandler.GetEmailRecipient());
        }

        /// <summary>
        /// Joins in order with ";" and no trailing separator: ["a", "b", "c"] gives "a;b;c", and an
        /// empty list gives an empty string.
        /// </summary>
        private string ConvertToStringWithSemicolon(List<string> values)
        {
            StringBuilder returnValue = new StringBuilder();
            foreach (string value in values)
            {
                if (returnValue.Length == 0)
                {
                    returnValue.Append(value);
                }
                else
                {
                    returnValue.Append(";").Append(value);
                }
            }

            return returnValue.ToString();
        }

        /// <summary>
        /// Formatting happens in two stages. First the resource text is formatted with the anchor's
        /// opening and closing markup as {0} and {1}, which leaves {0}, {1} and {2} inside the
        /// href. That text becomes the argument of defaultButton, and the final string.Format fills
        /// in the web URL, task list ID and task ID. For a resource text of "Click {0}here{1}" and
        /// task 7, "here" links to ApproveReject.aspx with List set to the task list ID and ID=7.
        /// The body is concatenated outside that Format, so braces in it are left alone.
        /// </summary>
        private string BuildEmailBody(int taskID, string text)
        {
            string prefixHtml = "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 3.2//EN\"><html><head><META NAME=\"Generator\" CONTENT=\"MS Exchange Server version 08.01.0240.003\"><meta http-equiv='Content-Type' content='text/html' /><style>.messageBody{font-family: Calibri, Verdana, Arial, Sans-Serif;font-size: 11pt;color: Black;}</style></head><body class='messageBody'><div align='right' width='100%'><span style='color: #26206b'><font face='Tahoma'>Workflow Notification</font><hr color='orange' style='color: orange; height: 1px;' size='1' /></span></div>";
            string additionalButton = string.Format(ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.EmailBody), "<span><a href='{0}/_layouts/ElriFen.Workflow/ApproveReject.aspx?List={1}&ID={2}'nw='true'>", "</a></span>");
            string defaultButton = string.Format("<font size='2' face='arial'><p>{0}<br></p></font><hr size='1' color='orange' style='height: 1px; color: orange' /></body></html>", additionalButton);
            string bodyWithHtml = ReplaceRichTextWithVariables(text);
            return prefixHtml + bodyWithHtml + string.Format(defaultButton, this.Context.Web.Url, this.WorkflowProperties.TaskList.ID.ToString(), taskID);
        }

        //Remove Html Tag
        private string RemoveHtmlTag(string RichText)
        {
            // Tokens are replaced first, so tags produced by the replacement are stripped too.
            string newStr = ReplaceRichTextWithVariables(RichText);
            // Matches an opening tag, its text and the closing tag with the same name, and keeps
            // only the text: "<b>Hi</b>" becomes "Hi". Attributes still match because the second
            // group takes them, as in "<span style='x'>Hi</span>". Only innermost pairs are
            // removed in one pass, so "<p><b>Hi</b></p>" becomes "<p>Hi</p>", and unpaired tags
            // such as <br> stay.
            Regex reg = new Regex("<([^<>]*)([^<>]*)>(?:([^<>]*))<\\/\\1>");
            newStr = reg.Replace(newStr, m => m.Groups[3].Value);

            return newStr;
        }

        /// <summary>
        /// Runs the text through TokenHandler against the current item with a new parser set from
        /// GetParsers.
        /// </summary>
        private string ReplaceRichTextWithVariables(string RichText)
        {
            //parse string
            return TokenHandler.AnalyseToken(this.WorkflowProperties.Item, RichText, GetParsers());
        }

        /// <summary>
        /// Like ConvertRecipentStringToEmailsWithSemicolon, but with the web set and returning
        /// people entries from GetPeopleRecipient; Execute terminates the workflow when this list
        /// is empty.
        /// </summary>
        private List<string> ConvertToUsers(string Recipient)
        {
            ElriFen.Workflow.Controls.Data.Recipient recipient = SerializeUtil.Deserialize(typeof(ElriFen.Workflow.Controls.Data.Recipient), Recipient) as ElriFen.Workflow.Controls.Data.Recipient;

            RecipientHandler recipientHandler = new RecipientHandler
            {
                Web = this.WorkflowProperties.Web,
                NodeParsers = GetRecipientParsers(),
                ListItem = this.WorkflowProperties.Item,
                Recipient = recipient
            };
            return recipientHandler.GetPeopleRecipient();
        }

        /// <summary>
        /// Builds a new collection on each call for text tokens, adding item fields, then workflow
        /// variables, then activation-property tokens, each with its own formatter.
        /// </summary>
        private ElriFen.SharePoint.ExpressionParser.NodeParserCollection GetParsers()
        {
            ElriFen.SharePoint.ExpressionParser.NodeParserCollection parsers = new ElriFen.SharePoint.ExpressionParser.NodeParserCollection(this.WorkflowProperties.Web);

            ElriFen.SharePoint.WebControls.ColumnPickerItemFormater itemFormater = new ElriFen.SharePoint.WebControls.ColumnPickerItemFormater("", new ElriFen.Workflow.Common.WorkflowKeyWords());
            ElriFen.SharePoint.ExpressionParser.FieldRegexParser itemParser = new ElriFen.SharePoint.ExpressionParser.FieldRegexParser(this.WorkflowProperties.Item, itemFormater);
            parsers.Add(itemParser);

            VariableRegParser variableParser = new VariableRegParser();
            variableParser.Variables = this.WorkflowVariables;
            variableParser.VariablesType = this.WorkflowVariablesType;
            variableParser.NodeFormater = new ElriFen.Workflow.Common.VariablesPickerItemFormater(new ElriFen.Workflow.Common.WorkflowKeyWords());
            parsers.Add(variableParser);

            ElriFen.Workflow.Common.SpecialPickerItemFormater specialItemFormater = new ElriFen.Workflow.Common.SpecialPickerItemFormater();
            ElriFen.Workflow.Common.SpecialNodeRegexParser spNodeRegexParser = new ElriFen.Workflow.Common.SpecialNodeRegexParser(this.WorkflowProperties, specialItemFormater);
            parsers.Add(spNodeRegexParser);

            return parsers;
        }

        /// <summary>
        /// Recipient counterpart of GetParsers: the same three sources are added in the same order,
        /// but through the node parser and handlers that RecipientHandler uses.
        /// </summary>
        private ElriFen.SharePoint.ExpressionParser.NodeParserCollection GetRecipientParsers()
        {
            ElriFen.SharePoint.ExpressionParser.NodeParserCollection parsers = new ElriFen.SharePoint.ExpressionParser.NodeParserCollection(this.WorkflowProperties.Web);

            ElriFen.SharePoint.WebControls.ColumnPickerItemFormater itemFormater = new ElriFen.SharePoint.WebControls.ColumnPickerItemFormater("", new ElriFen.Workflow.Common.WorkflowKeyWords());
            ElriFen.SharePoint.ExpressionParser.FieldNodeParser itemParser = new ElriFen.SharePoint.ExpressionParser.FieldNodeParser(this.WorkflowProperties.Item, itemFormater);
            parsers.Add(itemParser);

            WorkflowVariableHandler variableParser = new WorkflowVariableHandler();
            variableParser.Variables = this.WorkflowVariables;
            variableParser.VariablesType = this.WorkflowVariablesType;
            variableParser.NodeFormater = new VariablesPickerItemFormater(new WorkflowKeyWords());
            parsers.Add(variableParser);

            SpecialPickerItemFormater specialItemFormater = new SpecialPickerItemFormater(new WorkflowKeyWords());
            SPWorkflowActivationPropertiesHandler spNodeRegexParser = new SPWorkflowActivationPropertiesHandler(this.WorkflowProperties, specialItemFormater);
            parsers.Add(spNodeRegexParser);

            return parsers;
        }

        /// <summary>
        /// Resource keys for the termination message when no approver resolves, and for the email
        /// text whose {0} and {1} become the link's opening and closing markup.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string NoApprover = "Control_CreateApprovalHistoryAndSendEmailActivityl_NoApprover";
            public static readonly string EmailBody = "Control_CreateApprovalHistoryAndSendEmailActivity_EmailBody";
        }
    }
}
