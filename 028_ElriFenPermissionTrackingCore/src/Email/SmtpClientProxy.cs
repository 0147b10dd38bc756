/*
 * Sends messages produced by an IMailMessageDirector through an SmtpClient that is configured once
 * in the constructor. Failure is reported as a false return with the innermost SMTP error message,
 * not as an exception. When SSL is on, each send first installs a certificate check on the
 * process-wide ServicePointManager.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ElriFen.PermissionTracking.Core.Email
{
    public class SmtpClientProxy
    {
        private readonly SmtpClient smtpClient;

        public SmtpClientProxy(string host, int port, bool enableCustomCredential, string userName, string password, bool enableSSL)
        {
            // An empty host gives a client that takes its host and port from the application's
            // mail settings configuration. A port of -1 keeps the client's default port for the
            // given host.
            if (string.IsNullOrEmpty(host))
            {
                smtpClient = new SmtpClient();
            }
            else
            {
                if (port == -1)
                {
                    smtpClient = new SmtpClient(host);
                }
                else
                {
                    smtpClient = new SmtpClient(host, port);
                }
            }

            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            // With custom credentials off, the default credentials of the process identity are
            // used, and userName and password are ignored.
            if (enableCustomCredential)
            {
                smtpClient.UseDefaultCredentials = false;
                smtpClient.Credentials = new NetworkCredential(userName, password);
            }
            else
            {
                smtpClient.UseDefaultCredentials = true;

            }
            smtpClient.EnableSsl = enableSSL;
        }

        /// <summary>
        /// Only SmtpException is caught, so errors from building the message, such as a malformed
        /// address, propagate. errorMessage is empty on success. An SmtpException wrapping an
        /// IOException that wraps a SocketException reports the socket's message.
        /// </summary>
        public bool Send(IMailMessageDirector mailMessageDirector, out string errorMessage)
        {
            var isSuccessful = false;
            errorMessage = string.Empty;
            try
            {
                this.ForceTheCertificateToBeAccepted();
                this.smtpClient.Send(mailMessageDirector.GenerateMailMessage());
                isSuccessful = true;
            }
            catch (SmtpException smtpException)
            {
                Exception ie = smtpException;
                while (ie.InnerException != null)
                {
                    ie = ie.InnerException;
                }
                errorMessage = ie.Message;
            }
            return isSuccessful;
        }

        /// <summary>
        /// The callback is static on ServicePointManager, so it applies to every SSL connection in
        /// the AppDomain and stays in place after this send.
        /// </summary>
        private void ForceTheCertificateToBeAccepted()
        {
            if (this.smtpClient.EnableSsl)
            {
                //Validate the certificate presented by the server.
                ServicePointManager.ServerCertificateValidationCallback = this.RemoteCertificateValidationCallback;
            }
        }

        /// <summary>
        /// Accepts the server certificate only when SSL reports no policy errors, so a name
        /// mismatch or an untrusted chain makes the send fail.
        /// </summary>
        private bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
