/*
 * Declares getting the proxy-user profile and a parameterless setter returning bool.
 */
namespace ElriFen.PermissionTracking.SystemInterface.ProxyUserModule
{
   public interface IProxyUser
    {
       ProxyUserProfile GetProxyUserProfile();
       bool SetProxyUserProfile();
    }
}
