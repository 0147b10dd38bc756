// Stand-in for Microsoft.BusinessData.MetadataModel.IMethodInstance, which no registry serves: an operation of an
// external content type.
using Microsoft.BusinessData.MetadataModel.Collections;

namespace Microsoft.BusinessData.MetadataModel
{
    public interface IMethodInstance
    {
        IFilterCollection GetFilters();
    }
}
