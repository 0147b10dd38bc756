// Stand-in for Microsoft.SharePoint.SPFeatureScope, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPFeatureScope { ScopeInvalid = 0, Farm = 1, WebApplication = 2, Site = 3, Web = 4 }
}
