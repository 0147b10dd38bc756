// Stand-in for Microsoft.BusinessData.MetadataModel.ILobSystem, which no registry serves: the external system of a
// content type.
using Microsoft.BusinessData.MetadataModel.Collections;

namespace Microsoft.BusinessData.MetadataModel
{
    public interface ILobSystem
    {
        INamedLobSystemInstanceDictionary GetLobSystemInstances();
    }
}
