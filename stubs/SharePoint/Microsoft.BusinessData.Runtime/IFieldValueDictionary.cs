// Stand-in for Microsoft.BusinessData.Runtime.IFieldValueDictionary, which no registry serves: the field values of a
// row to create.
namespace Microsoft.BusinessData.Runtime
{
    public interface IFieldValueDictionary
    {
        object this[string fieldName] { get; set; }
    }
}
