using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Spring.Aop;
using Spring.Aop.Framework;
using ElriFen.PermissionTracking.Core.Aop.Interceptor;
using ElriFen.PermissionTracking.Core.Exceptions;
using ElriFen.Core.Aop.DependencyInjection;

namespace ElriFen.PermissionTracking.Core.Aop.AopProxy
{
    /// <summary>
    /// Builds Spring.NET proxies around a target so that every call on the proxy passes through a
    /// fixed chain of interceptors. Log must be set before any proxy is requested.
    /// </summary>
    public class AopProxyWrapper
    {
        /// <summary>
        /// Shared by every proxy built afterwards. It is copied into each LogExceptionInterceptor
        /// when the proxy is built, so changing it later does not affect proxies that already
        /// exist.
        /// </summary>
        public static ILog Log { private get; set; }

        #region Without invocation arguments which return type is int etc. value type funcion.

        /// <summary>
        ///  Generate a proxy. It can wrap SharePoint class.
        /// </summary>
        /// <typeparam name="T"> type of proxy target </typeparam>
        /// <param name="t"> proxy target </param>
        /// <returns> proxy type of T </returns>
        public static T GetProxy<T>(T t) where T : class
        {
            // Builds the default chain: access-denied handling, exception swallowing and exception
            // logging, with no elevation and no timing.
            return GetProxy(t, false, false);
        }

        /// <summary>
        ///  Generate a proxy. It can wrap SharePoint class. 
        /// </summary>
        /// <param name="isElevatePrivilege"> it's will to wrap a interceptor which can do elevate privilege. </param>
        /// <param name="isTimeConsuming"> it's will to wrap a interceptor which will monitor  time-consuming. </param>
        public static T GetProxy<T>(T t, bool isElevatePrivilege, bool isTimeConsuming) where T : class
        {
            // Checked before any proxy is built, because the logging interceptor would otherwise
            // fail inside the chain.
            if (Log == null)
            {
                throw new LogNullException();
            }

            T result = default(T);

            // Advice runs in the order it is added: the first one added is the outermost.
            // Reordering these calls changes which interceptor sees which exception.
            var proxyFactory = new ProxyFactory(t);

            proxyFactory.AddAdvice(new SPDoesNotCatchAccessDeniedExceptionInterceptor());
            // This sits outside the logger, so the logger records the failure and rethrows it, and
            // then this interceptor turns it into a default return value. Callers of the proxy
            // therefore never see the exception.
            proxyFactory.AddAdvice(new NotThrowExceptionInterceptor());
            var logExceptionInterceptor = new LogExceptionInterceptor();
            logExceptionInterceptor.Log = Log;
            proxyFactory.AddAdvice(logExceptionInterceptor);
            if (isElevatePrivilege)
            {
                // Elevation and timing are added innermost, so they run closest to the target and
                // any failure in them still reaches the logger.
                proxyFactory.AddAdvice(new ElevatePrivilegeInterceptor());
            }
            if (isTimeConsuming)
            {
                proxyFactory.AddAdvice(new TimeConsumingInterceptor());
            }

            // The cast assumes the proxy implements T. Spring builds an interface-based or
            // inheritance-based proxy depending on the target.
            result = (T)proxyFactory.GetProxy();

            return result;
        }

        #endregion

        #region With invocation arguments

        /// <summary>
        ///  Generate a proxy. It can wrap value type returning funcion etc.
        /// </summary>
        /// <typeparam name="T"> type of proxy target </typeparam>
        /// <typeparam name="TR">  returning type of function on proxy target. </typeparam>
        /// <param name="t"> proxy target </param>
        /// <returns> proxy type of T </returns>
        public static TR GetProxy<T, TR>(T t)
        {
            // Same chain as the single-type overload, but the proxy is returned as TR.
            return GetProxy<T, TR>(t, false, false);
        }

        /// <summary>
        ///  Generate a proxy. It can wrap value type returning funcion etc.
        /// </summary>
        /// <param name="isElevatePrivilege"> it's will to wrap a interceptor which can do elevate privilege. </param>
        /// <param name="isTimeConsuming"> it's will to wrap a interceptor which will monitor  time-consuming. </param>
        /// <typeparam name="T"> type of proxy target </typeparam>
        /// <typeparam name="TR">  returning type of function on proxy target. </typeparam>
        /// <param name="t"> proxy target </param>
        /// <returns> proxy type of T </returns>
        public static TR GetProxy<T, TR>(T t, bool isElevatePrivilege, bool isTimeConsuming)
        {
            if (Log == null)
            {
                throw new LogNullException();
            }

            // Casting to TR fails at runtime unless the generated proxy implements TR.
            TR result = default(TR);

            var proxyFactory = new ProxyFactory(t);

            proxyFactory.AddAdvice(new SPDoesNotCatchAccessDeniedExceptionInterceptor());
            proxyFactory.AddAdvice(new NotThrowExceptionInterceptor());
            var logExceptionInterceptor = new LogExceptionInterceptor();
            logExceptionInterceptor.Log = Log;
            proxyFactory.AddAdvice(logExceptionInterceptor);
            if (isElevatePrivilege)
            {
                proxyFactory.AddAdvice(new ElevatePrivilegeInterceptor());
            }
            if (isTimeConsuming)
            {
                proxyFactory.AddAdvice(new TimeConsumingInterceptor());
            }

            result = (TR)proxyFactory.GetProxy();

            return result;
        }

        #endregion
    }
}
