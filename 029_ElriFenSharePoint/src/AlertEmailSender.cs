using System;
using System.Text;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;

namespace ElriFen.SharePoint
{
	/// <summary>
	/// This class can be used to send alert email
	/// </summary>
	public class AlertEmailSender : SmtpClient
	{
		#region Construction

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="host"></param>
		/// <param name="port"></param>
		public AlertEmailSender(string host, int port)
			: base(host, port)
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="host"></param>
		public AlertEmailSender(string host)
			: base(host)
		{

		}

		#endregion

		#region Override API

		/// <summary>
		/// Sends the message with the alert headers
		/// </summary>
		/// <param name="message"></param>
		public void Send(MailMessage message)
		{
			// This runs before sending, so the certificate check is in place for an SSL
			// connection.
			CheckTLS();

			// Add extra custom headers for alert
			message.Headers.Add("X-AlertTitle", ToBase64String(alertTitle));
			// The "B" format writes the GUID in braces. If AlertId was never set, the header
			// carries the all-zero GUID.
			message.Headers.Add("X-AlertId", alertId.ToString("B"));
			message.Headers.Add("X-AlertServerType", "STS");
			message.Headers.Add("X-AlertWebUrl", ToBase64String(alertWebUrl));
			// The Message-ID pairs MessageId with the sender's host, so it throws if From is null.
			message.Headers.Add("Message-ID", String.Format("<3BD50098E401463AA228377848493927-{0}@{1}>", messageId.ToString("B"), message.From.Host));
			message.Headers.Add("X-Mailer", "Windows SharePoint Services (version 3)");

			// A message with no To, CC or Bcc recipients is dropped without an error, although its
			// headers have already been added.
			if (message.To.Count > 0
				|| message.CC.Count > 0
				|| message.Bcc.Count > 0)
			{
				base.Send(message);
			}
		}

		private void CheckTLS()
		{
			if (this.EnableSsl)
			{
				// ServerCertificateValidationCallback is process-wide, so setting it here affects
				// every SSL connection in the AppDomain, not just this client.
				ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(RemoteCertificateValidationCallback);
			}

			return;
		}

		public static bool RemoteCertificateValidationCallback(
			object sender,
			X509Certificate certificate,
			X509Chain chain,
			SslPolicyErrors sslPolicyErrors)
		{
			// A certificate is accepted only when there are no policy errors at all.
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		#endregion

		#region Properties

		private string alertTitle = "Together";
		/// <summary>
		/// Alert title
		/// </summary>
		public string AlertTitle
		{
			get
			{
				return alertTitle;
			}
			set
			{
				alertTitle = value;
			}
		}

		private Guid alertId = new Guid();
		/// <summary>
		/// Alert id
		/// </summary>
		public Guid AlertId
		{
			get
			{
				return alertId;
			}
			set
			{
				alertId = value;
			}
		}

		private string alertWebUrl = String.Empty;
		/// <summary>
		/// Alert web
		/// </summary>
		public string AlertWebUrl
		{
			get
			{
				return alertWebUrl;
			}
			set
			{
				alertWebUrl = value;
			}
		}

		private Guid messageId = new Guid();
		/// <summary>
		/// Message id
		/// </summary>
		public Guid MessageId
		{
			get
			{
				return messageId;
			}
			set
			{
				messageId = value;
			}
		}

		/// <summary>
		/// Produces an RFC 2047 encoded word so that non-ASCII titles and URLs survive in headers.
		/// For example, "Hi" becomes =?utf-8?B?SGk=?=. A null input throws.
		/// </summary>
		private string ToBase64String(string original)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(original);
			return String.Format("=?utf-8?B?{0}?=", Convert.ToBase64String(bytes));
		}

		#endregion

	}
}
