// Stand-in for Microsoft.SharePoint.SPSecurableObject, which no registry serves: the base of webs, lists and items.
// Its members belong to the security area; this declaration only lets the content model derive from it.
namespace Microsoft.SharePoint
{
    public abstract partial class SPSecurableObject
    {
    }
}
