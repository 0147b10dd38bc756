// Stand-in for Microsoft.SharePoint.SPFieldUserValue, which no registry serves: the user a user column's value
// names, in the area of sp-security.
namespace Microsoft.SharePoint
{
    public partial class SPFieldUserValue
    {
        partial void FindUser(ref SPUser user)
        {
            if (Web == null) return;
            System.Xml.Linq.XElement e = SPPrincipalStore.UserElement(Web, LookupId);
            if (e != null) user = new SPUser(e, Web);
        }
    }
}
