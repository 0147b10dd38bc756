// Stand-in for Microsoft.BusinessData.MetadataModel.IField, which no registry serves: one field of a view.
namespace Microsoft.BusinessData.MetadataModel
{
    public interface IField
    {
        ITypeDescriptor TypeDescriptor { get; }
    }
}
