/*
 * Builds one System.Net.Mail.MailMessage step by step for the directors. The message has an HTML
 * body, UTF-8 subject, body and addresses, and alert headers. Each Build method writes part of the
 * same message, which is created in the constructor. GetMailMessage returns that same object.
 * Empty addresses are skipped, not rejected.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;

namespace ElriFen.PermissionTracking.Core.Email
{
    public class SharePointMailMessageBuilder : IMailMessageBuilder
    {
        private readonly string alertServerType;

        private readonly string alertTitle;

        private readonly string alertWebUrl;

        private readonly MailMessage mailMessage;

        private readonly string mailer;

        private Guid alertId;

        /// <summary>
        /// Generated once per builder, so every message taken from this builder carries the same
        /// Message-ID.
        /// </summary>
        private Guid messageId;

        public SharePointMailMessageBuilder(string alertTitle, Guid alertId, string alertServerType, string alertWebUrl, string mailer)
        {
            mailMessage = new MailMessage();
            this.alertTitle = alertTitle;
            this.alertId = alertId;
            this.alertServerType = alertServerType;
            this.alertWebUrl = alertWebUrl;
            this.mailer = mailer;
            this.messageId = System.Guid.NewGuid();
            this.mailMessage.IsBodyHtml = true;
        }

        /// <summary>
        /// Used by TestMailMessageDirector, which never calls BuildHeader, so the empty alert
        /// values are not written out there.
        /// </summary>
        public SharePointMailMessageBuilder()
            : this(string.Empty, Guid.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        /// <summary>
        /// With no display name, the address serves as its own display name. With no address, From
        /// stays unset whatever the display name is.
        /// </summary>
        public void BuildFrom(string fromAddress, string fromDisplayName)
        {
            //prepare From.
            if (string.IsNullOrEmpty(fromDisplayName))
            {
                if (!string.IsNullOrEmpty(fromAddress))
                {
                    mailMessage.From = new MailAddress(fromAddress, fromAddress, Encoding.UTF8);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(fromAddress))
                {
                    mailMessage.From = new MailAddress(fromAddress, fromDisplayName, Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// Null or empty entries are skipped, and each address is also used as its display name. A
        /// null list throws from the foreach.
        /// </summary>
        public void BuildToAddress(List<string> toAddresses)
        {
            //prepare To.
            foreach (string address in toAddresses)
            {
                if (!string.IsNullOrEmpty(address))
                {
                    mailMessage.To.Add(new MailAddress(address, address, Encoding.UTF8));
                }
            }
        }

        /// <summary>
        /// Follows the same rules as BuildToAddress, but for the CC list; neither director calls
        /// it.
        /// </summary>
        public void BuildCCAddress(List<string> ccAddresses)
        {
            //prepare CC.
            foreach (string address in ccAddresses)
            {
                if (!string.IsNullOrEmpty(address))
                {
                    mailMessage.CC.Add(new MailAddress(address, address, Encoding.UTF8));
                }
            }
        }

        public void BuildReplyToAddress(string replyToAddress)
        {
            //prepare ReplyTo.
            if (!string.IsNullOrEmpty(replyToAddress))
            {
                mailMessage.ReplyTo = new MailAddress(replyToAddress, replyToAddress, Encoding.UTF8);
            }
        }

        public void BuildSuject(string subject)
        {
            //prepare subject.
            mailMessage.Subject = subject;
            mailMessage.SubjectEncoding = Encoding.UTF8;
        }

        public void BuildBody(string body)
        {
            //prepare body.
            mailMessage.Body = body;
            mailMessage.BodyEncoding = Encoding.UTF8;
        }

        public void BuildDeliveryNotificationOptions(DeliveryNotificationOptions deliveryNotificationOptions)
        {
            mailMessage.DeliveryNotificationOptions = deliveryNotificationOptions;
        }

        public void BuildPriority(MailPriority mailPriority)
        {
            mailMessage.Priority = mailPriority;
        }

        /// <summary>
        /// Requires From to be set, because the Message-ID host is read from it. Title and URL are
        /// written as encoded words so that non-ASCII text survives the header. The alert ID uses
        /// the braced GUID form. Calling this twice adds every header a second time.
        /// </summary>
        public void BuildHeader()
        {
            //prepare email custom header.
            mailMessage.Headers.Add("X-AlertTitle", ConvertUTF8Base64Format(alertTitle));
            mailMessage.Headers.Add("X-AlertId", alertId.ToString("B"));
            mailMessage.Headers.Add("X-AlertServerType", alertServerType);
            mailMessage.Headers.Add("X-AlertWebUrl", ConvertUTF8Base64Format(alertWebUrl));
            // Message-ID takes the form "<constant-{messageId}@host>", where host is the part of
            // the From address after the @.
            mailMessage.Headers.Add("Message-ID", string.Format("<3BD50098E401463AA228377848493927-{0}@{1}>", messageId.ToString("B"), mailMessage.From.Host));
            mailMessage.Headers.Add("X-Mailer", mailer);
        }

        public MailMessage GetMailMessage()
        {
            return mailMessage;
        }

        /// <summary>
        /// Encodes the input as an RFC 2047 encoded word. For example, "Hi" becomes the UTF-8 bytes
        /// 0x48 0x69, which are Base64 "SGk=", so the result is "=?utf-8?B?SGk=?=". A null input
        /// throws from GetBytes.
        /// </summary>
        private string ConvertUTF8Base64Format(string input)
        {
            var inputBytes = Encoding.UTF8.GetBytes(input);

            return string.Format("=?utf-8?B?{0}?=", Convert.ToBase64String(inputBytes));
        }
    }
}
