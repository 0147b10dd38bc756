using System;

namespace ElriFen.PermissionTracking.Core.Aop.WrapAttribute
{
    //no use now and the attribute support selectivly wrap proxy.
    [AttributeUsage(AttributeTargets.Method)]
    public class NotThrowExceptionAttribute : Attribute
    {
    }
}
