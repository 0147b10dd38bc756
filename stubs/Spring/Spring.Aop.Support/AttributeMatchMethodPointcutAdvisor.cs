// Stand-in for Spring.NET's attribute advisor (Spring.Aop.Support), which no registry serves: applies its advice
// to the methods of the target that carry the given attribute.
using System;
using System.Reflection;
using AopAlliance.Aop;

namespace Spring.Aop.Support
{
    public class AttributeMatchMethodPointcutAdvisor : IAdvisor
    {
        public IAdvice Advice { get; set; }

        /// <summary>The marker attribute's type.</summary>
        public Type Attribute { get; set; }

        public bool Matches(MethodInfo method, Type targetType) => method.IsDefined(Attribute, true);
    }
}
