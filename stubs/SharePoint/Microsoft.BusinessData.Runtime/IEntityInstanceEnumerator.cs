// Stand-in for Microsoft.BusinessData.Runtime.IEntityInstanceEnumerator, which no registry serves: the rows a finder
// returns.
using System.Collections.Generic;

namespace Microsoft.BusinessData.Runtime
{
    public interface IEntityInstanceEnumerator : IEnumerator<IEntityInstance>
    {
    }
}
