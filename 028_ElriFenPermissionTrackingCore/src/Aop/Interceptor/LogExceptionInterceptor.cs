/*
 * Runs the intercepted call and, on any exception, writes one log line and then throws an
 * AOPWeavingException that wraps the original exception. AopProxyWrapper adds it after
 * NotThrowExceptionInterceptor, so that interceptor receives the wrapped exception.
 */
using System;
using System.Text;
using AopAlliance.Intercept;
using ElriFen.PermissionTracking.Core.Exceptions;
using ElriFen.Core.Aop.DependencyInjection;

namespace ElriFen.PermissionTracking.Core.Aop.Interceptor
{
    public class LogExceptionInterceptor : IMethodInterceptor
    {
        /// <summary>
        /// Must be set before Invoke meets an exception, because the catch block writes through it.
        /// AopProxyWrapper assigns it when it builds a proxy.
        /// </summary>
        public ILog Log { get; set; }

        public object Invoke(IMethodInvocation invocation)
        {
            object result = null;
            try
            {
                result = invocation.Proceed();
            }
            catch (Exception exception)
            {
                var stringBuilder = new StringBuilder();
                Exception currentException;
                // Walks from the outer exception through each InnerException and appends
                // "Message(StackTrace)|" for each level. A two-level chain gives
                // "outer(...)|inner(...)|", followed by the outer stack trace once more.
                for (currentException = exception; currentException != null; currentException = currentException.InnerException)
                {
                    stringBuilder.AppendFormat("{0}({1})|", currentException.Message, currentException.StackTrace);
                }
                stringBuilder.AppendFormat("{0}", exception.StackTrace);
                string logMessage = string.Format("[BRSTART]Time-[{0}]; Type-[{1}]; Method-[{2}]; Exception-[{3}];[BREND]", DateTime.Now, invocation.Method.ReflectedType.FullName, invocation.Method.Name, stringBuilder);
                Log.Write(logMessage);
                throw new AOPWeavingException(exception);
            }
            return result;
        }
    }
}
