namespace ElriFen.Core.Aop.WrapAttribute
{
    /// <summary>
    /// 028's LogException marker under the name that 014, 017 and 027 import. It derives from 028's attribute, so a
    /// pointcut on 028's LogExceptionAttribute (IsDefined matches derived attributes) marks these methods too.
    /// </summary>
    public class LogExceptionAttribute : ElriFen.PermissionTracking.Core.Aop.WrapAttribute.LogExceptionAttribute
    {
    }

    /// <summary>
    /// 028's NotThrowException marker under the name that 014, 017 and 027 import (see LogExceptionAttribute).
    /// </summary>
    public class NotThrowExceptionAttribute : ElriFen.PermissionTracking.Core.Aop.WrapAttribute.NotThrowExceptionAttribute
    {
    }
}
