// Stand-in for Microsoft.BusinessData.MetadataModel.ILobSystemInstance, which no registry serves: one connection to
// an external system; here a local store file of rows.
namespace Microsoft.BusinessData.MetadataModel
{
    public interface ILobSystemInstance
    {
    }
}
