using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.License.Resources;

namespace ElriFen.License
{
    /// <summary>
    /// The member 017's LicenseManager (the Permission Manager site's licence registration) calls.
    /// </summary>
    internal static partial class FeatureLicenseManager
    {
        /// <summary>
        /// Adds a licence code for the product the code names (its feature definition in the farm).
        /// </summary>
        internal static void AddLicense(SPSite contextSite, string encrypted)
        {
            FeatureLicense license = DecryptLicense(encrypted);
            SPFeatureDefinition definition = SPFarm.Local.FeatureDefinitions[license.FeatureId];
            if (definition == null)
                throw new InvalidLicenseException(ExceptionMessageRes.LicenseCanNotActivateProduct);
            AddLicense(contextSite, definition, encrypted);
        }
    }
}
