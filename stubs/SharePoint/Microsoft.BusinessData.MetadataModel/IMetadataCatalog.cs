// Stand-in for Microsoft.BusinessData.MetadataModel.IMetadataCatalog, which no registry serves: the external content
// types of the farm (see BdcService.cs).
namespace Microsoft.BusinessData.MetadataModel
{
    public interface IMetadataCatalog
    {
        IEntity GetEntity(string entityNamespace, string entityName);
    }
}
