// IIS's authentication: the request's user is the user name of an "Authorization: Basic" header, else the farm's
// default user.
using System;
using System.Security.Principal;
using System.Text;
using System.Web;
using Microsoft.SharePoint.Administration;

namespace ElriFen.Host
{
    public class UserModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            // Runs on every request's AuthenticateRequest event, before authorization.
            application.AuthenticateRequest += delegate { Authenticate(application.Context); };
        }

        public void Dispose() { }

        private static void Authenticate(HttpContext context)
        {
            // The header's user name wins over the farm's DefaultUser. When both are null or
            // empty, context.User is left as it was.
            string name = BasicUserName(context.Request.Headers["Authorization"]) ?? SPFarm.Local.DefaultUser;
            if (!string.IsNullOrEmpty(name))
                context.User = new GenericPrincipal(new GenericIdentity(name, "Basic"), new string[0]);
        }

        /// <summary>
        /// Only the user name is taken; the password part is discarded and never checked. Example:
        /// credentials decoding to "user1:pw" give "user1", and text with no colon is the name as a
        /// whole. A value that is not valid Base64 makes Convert.FromBase64String throw
        /// FormatException.
        /// </summary>
        private static string BasicUserName(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            int colon = credentials.IndexOf(':');
            return colon < 0 ? credentials : credentials.Substring(0, colon);
        }
    }
}
