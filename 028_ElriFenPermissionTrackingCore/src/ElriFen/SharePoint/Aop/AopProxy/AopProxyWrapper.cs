namespace ElriFen.SharePoint.Aop.AopProxy
{
    /// <summary>
    /// 028's AopProxyWrapper under the name that 027 imports. Its static Log and GetProxy overloads are 028's own, so a
    /// log set through either name serves the proxies built through both.
    /// </summary>
    public class AopProxyWrapper : ElriFen.PermissionTracking.Core.Aop.AopProxy.AopProxyWrapper
    {
    }
}
