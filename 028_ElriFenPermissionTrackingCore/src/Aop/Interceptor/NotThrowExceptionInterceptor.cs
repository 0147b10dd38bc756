using System;
using AopAlliance.Intercept;

namespace ElriFen.PermissionTracking.Core.Aop.Interceptor
{
    //The class must be wrapped by LogExceptionInterceptor.
    public class NotThrowExceptionInterceptor : IMethodInterceptor
    {
        /// <summary>
        /// Swallows every exception and returns a default value instead. A bool return gives false,
        /// an enum return gives boxed 0, any other value type gives its default value, and every
        /// other return type gives null.
        /// </summary>
        public object Invoke(IMethodInvocation invocation)
        {
            object result = null;
            try
            {
                result = invocation.Proceed();
            }
            catch (Exception)
            {
                //在异常发生时，取得返回值的类型，如果是结构体，
                //如果是bool返回false（毕竟大多数函数是判断语句，false比较符合；
                //否则判断是enum返回0，既然是结构体，返回默认结构编号0应该比较符合；）
                //其余值类型返回默认值，其余类型返回null。
                if (result == null)
                {
                    Type returnType = invocation.Method.ReturnType;
                    if (returnType.IsValueType)
                    {
                        // The type names are compared, not the types themselves. A
                        // case-insensitive culture comparison of "System.Boolean" is enough here.
                        if (returnType.FullName.Equals(typeof(bool).FullName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            result = false;
                        }
                        else if (returnType.IsEnum)
                        {
                            result = 0;
                        }
                        else if (returnType != typeof(void))
                        {
                            result = Activator.CreateInstance(returnType);
                        }
                    }
                }
            }
            return result;
        }
    }
}
