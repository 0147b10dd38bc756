// Stand-in for Microsoft.SharePoint.SPQueryThrottleOption, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPQueryThrottleOption { Override = 1 }
}
