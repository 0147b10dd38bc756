namespace ElriFen.SharePoint.Aop.WrapAttribute
{
    /// <summary>
    /// 028's ElevatePrivilege marker under the name that 014, 017 and 027 import. It derives from 028's attribute, so a
    /// pointcut on 028's ElevatePrivilegeAttribute (IsDefined matches derived attributes) marks these methods too.
    /// </summary>
    public class ElevatePrivilegeAttribute : ElriFen.PermissionTracking.Core.Aop.WrapAttribute.ElevatePrivilegeAttribute
    {
    }

    /// <summary>
    /// 028's SPDoesNotCatchAccessDeniedException marker under the name that 014, 017 and 027 import (see
    /// ElevatePrivilegeAttribute).
    /// </summary>
    public class SPDoesNotCatchAccessDeniedExceptionAttribute : ElriFen.PermissionTracking.Core.Aop.WrapAttribute.SPDoesNotCatchAccessDeniedExceptionAttribute
    {
    }
}
