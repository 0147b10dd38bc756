// Stand-in for Microsoft.SharePoint.Administration.SPServerRole, which no registry serves.
namespace Microsoft.SharePoint.Administration
{
    public enum SPServerRole { Invalid = 0, WebFrontEnd = 1, Application = 2, SingleServer = 3 }
}
