using System.Collections.Generic;
using System.Net.Mail;

namespace ElriFen.PermissionTracking.Core.Email
{
    /// <summary>
    /// Builds a MailMessage step by step; a director calls the steps in its order and then takes the message.
    /// </summary>
    public interface IMailMessageBuilder
    {
        void BuildFrom(string fromAddress, string fromDisplayName);

        void BuildToAddress(List<string> toAddresses);

        void BuildReplyToAddress(string replyToAddress);

        void BuildSuject(string subject);

        void BuildBody(string body);

        void BuildHeader();

        MailMessage GetMailMessage();
    }
}
