// Stand-in for Microsoft.SharePoint.Administration, which no registry serves.
namespace Microsoft.SharePoint.Administration
{
    public enum SPUrlZone { Default = 0, Intranet = 1, Internet = 2, Custom = 3, Extranet = 4 }

    public partial class SPSiteCollection { }
    public partial class SPWebApplicationCollection { }
}
