// Stand-in for Microsoft.BusinessData.MetadataModel.IEntity, which no registry serves: an external content type.
using Microsoft.BusinessData.MetadataModel.Collections;
using Microsoft.BusinessData.Runtime;

namespace Microsoft.BusinessData.MetadataModel
{
    public interface IEntity
    {
        long Id { get; }

        string Name { get; }

        string Namespace { get; }

        ILobSystem GetLobSystem();

        IMethodInstance GetMethodInstance(string methodInstanceName, MethodInstanceType methodInstanceType);

        IView GetFinderView(string methodInstanceName);

        IView GetCreatorView(string methodInstanceName);

        IEntityInstanceEnumerator FindFiltered(IFilterCollection filters, ILobSystemInstance lobSystemInstance);

        IEntityInstance FindSpecific(Identity identity, string specificFinderName, ILobSystemInstance lobSystemInstance);

        Identity Create(IFieldValueDictionary fieldValueDictionary, ILobSystemInstance lobSystemInstance);
    }
}
