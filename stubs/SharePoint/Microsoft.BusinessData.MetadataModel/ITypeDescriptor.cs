// Stand-in for Microsoft.BusinessData.MetadataModel.ITypeDescriptor, which no registry serves: the name and .NET type
// of a field.
namespace Microsoft.BusinessData.MetadataModel
{
    public interface ITypeDescriptor
    {
        string Name { get; }

        /// <summary>The .NET type name, e.g. "System.String" or "System.Nullable`1[[System.DateTime]]".</summary>
        string TypeName { get; }

        /// <summary>True when the field is (or holds) an identifier of the entity.</summary>
        bool ContainsIdentifier { get; }
    }
}
