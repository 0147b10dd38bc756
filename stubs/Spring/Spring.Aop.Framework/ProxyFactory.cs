// Stand-in for Spring.NET's proxy factory (Spring.Aop.Framework), which no registry serves: builds a proxy that
// implements the target's interfaces and runs the added advice around each call, the first added outermost.
using System;
using System.Collections.Generic;
using System.Reflection;
using AopAlliance.Aop;
using AopAlliance.Intercept;

namespace Spring.Aop.Framework
{
    public class ProxyFactory
    {
        private readonly object target;
        private readonly List<IAdvisor> advisors = new List<IAdvisor>();

        public ProxyFactory(object target)
        {
            this.target = target ?? throw new ArgumentNullException(nameof(target));
        }

        /// <summary>Adds advice that runs around every call on the proxy.</summary>
        public void AddAdvice(IAdvice advice)
        {
            AddAdvisor(new EveryMethodAdvisor(advice));
        }

        internal void AddAdvisor(IAdvisor advisor)
        {
            if (!(advisor.Advice is IMethodInterceptor))
                throw new ArgumentException("Only method interceptors (AopAlliance.Intercept.IMethodInterceptor) can advise a proxy.");
            advisors.Add(advisor);
        }

        /// <summary>The proxy; it can be cast to each interface the target implements.</summary>
        public object GetProxy() => new AopProxy(target, advisors.ToArray()).GetTransparentProxy();

        private class EveryMethodAdvisor : IAdvisor
        {
            public EveryMethodAdvisor(IAdvice advice)
            {
                Advice = advice;
            }

            public IAdvice Advice { get; }

            public bool Matches(MethodInfo method, Type targetType) => true;
        }
    }
}
