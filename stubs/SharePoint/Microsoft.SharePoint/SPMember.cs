// Stand-in for Microsoft.SharePoint.SPMember, which no registry serves: the base of the principals.
namespace Microsoft.SharePoint
{
    public abstract partial class SPMember
    {
        public abstract int ID { get; }
    }
}
