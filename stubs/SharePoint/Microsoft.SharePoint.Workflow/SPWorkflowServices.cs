// Stand-in for SharePoint's workflow services: what the activities of one workflow instance get from
// ActivityExecutionContext.GetService: e-mail, tasks in the workflow's task list (assigned to the site's user of
// the login, an extended property in the task-list column its key names, else in the task's property bag), and
// waits for changes of an item.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;

namespace Microsoft.SharePoint.Workflow
{
    internal sealed partial class SPWorkflowServices : ISharePointService, ITaskService, IListItemService
    {
        private readonly SPWorkflowActivationProperties properties;

        internal SPWorkflowServices(SPWorkflowActivationProperties properties)
        {
            this.properties = properties;
        }

        // Sent with System.Net.Mail, as the application's <system.net><mailSettings><smtp> configuration says
        // (a server, or a pickup folder: Mono's SmtpClient does not apply that setting itself).
        public void SendEmail(Guid workflowId, bool includeStatus, StringDictionary headers, string body)
        {
            if (headers == null || string.IsNullOrEmpty(headers["to"]))
            {
                throw new ArgumentException("The e-mail has no recipient.", "headers");
            }
            // In this stub the SMTP settings come from the application's configuration file;
            // SharePoint takes the outgoing server and sender from the farm's outgoing e-mail
            // settings.
            SmtpSection settings = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
            using (MailMessage message = new MailMessage())
            {
                string from = headers["from"];
                if (string.IsNullOrEmpty(from))
                {
                    from = settings != null && !string.IsNullOrEmpty(settings.From) ? settings.From : "workflow@localhost";
                }
                message.From = new MailAddress(from);
                AddAddresses(message.To, headers["to"]);
                AddAddresses(message.CC, headers["cc"]);
                AddAddresses(message.Bcc, headers["bcc"]);
                message.Subject = headers["subject"] ?? string.Empty;
                message.Body = body ?? string.Empty;
                message.IsBodyHtml = true;
                using (SmtpClient client = new SmtpClient())
                {
                    if (settings != null && settings.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        client.PickupDirectoryLocation = settings.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    }
                    client.Send(message);
                }
            }
        }

        public void InitializeForEvent(Guid id, Guid listId, int itemId)
        {
            SPWorkflowHost.Subscribe(properties.WorkflowId, id, listId, itemId);
        }

        private static void AddAddresses(MailAddressCollection addresses, string list)
        {
            if (string.IsNullOrEmpty(list))
            {
                return;
            }
            foreach (string address in list.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (address.Trim().Length > 0)
                {
                    addresses.Add(address.Trim());
                }
            }
        }

        /// <summary>
        /// specialPermissions is ignored in this stub, so the new task keeps the task list's
        /// permissions; SharePoint grants the listed permissions on the task item.
        /// </summary>
        public int CreateTaskWithContentType(Guid taskId, SPWorkflowTaskProperties properties, string taskContentTypeId, HybridDictionary specialPermissions)
        {
            SPList taskList = this.properties.TaskList;
            if (taskList == null)
            {
                throw new InvalidOperationException("The workflow has no task list.");
            }
            SPListItem task = taskList.Items.Add();
            if (!string.IsNullOrEmpty(taskContentTypeId) && taskList.ContentTypes.BestMatch(new SPContentTypeId(taskContentTypeId)) != SPContentTypeId.Empty)
            {
                task["ContentTypeId"] = taskList.ContentTypes.BestMatch(new SPContentTypeId(taskContentTypeId)).ToString();
            }
            Set(taskList, task, "Title", properties.Title);
            if (!string.IsNullOrEmpty(properties.AssignedTo))
            {
                SPUser user = taskList.ParentWeb.EnsureUser(properties.AssignedTo);
                Set(taskList, task, "AssignedTo", new SPFieldUserValue(taskList.ParentWeb, user.ID, user.Name).ToString());
            }
            Set(taskList, task, "WorkflowInstanceID", this.properties.WorkflowId.ToString("B"));
            Set(taskList, task, "WorkflowListId", this.properties.ListId.ToString("B"));
            Set(taskList, task, "WorkflowItemId", this.properties.ItemId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Set(taskList, task, "TaskId", taskId.ToString("B"));
            Hashtable extended = task.Properties;
            foreach (DictionaryEntry entry in properties.ExtendedProperties)
            {
                string key = Convert.ToString(entry.Key);
                if (taskList.Fields.ContainsField(key))
                {
                    task[key] = entry.Value;
                }
                else
                {
                    extended[key] = entry.Value == null ? null : Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            task.Update();
            return task.ID;
        }

        // The task list gets a text column for a value it has no column for.
        private static void Set(SPList list, SPListItem item, string name, string value)
        {
            if (value == null)
            {
                return;
            }
            if (!list.Fields.ContainsField(name))
            {
                list.Fields.Add(name, SPFieldType.Note, false);
            }
            item[name] = value;
        }
    }
}
