/*
 * Runs the request-data step as its own composite. Execute creates the task, fills To, Subject and
 * Body, then runs the mail child. Each child's close comes back through OnEvent, which either
 * closes the step or runs the task-change wait again in a new execution context. The children are
 * reached by index, the mail at 0 and the wait at 1, so BeforeCreateChildren must keep that order.
 * The data entered comes back through the task's extended property under VARIABLESMAPPINGKEY, and
 * Answered copies it into the workflow variables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Workflow.ComponentModel;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WorkflowActions;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Model.Activities;
using Activity = System.Workflow.ComponentModel.Activity;
using RequestDataPage = ElriFen.Workflow.Layouts.ApplicationPages.RequestDataActivity;

namespace ElriFen.Workflow.Runtime.Activities
{
    /// <summary>
    /// The request-data step of a published workflow: it gives the person asked a task that holds the
    /// data asked for (the task's extended property the request-data form reads and fills), mails the
    /// link to that form (SendEmailForReqeustData), waits until the form has completed the task, and
    /// puts the values entered into their workflow variables.
    /// </summary>
    public class RequestDataActivity : CompositeActivity, IActivityBuilder,
        IActivityEventListener<ActivityExecutionStatusChangedEventArgs>
    {
        public static DependencyProperty RequestConfigProperty = DependencyProperty.Register("RequestConfig", typeof(string), typeof(RequestDataActivity));
        public static DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(WorkflowContext), typeof(RequestDataActivity));
        public static DependencyProperty WorkflowPropertiesProperty = DependencyProperty.Register("WorkflowProperties", typeof(SPWorkflowActivationProperties), typeof(RequestDataActivity));
        public static DependencyProperty WorkflowVariablesProperty = DependencyProperty.Register("WorkflowVariables", typeof(Hashtable), typeof(RequestDataActivity));
        public static DependencyProperty WorkflowVariablesTypeProperty = DependencyProperty.Register("WorkflowVariablesType", typeof(Hashtable), typeof(RequestDataActivity));
        /// <summary>
        /// Set by Execute from the task service. The mail child and the wait's ItemId binding both
        /// read it.
        /// </summary>
        public static DependencyProperty TaskIdProperty = DependencyProperty.Register("TaskId", typeof(int), typeof(RequestDataActivity));
        public static DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(string), typeof(RequestDataActivity));
        public static DependencyProperty SubjectProperty = DependencyProperty.Register("Subject", typeof(string), typeof(RequestDataActivity));
        public static DependencyProperty BodyProperty = DependencyProperty.Register("Body", typeof(string), typeof(RequestDataActivity));

        /// <summary>The step's RequestDataConfig as XML.</summary>
        public string RequestConfig
        {
            get { return (string)GetValue(RequestConfigProperty); }
            set { SetValue(RequestConfigProperty, value); }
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

        /// <summary>The task written for this run.</summary>
        public int TaskId
        {
            get { return (int)GetValue(TaskIdProperty); }
            set { SetValue(TaskIdProperty, value); }
        }

        public string To
        {
            get { return (string)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public string Subject
        {
            get { return (string)GetValue(SubjectProperty); }
            set { SetValue(SubjectProperty, value); }
        }

        public string Body
        {
            get { return (string)GetValue(BodyProperty); }
            set { SetValue(BodyProperty, value); }
        }

        /// <summary>
        /// Read from a freshly deserialized config on each access, and bound to the mail child's
        /// EnableSendEmail.
        /// </summary>
        public bool EnableSendEmail
        {
            get { return Config.PropertyEnableSendEmail; }
        }

        public Guid TaskListId
        {
            // The wait watches the workflow's own task list, which is where Execute creates the
            // task.
            get { return WorkflowProperties.TaskList.ID; }
        }

        private RequestDataConfig Config
        {
            // Every read deserializes RequestConfig again, so Execute reads it once into a local.
            get { return (RequestDataConfig)SerializeUtil.Deserialize(typeof(RequestDataConfig), RequestConfig); }
        }

        public void BeforeCreateChildren(RootWorkflowActivityWithData rootActivity)
        {
            SendEmailForReqeustData mail = new SendEmailForReqeustData();
            mail.Name = Name + "_Mail";
            Bind(mail, SendEmailForReqeustData.ToProperty, "To");
            Bind(mail, SendEmailForReqeustData.SubjectProperty, "Subject");
            Bind(mail, SendEmailForReqeustData.BodyProperty, "Body");
            Bind(mail, SendEmailForReqeustData.TaskIdProperty, "TaskId");
            Bind(mail, SendEmailForReqeustData.WorkflowPropertiesProperty, "WorkflowProperties");
            Bind(mail, SendEmailForReqeustData.EnableSendEmailProperty, "EnableSendEmail");
            // Index 0 in EnabledActivities; Execute runs it first.
            Activities.Add(mail);

            WaitForItemChangedActivity taskChanged = new WaitForItemChangedActivity();
            taskChanged.Name = Name + "_TaskChanged";
            Bind(taskChanged, WaitForItemChangedActivity.__ContextProperty, "Context");
            Bind(taskChanged, WaitForItemChangedActivity.ItemIdProperty, "TaskId");
            Bind(taskChanged, WaitForItemChangedActivity.ListGuidProperty, "TaskListId");
            // Index 1. It is run only through a new execution context each round, because a closed
            // activity can't run again in the same context.
            Activities.Add(taskChanged);
        }

        /// <summary>
        /// Nothing follows the node's children; this step has no branches to place.
        /// </summary>
        public void AfterCreateChildren(RootWorkflowActivityWithData rootActivity)
        {
        }

        /// <summary>Writes the task and its mail's recipient and texts, then sends the mail.</summary>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            RequestDataConfig config = Config;
            // A null DataFrom becomes an empty Recipient, which leaves the handler with no people.
            RecipientHandler recipients = new RecipientHandler
            {
                Web = WorkflowProperties.Web,
                ListItem = WorkflowProperties.Item,
                NodeParsers = SendEmailActivity.ValueParsers(WorkflowProperties, WorkflowVariables, WorkflowVariablesType),
                Recipient = config.DataFrom ?? new Recipient()
            };
            List<string> people = recipients.GetPeopleRecipient();
            // Only the first person found is assigned, and with none AssignedTo is null. The
            // task's own notification is off because the mail child sends the step's mail.
            SPWorkflowTaskProperties task = new SPWorkflowTaskProperties
            {
                Title = config.PropertyTaskName,
                AssignedTo = people.Count > 0 ? people[0] : null,
                SendEmailNotification = false
            };
            // The form reads the data to ask for from this property. A null mapping is stored as
            // an empty list.
            task.ExtendedProperties[RequestDataPage.VARIABLESMAPPINGKEY] = SerializeUtil.Seralize(config.ContentFieldsMapping ?? new List<DataVariablePair>());
            ITaskService taskService = (ITaskService)executionContext.GetService(typeof(ITaskService));
            // The returned item ID goes into TaskId, which the children read through their
            // bindings.
            TaskId = taskService.CreateTaskWithContentType(Guid.NewGuid(), task, null, null);

            // All email recipients are joined with semicolons, so two addresses a and b give
            // "a;b".
            To = string.Join(";", recipients.GetEmailRecipient().ToArray());
            // For the subject, tokens are replaced, then HTML tags are removed and entities
            // decoded, leaving plain text. The body keeps its markup.
            Subject = SPHttpUtility.HtmlDecode(ProjectGlobal.RemoveFullHtmlTag(ReplaceTokens(config.EmailSubject)));
            Body = ReplaceTokens(config.EmailBody);

            // The step stays Executing until OnEvent closes it.
            RunChild(executionContext, EnabledActivities[0]);
            return ActivityExecutionStatus.Executing;
        }

        /// <summary>After the mail and after each change of the task: done once the form completed it, else wait again.</summary>
        void IActivityEventListener<ActivityExecutionStatusChangedEventArgs>.OnEvent(object sender, ActivityExecutionStatusChangedEventArgs e)
        {
            ActivityExecutionContext context = (ActivityExecutionContext)sender;
            // Unregistered at once, so that a later run of the same child can't deliver its close
            // twice; RunChild registers it again.
            e.Activity.UnregisterForStatusChange(Activity.ClosedEvent, this);
            // Only a wait round runs in a context of its own, and completing it here keeps rounds
            // from piling up. For the mail child, no such context is found.
            ActivityExecutionContext iteration = context.ExecutionContextManager.GetExecutionContext(e.Activity);
            if (iteration != null)
            {
                context.ExecutionContextManager.CompleteExecutionContext(iteration);
            }
            // A cancel in progress also ends here, once the cancelled child has closed.
            if (ExecutionStatus == ActivityExecutionStatus.Canceling || Answered())
            {
                context.CloseActivity();
                return;
            }
            // Not answered yet, so a new round of the wait starts; a task edited but not completed
            // leads to one more round.
            ActivityExecutionContext wait = context.ExecutionContextManager.CreateExecutionContext(EnabledActivities[1]);
            RunChild(wait, wait.Activity);
        }

        /// <summary>
        /// If a wait round is running, it is cancelled and the step stays Canceling until OnEvent
        /// closes it. With no round running, the step closes at once.
        /// </summary>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            foreach (Activity child in GetDynamicActivities(EnabledActivities[1]))
            {
                executionContext.CancelActivity(child);
                return ActivityExecutionStatus.Canceling;
            }
            return ActivityExecutionStatus.Closed;
        }

        private void RunChild(ActivityExecutionContext context, Activity child)
        {
            // Registered before executing, so that the close always reaches OnEvent.
            child.RegisterForStatusChange(Activity.ClosedEvent, this);
            context.ExecuteActivity(child);
        }

        /// <summary>True when the task is completed; the values entered then go into their variables.</summary>
        private bool Answered()
        {
            // The task item is read again on every change, so each round sees its current status.
            SPListItem task = WorkflowProperties.TaskList.GetItemById(TaskId);
            Hashtable data = SPWorkflowTask.GetExtendedPropertiesAsHashtable(task);
            // Any other status, including none, means not answered and leads to another wait.
            if (Convert.ToString(data["TaskStatus"]) != "Completed")
            {
                return false;
            }
            // A missing value, or one that isn't a list of pairs, gives null through `as`. No
            // variable is then set, but the step still counts as answered.
            List<DataVariablePair> pairs = SerializeUtil.Deserialize(typeof(List<DataVariablePair>), Convert.ToString(data[RequestDataPage.VARIABLESMAPPINGKEY])) as List<DataVariablePair>;
            if (pairs != null && WorkflowVariables != null)
            {
                foreach (DataVariablePair pair in pairs)
                {
                    // Pairs without a variable name are skipped. The others overwrite their
                    // variable, so "42" for an Integer variable becomes 42.
                    if (!string.IsNullOrEmpty(pair.VariableName))
                    {
                        // Without a type table, every value is stored as a string.
                        WorkflowVariables[pair.VariableName] = ToVariableValue(pair.DataValue, WorkflowVariablesType == null ? null : WorkflowVariablesType[pair.VariableName]);
                    }
                }
            }
            return true;
        }

        private static object ToVariableValue(string value, object fieldType)
        {
            // Empty values and variables without an SPFieldType keep the string unchanged.
            if (string.IsNullOrEmpty(value) || !(fieldType is SPFieldType))
            {
                return value;
            }
            switch ((SPFieldType)fieldType)
            {
                case SPFieldType.Integer:
                    // Parsed in the invariant culture, so "3.5" becomes 3.5 for Number. Text in
                    // another format throws here.
                    return int.Parse(value, CultureInfo.InvariantCulture);
                case SPFieldType.Number:
                case SPFieldType.Currency:
                    return double.Parse(value, CultureInfo.InvariantCulture);
                case SPFieldType.Boolean:
                    // bool.Parse accepts only true or false, in any letter case.
                    return bool.Parse(value);
                case SPFieldType.DateTime:
                    return DateTime.Parse(value, CultureInfo.InvariantCulture);
                default:
                    // Every other type keeps the string.
                    return value;
            }
        }

        private string ReplaceTokens(TextWithReferenceTags text)
        {
            // Null or empty text gives an empty string, so the mail gets an empty subject or body.
            if (text == null || string.IsNullOrEmpty(text.Text))
            {
                return string.Empty;
            }
            // Tokens are resolved against the workflow's item and variables with the same parsers
            // SendEmailActivity uses.
            return TokenHandler.AnalyseToken(WorkflowProperties.Item, text.Text, SendEmailActivity.TextParsers(WorkflowProperties, WorkflowVariables, WorkflowVariablesType));
        }

        private void Bind(Activity activity, DependencyProperty property, string path)
        {
            // Binds to this activity's own property path, so the children share the values set in
            // Execute.
            activity.SetBinding(property, new ActivityBind(Name, path));
        }
    }
}
