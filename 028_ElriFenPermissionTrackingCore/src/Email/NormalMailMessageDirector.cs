/*
 * Assembles an alert notification mail by driving a SharePointMailMessageBuilder through a fixed
 * sequence: sender, recipients, reply-to, subject, body and then the custom alert headers. The
 * alert values go to the builder at construction. The message values are kept until
 * GenerateMailMessage runs.
 */
using System.Collections.Generic;
using System.Net.Mail;

namespace ElriFen.PermissionTracking.Core.Email
{
    public class NormalMailMessageDirector: IMailMessageDirector
    {
        private readonly string body;

        private readonly string fromAddress;

        private readonly string fromDisplayName;

        private readonly IMailMessageBuilder mailMessageBuilder;

        private readonly string replyToAddress;

        private readonly string subject;

        private readonly List<string> toAddresses;

        public NormalMailMessageDirector(string alertTitle, System.Guid alertId, string alertServerType, string alertWebUrl, string mailer, string fromDisplayName, string fromAddress, List<string> toAddresses, string replyToAddress, string subject, string body)
        {
            // There is one builder per director, so each GenerateMailMessage call adds recipients
            // and headers again to the same MailMessage.
            this.mailMessageBuilder = new SharePointMailMessageBuilder(alertTitle, alertId, alertServerType, alertWebUrl, mailer);
            this.fromDisplayName = fromDisplayName;
            this.fromAddress = fromAddress;
            this.toAddresses = toAddresses;
            this.replyToAddress = replyToAddress;
            this.subject = subject;
            this.body = body;
        }

        public System.Net.Mail.MailMessage GenerateMailMessage()
        {
            this.mailMessageBuilder.BuildFrom(fromAddress, fromDisplayName);

            this.mailMessageBuilder.BuildToAddress(toAddresses);

            this.mailMessageBuilder.BuildReplyToAddress(replyToAddress);

            this.mailMessageBuilder.BuildSuject(subject);

            this.mailMessageBuilder.BuildBody(body);

            // Must come after BuildFrom, because the Message-ID header takes its host from the
            // From address. An empty fromAddress leaves From unset, and then this step fails.
            this.mailMessageBuilder.BuildHeader();

            return this.mailMessageBuilder.GetMailMessage();
        }
    }
}
