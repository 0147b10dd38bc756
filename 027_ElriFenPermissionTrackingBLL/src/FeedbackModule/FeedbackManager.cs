/*
 * Reports environment details: the OS version string with its service pack, the local farm's
 * SharePoint build version, and the number of servers in the farm. All three methods carry the
 * same attributes for elevated privilege and exception logging.
 */
namespace ElriFen.PermissionTracking.BLL.FeedbackModule
{
    using System;
    using Microsoft.SharePoint.Administration;
    using ElriFen.Core.Aop.WrapAttribute;
    using ElriFen.PermissionTracking.SystemInterface.FeedbackModule;
    using ElriFen.SharePoint.Aop.WrapAttribute;

    #pragma warning disable 1591
    public class FeedbackManager : IFeedback
    {
        #region Method Members

        [NotThrowException]
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        public string GetOperatingSystemInfo()
        {
            // The two parts are joined with one space, so an empty ServicePack leaves a trailing
            // space, as in "Microsoft Windows NT 6.1 ".
            return string.Format("{0} {1}", Environment.OSVersion.VersionString, Environment.OSVersion.ServicePack);
        }

        [NotThrowException]
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        public string GetSharePointVersionInfo()
        {
            return string.Format("{0}", SPFarm.Local.BuildVersion);
        }

        [NotThrowException]
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        public int GetNumberOfServer()
        {
            return SPFarm.Local.Servers.Count;
        }

        #endregion
    }
}
