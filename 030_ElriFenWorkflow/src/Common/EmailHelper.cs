/*
 * Sends one mail message through the SMTP server that the SharePoint web application uses for
 * outbound mail, reached through the web's site. Recipients in To are required and CC is optional.
 * The sender is the From argument, or else the application's configured sender address. The
 * reply-to comes from the application settings when they set one.
 */
using System.Text;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System.Net.Mail;
using Microsoft.SharePoint;

namespace ElriFen.Workflow.Common
{
    public class EmailHelper
    {
        public static void SendEmail(SPWeb Web, string Body, string Subject, string[] To, string[] CC, bool IsBodyHtml, string From)
        {
            SPWebApplication webApplication = Web.Site.WebApplication;

            SmtpClient mailClient = new SmtpClient(webApplication.OutboundMailServiceInstance.Server.Address);
            MailMessage email = new MailMessage();
            email.Body = Body;
            email.BodyEncoding = Encoding.Default;
            email.SubjectEncoding = Encoding.Default;
            email.IsBodyHtml = IsBodyHtml;
            email.Subject = Subject;
            //发给
            foreach (string emailAdd in To)
            {
                // Each address is parsed by MailAddress, so one malformed entry throws before
                // anything is sent. To is iterated without a null check, so it must not be null.
                MailAddress toAddress = new MailAddress(emailAdd);
                email.To.Add(toAddress);
            }
            //抄送给
            if (CC != null)
            {
                foreach (string emailAdd in CC)
                {
                    MailAddress ccAddress = new MailAddress(emailAdd);
                    email.CC.Add(ccAddress);
                }
            }
            mailClient.UseDefaultCredentials = true;
            //发件人
            if (!string.IsNullOrEmpty(From))
            {
                email.From = new MailAddress(From, "", Encoding.Default);
            }
            else if (!string.IsNullOrEmpty(webApplication.OutboundMailSenderAddress))
            {
                email.From = new MailAddress(webApplication.OutboundMailSenderAddress, "", Encoding.Default);
            }
            //reply to
            if (!string.IsNullOrEmpty(webApplication.OutboundMailReplyToAddress))
            {
                email.ReplyTo = new MailAddress(webApplication.OutboundMailReplyToAddress);
            }
            mailClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            // Send is synchronous and uses the process's default credentials set above. Delivery
            // failures reach the caller as exceptions.
            mailClient.Send(email);
        }

    }

}
