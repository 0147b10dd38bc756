// Stand-in for Microsoft.BusinessData.Runtime.IEntityInstance, which no registry serves: one row of an external
// content type.
namespace Microsoft.BusinessData.Runtime
{
    public interface IEntityInstance
    {
        object this[string fieldName] { get; set; }

        /// <summary>Writes the values set on the instance to the external store.</summary>
        void Update();

        /// <summary>Removes the row from the external store.</summary>
        void Delete();
    }
}
