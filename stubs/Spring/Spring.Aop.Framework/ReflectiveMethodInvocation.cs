// Stand-in for Spring.NET's method invocation (Spring.Aop.Framework), which no registry serves: runs the
// interceptors in order and then the target's method with the (possibly changed) arguments.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using AopAlliance.Intercept;

namespace Spring.Aop.Framework
{
    internal class ReflectiveMethodInvocation : IMethodInvocation
    {
        private readonly object target;
        private readonly IMethodInterceptor[] interceptors;
        private int position;

        internal ReflectiveMethodInvocation(object target, MethodInfo method, object[] arguments, IMethodInterceptor[] interceptors)
        {
            this.target = target;
            this.interceptors = interceptors;
            Method = method;
            Arguments = arguments;
        }

        public MethodInfo Method { get; }

        public object[] Arguments { get; }

        public Type TargetType => target.GetType();

        public object Proceed()
        {
            int current = position;
            if (current == interceptors.Length)
                return InvokeTarget();
            position = current + 1;
            try
            {
                return interceptors[current].Invoke(this);
            }
            finally
            {
                position = current;
            }
        }

        private object InvokeTarget()
        {
            try
            {
                return Method.Invoke(target, Arguments);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
        }
    }
}
