// Stand-in for Microsoft.BusinessData.MetadataModel.Collections.IFieldCollection, which no registry serves.
using System.Collections.Generic;

namespace Microsoft.BusinessData.MetadataModel.Collections
{
    public interface IFieldCollection : IEnumerable<IField>
    {
    }
}
