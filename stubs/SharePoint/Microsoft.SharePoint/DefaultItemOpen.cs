// Stand-in for Microsoft.SharePoint.DefaultItemOpen, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum DefaultItemOpen { PreferClient = 0, Browser = 1 }
}
