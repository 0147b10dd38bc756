// Stand-in for Microsoft.SharePoint.SPField, which no registry serves: a user or group set as a column value is
// stored as "id;#name", in the area of sp-security.
namespace Microsoft.SharePoint
{
    public partial class SPField
    {
        partial void FormatPrincipal(object value, ref string stored)
        {
            SPPrincipal principal = value as SPPrincipal;
            if (principal != null) stored = principal.ID + ";#" + principal.Name;
        }
    }
}
