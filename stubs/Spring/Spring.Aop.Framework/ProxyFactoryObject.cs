// Stand-in for Spring.NET's proxy factory object (Spring.Aop.Framework), which no registry serves: an object
// definition of this type is handed out by the context as its target wrapped in the named interceptors or advisors.
using AopAlliance.Aop;
using Spring.Objects.Factory;

namespace Spring.Aop.Framework
{
    public class ProxyFactoryObject
    {
        public object Target { get; set; }

        /// <summary>Names of interceptor or advisor objects, the outermost first.</summary>
        public string[] InterceptorNames { get; set; }

        internal object GetObject(IObjectFactory objects)
        {
            var factory = new ProxyFactory(Target);
            foreach (string name in InterceptorNames ?? new string[0])
            {
                object advice = objects.GetObject(name);
                if (advice is IAdvisor advisor)
                    factory.AddAdvisor(advisor);
                else
                    factory.AddAdvice((IAdvice)advice);
            }
            return factory.GetProxy();
        }
    }
}
