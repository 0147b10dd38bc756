/*
 * Returns the web application collection of the farm's content service. The call runs inside the
 * wrapping attributes applied to it.
 */
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.SystemInterface.FarmModule;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.FarmModule
{
    public class FarmManager : IFarmManager
    {
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [ElevatePrivilege]
        [NotThrowException]
        public SPWebApplicationCollection GetAllWebApplications()
        {
            return SPWebService.ContentService.WebApplications;
        }
    }
}
