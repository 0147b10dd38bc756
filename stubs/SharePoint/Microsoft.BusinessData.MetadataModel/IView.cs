// Stand-in for Microsoft.BusinessData.MetadataModel.IView, which no registry serves: the fields an operation reads
// or writes.
using Microsoft.BusinessData.MetadataModel.Collections;
using Microsoft.BusinessData.Runtime;

namespace Microsoft.BusinessData.MetadataModel
{
    public interface IView
    {
        IFieldCollection Fields { get; }

        IFieldValueDictionary GetDefaultValues();
    }
}
