// Stand-in for Microsoft.BusinessData.MetadataModel.Collections.INamedLobSystemInstanceDictionary, which no registry
// serves: the instances of an external system by name, in the order of the model.
using System.Collections.Generic;

namespace Microsoft.BusinessData.MetadataModel.Collections
{
    public interface INamedLobSystemInstanceDictionary : IEnumerable<KeyValuePair<string, ILobSystemInstance>>
    {
        KeyValuePair<string, ILobSystemInstance> this[int index] { get; }
    }
}
