using System;
using AopAlliance.Intercept;
using Microsoft.SharePoint.Utilities;
using ElriFen.PermissionTracking.Core.Exceptions;

namespace ElriFen.PermissionTracking.Core.Aop.Interceptor
{
    /// <summary>
    /// Wraps the call in an SPMonitoredScope named after the target type and method, so its
    /// duration appears in SharePoint's performance monitoring.
    /// </summary>
    public class TimeConsumingInterceptor : IMethodInterceptor
    {
        public object Invoke(IMethodInvocation invocation)
        {
            object result = null;
            try
            {
                //Monitor current instance performance with SPBasePerformanceCounter instance of SPMonitoredScopes.
                //if th scope lexical contains the performance code or logic, the scope will be monitor performance.
                //need facility BaseSystemFeature with Microsoft.SharePoint.dll.
                using (var scope = new SPMonitoredScope(string.Format("[{0}: {1}]AOP for performance scope", invocation.TargetType.FullName, invocation.Method.Name)))
                {
                    result = invocation.Proceed();
                }
            }
            catch (Exception exception)
            {
                // Any failure, including one raised while creating the scope, is rethrown as
                // AOPWeavingException.
                throw new AOPWeavingException(exception);
            }
            return result;
        }
    }
}
