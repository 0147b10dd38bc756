// Stand-in for Spring.NET's interface proxies (Spring.Aop.Framework), which no registry serves: a remoting proxy
// that hands each call on the target's interfaces to the interceptors whose advisors match the target's method.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using AopAlliance.Intercept;

namespace Spring.Aop.Framework
{
    internal class AopProxy : RealProxy, IRemotingTypeInfo
    {
        private readonly object target;
        private readonly IAdvisor[] advisors;

        internal AopProxy(object target, IAdvisor[] advisors) : base(FirstInterface(target))
        {
            this.target = target;
            this.advisors = advisors;
            TypeName = target.GetType().FullName;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type fromType, object o) => fromType.IsInterface && fromType.IsInstanceOfType(target);

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            MethodInfo method = TargetMethod((MethodInfo)call.MethodBase);
            IMethodInterceptor[] interceptors = advisors.Where(a => a.Matches(method, target.GetType()))
                .Select(a => (IMethodInterceptor)a.Advice).ToArray();
            object[] arguments = call.Args;
            var invocation = new ReflectiveMethodInvocation(target, method, arguments, interceptors);
            try
            {
                object result = ToReturnType(invocation.Proceed(), method.ReturnType);
                return new ReturnMessage(result, arguments, arguments.Length, call.LogicalCallContext, call);
            }
            catch (Exception exception)
            {
                return new ReturnMessage(exception, call);
            }
        }

        private MethodInfo TargetMethod(MethodInfo method)
        {
            if (!method.DeclaringType.IsInterface)
                return method;
            InterfaceMapping map = target.GetType().GetInterfaceMap(method.DeclaringType);
            return map.TargetMethods[Array.IndexOf(map.InterfaceMethods, method)];
        }

        /// <summary>An interceptor may return null or a boxed number for a method that returns a value type or an enum.</summary>
        private static object ToReturnType(object result, Type returnType)
        {
            if (returnType == typeof(void))
                return null;
            if (result == null)
                return returnType.IsValueType ? Activator.CreateInstance(returnType) : null;
            if (returnType.IsEnum && !returnType.IsInstanceOfType(result))
                return Enum.ToObject(returnType, result);
            return result;
        }

        private static Type FirstInterface(object target)
        {
            Type[] interfaces = target.GetType().GetInterfaces();
            if (interfaces.Length == 0)
                throw new ArgumentException("Type '" + target.GetType().FullName + "' implements no interface, so it cannot be proxied.", nameof(target));
            return interfaces[0];
        }
    }
}
