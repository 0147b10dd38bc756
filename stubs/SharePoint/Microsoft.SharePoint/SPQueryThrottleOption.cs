// Stand-in for Microsoft.SharePoint.SPQueryThrottleOption, which no registry serves.
namespace Microsoft.SharePoint
{
    public enum SPQueryThrottleOption { Default = 0, Override = 1, Strict = 2 }
}
