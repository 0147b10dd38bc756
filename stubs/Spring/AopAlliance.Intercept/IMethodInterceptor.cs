// Stand-in for AopAlliance's method interceptor (AopAlliance.Intercept), which no registry serves.
using AopAlliance.Aop;

namespace AopAlliance.Intercept
{
    /// <summary>Advice run around a call on a proxy; it calls invocation.Proceed() to go on to the next one and the target.</summary>
    public interface IMethodInterceptor : IAdvice
    {
        object Invoke(IMethodInvocation invocation);
    }
}
