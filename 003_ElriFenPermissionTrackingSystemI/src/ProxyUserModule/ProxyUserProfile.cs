/*
 * Plain settable strings holding a proxy account's domain name, user name and password.
 */
namespace ElriFen.PermissionTracking.SystemInterface.ProxyUserModule
{
	public class ProxyUserProfile
    {
        public string DomainName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
