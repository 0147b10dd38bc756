// Stand-in for Spring.NET's advisor (Spring.Aop), which no registry serves: an advice and the methods it applies to.
using System;
using System.Reflection;
using AopAlliance.Aop;

namespace Spring.Aop
{
    public interface IAdvisor
    {
        IAdvice Advice { get; }

        /// <summary>Whether the advice runs around calls of this method of the target's type.</summary>
        bool Matches(MethodInfo method, Type targetType);
    }
}
