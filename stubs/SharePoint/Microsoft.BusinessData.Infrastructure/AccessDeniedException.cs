// Stand-in for Microsoft.BusinessData.Infrastructure.AccessDeniedException, which no registry serves: the external
// store may not be read or written.
using System;

namespace Microsoft.BusinessData.Infrastructure
{
    public partial class AccessDeniedException : Exception
    {
        public AccessDeniedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
