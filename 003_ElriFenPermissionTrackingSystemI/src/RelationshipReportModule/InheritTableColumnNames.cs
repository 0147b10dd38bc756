/*
 * Column keys for the inheritance table. Every value here also appears in TableColumnNames, so a
 * key read through either class matches the other.
 */
namespace ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule
{
	public class InheritTableColumnNames
    {
        public const string WebId = "webId";
        public const string ListId = "listId";
        public const string ScopeName = "scopeName";
        public const string Security = "security";
        public const string ImageUrl = "imageUrl";
        public const string ManagePermissionUrl = "managePermissionUrl";
        public const string ScopeType = "scopeType";
        public const string Path = "path";
    }
}
