// Stand-in for AopAlliance's method invocation (AopAlliance.Intercept), which no registry serves.
using System;
using System.Reflection;

namespace AopAlliance.Intercept
{
    /// <summary>One call on a proxy as its interceptors see it.</summary>
    public interface IMethodInvocation
    {
        /// <summary>The target's method that the call runs.</summary>
        MethodInfo Method { get; }

        /// <summary>The call's arguments; an interceptor may replace them before Proceed.</summary>
        object[] Arguments { get; }

        Type TargetType { get; }

        /// <summary>Runs the next interceptor, or the target's method after the last one, and returns its result.</summary>
        object Proceed();
    }
}
