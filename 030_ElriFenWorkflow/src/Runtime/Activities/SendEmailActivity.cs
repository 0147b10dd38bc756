/*
 * Sends one workflow email. EmailConfig is deserialized into a SendEmailParameter, and its To and
 * CC recipients are resolved against the workflow's web and item. The subject and body tokens are
 * then replaced from three sources: the item's columns, the workflow variables and the activation
 * properties. The finished headers and body go to the ISharePointService taken from the execution
 * context. The activity always closes in the same Execute call, and it sends nothing when no To
 * address resolves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using ElriFen.SharePoint.ExpressionParser;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Model.Activities;
using Activity = System.Workflow.ComponentModel.Activity;

namespace ElriFen.Workflow.Runtime.Activities
{
    /// <summary>
    /// The send-mail step: resolves the recipients on the workflow's item, replaces the column,
    /// variable and special-value tokens of the subject and body, and sends the mail through the
    /// workflow's SharePoint service.
    /// </summary>
    public class SendEmailActivity : Activity
    {
        /// <summary>
        /// Each value is registered as a dependency property, so the workflow can bind it from
        /// outside. The getters below only read these slots back through GetValue.
        /// </summary>
        public static DependencyProperty EmailConfigProperty = DependencyProperty.Register("EmailConfig", typeof(string), typeof(SendEmailActivity));
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(SendEmailActivity));
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(SendEmailActivity));
        /// <summary>
        /// The workflow's variable values. They are handed, together with WorkflowVariablesType, to
        /// both parser collections built below.
        /// </summary>
        public static DependencyProperty WorkflowVariablesProperty = DependencyProperty.Register("WorkflowVariables", typeof(Hashtable), typeof(SendEmailActivity));
        public static DependencyProperty WorkflowVariablesTypeProperty = DependencyProperty.Register("WorkflowVariablesType", typeof(Hashtable), typeof(SendEmailActivity));

        /// <summary>The step's SendEmailParameter as XML.</summary>
        public string EmailConfig
        {
            get { return (string)GetValue(EmailConfigProperty); }
            set { SetValue(EmailConfigProperty, value); }
        }

        public WorkflowContext Context
        {
            get { return (WorkflowContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public SPWorkflowActivationProperties WorkflowProperties
        {
            get { return (SPWorkflowActivationProperties)GetValue(WorkflowPropertiesProperty); }
            set { SetValue(WorkflowPropertiesProperty, value); }
        }

        public Hashtable WorkflowVariables
        {
            get { return (Hashtable)GetValue(WorkflowVariablesProperty); }
            set { SetValue(WorkflowVariablesProperty, value); }
        }

        public Hashtable WorkflowVariablesType
        {
            get { return (Hashtable)GetValue(WorkflowVariablesTypeProperty); }
            set { SetValue(WorkflowVariablesTypeProperty, value); }
        }

        /// <summary>
        /// Runs synchronously: every path returns Closed, so nothing waits on an event or a later
        /// callback. EmailConfig must hold a SendEmailParameter as XML before this runs.
        /// </summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            SendEmailParameter parameter = (SendEmailParameter)SerializeUtil.Deserialize(typeof(SendEmailParameter), EmailConfig);
            // Addresses are joined with ";". Example: a resolved ["a@x", "b@y"] becomes "a@x;b@y".
            // An empty list gives "", which ends the step without sending.
            string to = string.Join(";", Resolve(parameter.To).ToArray());
            if (to.Length == 0)
            {
                return ActivityExecutionStatus.Closed;
            }

            StringDictionary headers = new StringDictionary();
            headers["to"] = to;
            // A null CC resolves to an empty list, so the cc header is only set when at least one
            // address resolved.
            string cc = string.Join(";", Resolve(parameter.CC).ToArray());
            if (cc.Length > 0)
            {
                headers["cc"] = cc;
            }
            // The subject is token-replaced first, then passed through
            // ProjectGlobal.RemoveFullHtmlTag, then HTML-decoded so that an entity such as "&amp;"
            // ends as "&" in the plain-text header. The body, by contrast, is only token-replaced.
            headers["subject"] = SPHttpUtility.HtmlDecode(ProjectGlobal.RemoveFullHtmlTag(ReplaceTokens(parameter.SubjectValue)));
            string body = ReplaceTokens(parameter.BodyValue);

            // The service comes from the execution context rather than a field, so it is looked up
            // again on every run.
            ISharePointService service = (ISharePointService)executionContext.GetService(typeof(ISharePointService));
            service.SendEmail(WorkflowInstanceId, true, headers, body);
            return ActivityExecutionStatus.Closed;
        }

        /// <summary>
        /// Returns the resolved addresses for one recipient setting. A null recipient gives an
        /// empty list instead of reaching RecipientHandler, which is how an unset CC is skipped.
        /// </summary>
        private List<string> Resolve(Recipient recipient)
        {
            if (recipient == null)
            {
                return new List<string>();
            }
            // The handler works on the workflow's current web and item and gets the typed value
            // parsers, not the text parsers, for column and variable recipients.
            RecipientHandler handler = new RecipientHandler
            {
                Web = WorkflowProperties.Web,
                ListItem = WorkflowProperties.Item,
                NodeParsers = ValueParsers(WorkflowProperties, WorkflowVariables, WorkflowVariablesType),
                Recipient = recipient
            };
            return handler.GetEmailRecipient();
        }

        /// <summary>
        /// A null text object or empty text both give "", so an unset subject or body sends as
        /// empty rather than failing.
        /// </summary>
        private string ReplaceTokens(TextWithReferenceTags text)
        {
            if (text == null || string.IsNullOrEmpty(text.Text))
            {
                return string.Empty;
            }
            // Tokens are resolved against the workflow's item using the display-text parsers from
            // TextParsers.
            return TokenHandler.AnalyseToken(WorkflowProperties.Item, text.Text, TextParsers(WorkflowProperties, WorkflowVariables, WorkflowVariablesType));
        }

        /// <summary>Item columns, variables and special values as typed values (for recipients and conditions).</summary>
        internal static NodeParserCollection ValueParsers(SPWorkflowActivationProperties properties, Hashtable variables, Hashtable variablesType)
        {
            // The collection is created with the activation properties' web, so Web must be set on
            // the properties passed in.
            NodeParserCollection parsers = new NodeParserCollection(properties.Web);
            parsers.Add(new FieldNodeParser(properties.Item, new ColumnPickerItemFormater("", new WorkflowKeyWords())));
            parsers.Add(new WorkflowVariableHandler
            {
                Variables = variables,
                VariablesType = variablesType,
                NodeFormater = new VariablesPickerItemFormater(new WorkflowKeyWords())
            });
            parsers.Add(new SPWorkflowActivationPropertiesHandler(properties, new SpecialPickerItemFormater(new WorkflowKeyWords())));
            return parsers;
        }

        /// <summary>The same three sources as display text (for subjects and bodies).</summary>
        internal static NodeParserCollection TextParsers(SPWorkflowActivationProperties properties, Hashtable variables, Hashtable variablesType)
        {
            NodeParserCollection parsers = new NodeParserCollection(properties.Web);
            parsers.Add(new FieldRegexParser(properties.Item, new ColumnPickerItemFormater("", new WorkflowKeyWords())));
            parsers.Add(new VariableRegParser
            {
                Variables = variables,
                VariablesType = variablesType,
                NodeFormater = new VariablesPickerItemFormater(new WorkflowKeyWords())
            });
            parsers.Add(new SpecialNodeRegexParser(properties, new SpecialPickerItemFormater(new WorkflowKeyWords())));
            return parsers;
        }
    }
}
