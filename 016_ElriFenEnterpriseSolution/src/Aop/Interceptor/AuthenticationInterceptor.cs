/*
 * Guards intercepted method calls by requiring a session Sid. SessionSid reads it from the current
 * HTTP session, and Invoke lets the call through only when that value is present and non-empty,
 * otherwise throwing AuthenticationException.
 */
using AopAlliance.Intercept;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using ElriFen.EnterpriseSolution.Core;
using System.Web;

namespace ElriFen.EnterpriseSolution.Aop.Interceptor
{

    public class AuthenticationInterceptor : IMethodInterceptor
    {
        /// <summary>
        /// Yields null when there is no HTTP context, no session, or no Sid entry, so non-web
        /// callers count as unauthenticated.
        /// </summary>
        private object SessionSid
        {
            get
            {
                object sid = null;
                if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session[SessionParams.Sid] != null)
                {
                    sid = HttpContext.Current.Session[SessionParams.Sid];
                }
                return sid;
            }
        }
        
        public  object Invoke(IMethodInvocation invocation)
        {

            // A Sid whose ToString is empty is rejected just like a missing one; on success the
            // target's return value is passed back unchanged.
            if (SessionSid == null || string.IsNullOrEmpty(SessionSid.ToString()))
            {
                throw new AuthenticationException();
            }
            else
            {
                return invocation.Proceed();
            }
        }
    }
}
