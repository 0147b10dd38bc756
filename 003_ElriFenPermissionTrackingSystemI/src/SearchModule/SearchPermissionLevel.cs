/*
 * One permission entry found by a search. Its GrantPermissionType, LoginName, PrincipalId and
 * GroupTitle decide which group SearchAccountPermission files it under.
 */
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.SystemInterface.SearchModule
{
    public class SearchPermissionLevel
    {
        public string LoginName { get; set; }
        public string DispalyName { get; set; }
        public bool IsDomainGroup { get; set; }
        public string GroupTitle { get; set; }
        public string RoleTitle { get; set; }
        public int PrincipalId { get; set; }

        public GrantPermissionType GrantPermissionType { get; set; }
    }
}
