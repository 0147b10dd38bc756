/*
 * Cell value for access denied. Because it is static readonly, it is not inlined into callers.
 */
namespace ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule
{
    public class GroupTableColumnValue
    {
        public static readonly string AccessDenied = "AccessDenied";
    }
}
