// Stand-in for Microsoft.BusinessData.MetadataModel.Collections.IFilterCollection, which no registry serves: the
// filters of a finder. The models of the farm file declare none, and the product sets none, so a finder returns
// every row.
namespace Microsoft.BusinessData.MetadataModel.Collections
{
    public interface IFilterCollection
    {
    }
}
