// 027's TreeManager imports this namespace and uses no type of it; the proxies are built by
// ElriFen.PermissionTracking.Core.Aop.AopProxy.AopProxyWrapper.
namespace ElriFen.Core.Aop.ProxyFactory
{
}
