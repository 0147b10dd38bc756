// Stand-in for Microsoft.BusinessData.Runtime.AuthenticationException, which no registry serves: the external system
// refused the credentials. A local store has no credentials, so nothing here raises it; the product catches it.
using System;

namespace Microsoft.BusinessData.Runtime
{
    public partial class AuthenticationException : Exception
    {
        public AuthenticationException(string message)
            : base(message)
        {
        }
    }
}
