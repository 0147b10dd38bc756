/*
 * Column keys for the group table. Being const, their values are copied into callers at compile
 * time.
 */
namespace ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule
{
	public class GroupTableColumnNames
    {
        public const string GroupName = "GroupName";
        public const string GroupOwner = "GroupOwner";
        public const string GroupMembers = "GroupMembers";
        public const string Operation = "Operation";
        public const string Path = "Path";
    }
}
