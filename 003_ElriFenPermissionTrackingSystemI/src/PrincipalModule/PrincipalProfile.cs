/*
 * Immutable pair of a principal's login name and sid, used as the source and targets when cloning
 * permissions.
 */
namespace ElriFen.PermissionTracking.SystemInterface.PrincipalModule
{
	public class PrincipalProfile
    {
        public PrincipalProfile(string loginName, string sid)
        {
            LoginName = loginName;
            Sid = sid;
        }

        public string LoginName { get; private set; }
        public string Sid { get; private set; }
    }
}
