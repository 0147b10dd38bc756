// Stand-in for Microsoft.SharePoint.SPItem, which no registry serves: the base of list items.
namespace Microsoft.SharePoint
{
    public abstract partial class SPItem : SPSecurableObject
    {
        public abstract int ID { get; }

        public abstract object this[string fieldName] { get; set; }

        public abstract SPFieldCollection Fields { get; }

        public abstract void Update();
    }
}
