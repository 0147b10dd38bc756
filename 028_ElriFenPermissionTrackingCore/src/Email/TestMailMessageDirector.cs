/*
 * Builds a test mail that goes from the configured sender back to that same address, using a
 * builder with empty alert values. Unlike NormalMailMessageDirector, it sets no reply-to and never
 * calls BuildHeader, so the message carries no alert headers and no custom Message-ID.
 */
using System.Collections.Generic;
using System.Net.Mail;

namespace ElriFen.PermissionTracking.Core.Email
{
    public class TestMailMessageDirector: IMailMessageDirector
    {
        private readonly string body;

        private readonly string fromAddress;

        private readonly string fromDisplayName;

        private readonly IMailMessageBuilder mailMessageBuilder;

        private readonly string subject;

        public TestMailMessageDirector(string fromDisplayName, string fromAddress, string subject, string body)
        {
            this.mailMessageBuilder = new SharePointMailMessageBuilder();
            this.fromDisplayName = fromDisplayName;
            this.fromAddress = fromAddress;
            this.subject = subject;
            this.body = body;
        }

        public MailMessage GenerateMailMessage()
        {
            this.mailMessageBuilder.BuildFrom(fromAddress, fromDisplayName);

            var toAddresses = new List<string>();
            // The sender address is the only recipient. If it is empty, BuildToAddress skips it
            // and the message has no recipient.
            toAddresses.Add(this.fromAddress);

            this.mailMessageBuilder.BuildToAddress(toAddresses);

            this.mailMessageBuilder.BuildSuject(subject);

            this.mailMessageBuilder.BuildBody(body);

            return this.mailMessageBuilder.GetMailMessage();
        }
    }
}
