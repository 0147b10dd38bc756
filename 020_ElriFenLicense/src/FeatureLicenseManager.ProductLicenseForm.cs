using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.License.Resources;

namespace ElriFen.License
{
    /// <summary>
    /// The members ProductLicenseForm (the older licence page) calls.
    /// </summary>
    internal static partial class FeatureLicenseManager
    {
        /// <summary>
        /// Whether the code's licence type is the one the product accepts (a trial is always accepted). The code is
        /// decrypted and its signature checked: a malformed or wrongly signed code throws FormatException.
        /// </summary>
        internal static bool CheckIfLicenseTypeAcceptable(string encrypted, FeatureLicenseType acceptableType)
        {
            FeatureLicense license = DecryptLicense(encrypted);
            return acceptableType == FeatureLicenseType.Invalid
                || license.LicenseType == acceptableType
                || license.LicenseCategory == FeatureLicenseCategory.Trial;
        }

        /// <summary>
        /// Adds a code for the product whose feature definition has this id (see AddLicense with the definition).
        /// </summary>
        internal static void AddLicense(SPSite contextSite, Guid featureId, string encrypted)
        {
            SPFeatureDefinition featureDefinition = SPFarm.Local.FeatureDefinitions[featureId];
            if (featureDefinition == null)
            {
                throw new InvalidLicenseException(ExceptionMessageRes.FeatureCanNotFound);
            }
            AddLicense(contextSite, featureDefinition, encrypted);
        }

        /// <summary>
        /// The licence summary found on the farm or in any licensed site collection; when none holds a licence, the
        /// summary of the given site. With ignoreObsoleted, a trial that comes from an obsolete code or from a site
        /// is dropped (an empty licence), as GetLicenseSummary does.
        /// </summary>
        internal static FeatureLicense GetLicenseSummaryFromAllSites(SPSite site, Guid featureId, bool ignoreObsoleted)
        {
            FeatureLicenseCollection collection = FindLicenseCollection(featureId);
            if (collection.EncryptedLicenses.Count == 0)
            {
                collection = GetLicenseCollection(site, featureId);
            }

            FeatureLicense license = collection.GetLicenseSummary();
            FixLicenseInfo(license, featureId);
            if (ignoreObsoleted && (license.IsObsoleted || license.StoredInSite)
                && license.LicenseCategory == FeatureLicenseCategory.Trial)
            {
                license = new FeatureLicense();
            }
            if (license.ProductInstallationDate == DateTime.MinValue)
            {
                license.ProductInstallationDate = GetLicenseCollectionFromFarm(featureId).ProductInstallationDate;
            }
            return license;
        }
    }
}
