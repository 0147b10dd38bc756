using System.Net.Mail;

namespace ElriFen.PermissionTracking.Core.Email
{
    /// <summary>
    /// Puts together one kind of mail message, ready for SmtpClientProxy.Send.
    /// </summary>
    public interface IMailMessageDirector
    {
        MailMessage GenerateMailMessage();
    }
}
