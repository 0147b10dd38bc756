// Stand-in for Microsoft.SharePoint.Administration.SPUrlZone, which no registry serves.
namespace Microsoft.SharePoint.Administration
{
    public enum SPUrlZone { Default = 0, Intranet = 1, Internet = 2, Custom = 3, Extranet = 4 }
}
