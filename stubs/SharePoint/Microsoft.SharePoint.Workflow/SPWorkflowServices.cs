// Stand-in for SharePoint's workflow services: what the activities of one workflow instance get from
// ActivityExecutionContext.GetService (e-mail, item events; tasks in SPWorkflowServices.Tasks.cs).
using System;
using System.Collections.Specialized;
using System.Net.Mail;

namespace Microsoft.SharePoint.Workflow
{
    internal sealed partial class SPWorkflowServices : ISharePointService, IListItemService
    {
        private readonly SPWorkflowActivationProperties properties;

        internal SPWorkflowServices(SPWorkflowActivationProperties properties)
        {
            this.properties = properties;
        }

        // Sent with System.Net.Mail, which takes the server or pickup folder from the application's
        // <system.net><mailSettings> configuration.
        public void SendEmail(Guid workflowId, bool includeStatus, StringDictionary headers, string body)
        {
            if (headers == null || string.IsNullOrEmpty(headers["to"]))
            {
                throw new ArgumentException("The e-mail has no recipient.", "headers");
            }
            using (MailMessage message = new MailMessage())
            {
                message.From = new MailAddress(string.IsNullOrEmpty(headers["from"]) ? "workflow@localhost" : headers["from"]);
                AddAddresses(message.To, headers["to"]);
                AddAddresses(message.CC, headers["cc"]);
                AddAddresses(message.Bcc, headers["bcc"]);
                message.Subject = headers["subject"] ?? string.Empty;
                message.Body = body ?? string.Empty;
                message.IsBodyHtml = true;
                using (SmtpClient client = new SmtpClient())
                {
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
    }
}
