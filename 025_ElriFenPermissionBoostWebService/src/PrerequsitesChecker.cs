using System;
using Microsoft.SharePoint.Administration;

using ElriFen.CommonResources;

namespace ElriFen.PermissionBoost.WebServicesSetup
{
    /// <summary>
    /// What the farm must have before the web services go on it.
    /// </summary>
    public static class PrerequsitesChecker
    {
        private static readonly Version Permission3 = new Version(3, 0);

        /// <summary>
        /// The Microsoft SharePoint Foundation Web Application service runs on the web front ends:
        /// it is installed when the farm has at least one.
        /// </summary>
        public static bool IsMSFWAInstalled()
        {
            foreach (SPServer server in SPFarm.Local.Servers)
            {
                if (IsServerWFE(server))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The web services apply Column View Permission 3 rules: its feature must be installed in
        /// the farm with a Version property of 3 or later.
        /// </summary>
        public static bool IsPermissionUpgradedTo3(out string errorMessage)
        {
            SPFeatureDefinition feature = SPFarm.Local.FeatureDefinitions[ProjectGlobal.ColumnPermissionFeatureId];
            Version version = null;
            if (feature != null && feature.Properties["Version"] != null)
            {
                Version.TryParse(feature.Properties["Version"].Value, out version);
            }
            if (version == null || version < Permission3)
            {
                errorMessage = CommonUIString.PrerequsitesChecker_PermissionNotUpgraded;
                return false;
            }
            errorMessage = string.Empty;
            return true;
        }

        public static bool IsServerWFE(SPServer server)
        {
            return server.Role == SPServerRole.WebFrontEnd || server.Role == SPServerRole.SingleServer;
        }
    }
}
