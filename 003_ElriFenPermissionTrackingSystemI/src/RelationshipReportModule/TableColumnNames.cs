/*
 * Column keys for the relationship report table, each named in lower camel case with a value equal
 * to its name. Besides the RelationshipReportInfo values, they include accountType, a permission
 * level split into separate id and name columns, imageUrl, managePermissionUrl and path. Being
 * const, they are compiled into callers.
 */
namespace ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule
{
	public class TableColumnNames
    {
        public const string webId = "webId";
        public const string listId = "listId";
        public const string scopeType = "scopeType";
        public const string accountType = "accountType";
        public const string scopeName = "scopeName";
        public const string accountDisplayName = "accountDisplayName";
        public const string accountLoginName = "accountLoginName";
        public const string permissionLevelId = "permissionLevelId";
        public const string permissionLevelName = "permissionLevelName";
        public const string givenVia = "givenVia";
        public const string security = "security";
        public const string imageUrl = "imageUrl";
        public const string managePermissionUrl = "managePermissionUrl";
        public const string path = "path";
    }
}
