/*
 * Wraps an exception raised inside an interceptor, so callers see one type and keep the original
 * as the inner exception.
 */
using System;

namespace ElriFen.PermissionTracking.Core.Exceptions
{
    [Serializable]
    public class AOPWeavingException : Exception
    {
        public AOPWeavingException(Exception innerException)
            : base("AOP weaving Exception.", innerException)
        {
        }
    }
}
