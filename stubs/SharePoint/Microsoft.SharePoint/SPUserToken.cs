// Stand-in for Microsoft.SharePoint.SPUserToken, which no registry serves: the identity a site is opened for
// (new SPSite(url, token)); its binary form is the login name in UTF-8.
using System;

namespace Microsoft.SharePoint
{
    public sealed partial class SPUserToken
    {
        internal SPUserToken(string loginName) { LoginName = loginName; }

        internal string LoginName { get; }

        public bool CompareUser(SPUserToken userTokenCheck)
        {
            return userTokenCheck != null && string.Equals(SPPrincipalStore.PlainLogin(LoginName), SPPrincipalStore.PlainLogin(userTokenCheck.LoginName), StringComparison.OrdinalIgnoreCase);
        }
    }
}
