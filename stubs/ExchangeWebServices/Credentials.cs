// Stand-in for the Exchange Web Services managed API: the credentials part 009 (Calendar Rollup) gives the service.
// The local store has no accounts; the credentials are kept on the service as given.
using System.Net;

namespace Microsoft.Exchange.WebServices.Data
{
    public abstract class ExchangeCredentials
    {
        public static implicit operator ExchangeCredentials(NetworkCredential credentials)
        {
            return new WebCredentials(credentials.UserName, credentials.Password, credentials.Domain);
        }
    }

    public class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(string username, string password) : this(username, password, null) { }

        public WebCredentials(string username, string password, string domain)
        {
            Credentials = new NetworkCredential(username, password, domain);
        }

        public ICredentials Credentials { get; private set; }
    }

    public class OAuthCredentials : ExchangeCredentials
    {
        public OAuthCredentials(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }
}
