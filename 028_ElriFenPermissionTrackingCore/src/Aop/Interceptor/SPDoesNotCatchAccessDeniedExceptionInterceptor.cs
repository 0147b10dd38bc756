/*
 * Turns off SharePoint's access-denied catching for the length of one intercepted call, so such
 * failures reach the caller as exceptions, and then restores the previous setting.
 */
using AopAlliance.Intercept;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.Core.Aop.Interceptor
{
    public class SPDoesNotCatchAccessDeniedExceptionInterceptor : IMethodInterceptor
    {
        public object Invoke(IMethodInvocation invocation)
        {
            bool catchAccessDeniedException = SPSecurity.CatchAccessDeniedException;
            object result = null;
            try
            {
                SPSecurity.CatchAccessDeniedException = false;
                result = invocation.Proceed();
            }
            finally
            {
                // Runs in finally so the saved flag comes back even when the call throws.
                SPSecurity.CatchAccessDeniedException = catchAccessDeniedException;
            }
            return result;
        }
    }
}
