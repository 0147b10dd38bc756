/*
 * Describes a principal reported by the dead-user lookup: login and display names, sid, type text
 * and a domain-group flag.
 */
namespace ElriFen.PermissionTracking.SystemInterface.DeadUserModule
{
	public class DeadUserInfo
    {
        public string LoginName { get; set; }
        public string DisplayName { get; set; }
        public string Sid { get; set; }
        public string UserType { get; set; }
        public bool IsDomainGroup { get; set; }
    }
}
