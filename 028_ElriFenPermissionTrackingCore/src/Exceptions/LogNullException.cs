/*
 * Thrown by AopProxyWrapper when its static Log is unset as a proxy is built.
 */
using System;

namespace ElriFen.PermissionTracking.Core.Exceptions
{
    [Serializable]
    public class LogNullException : Exception
    {
        public LogNullException() : base("AopProxyWapper DI Log is null.")
        {
        }
    }
}
