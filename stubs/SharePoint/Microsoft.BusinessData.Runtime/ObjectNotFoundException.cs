// Stand-in for Microsoft.BusinessData.Runtime.ObjectNotFoundException, which no registry serves: no row has the
// identity asked for.
using System;

namespace Microsoft.BusinessData.Runtime
{
    public partial class ObjectNotFoundException : Exception
    {
        public ObjectNotFoundException(string message)
            : base(message)
        {
        }
    }
}
