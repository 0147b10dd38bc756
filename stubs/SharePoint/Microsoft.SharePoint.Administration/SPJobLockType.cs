// Stand-in for Microsoft.SharePoint.Administration.SPJobLockType, which no registry serves.
namespace Microsoft.SharePoint.Administration
{
    public enum SPJobLockType { None = 0, ContentDatabase = 1, Job = 2 }
}
