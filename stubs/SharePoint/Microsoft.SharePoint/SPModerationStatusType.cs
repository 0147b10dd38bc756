// Stand-in for Microsoft.SharePoint.SPModerationStatusType, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPModerationStatusType { Approved = 0, Denied = 1, Pending = 2 }
}
