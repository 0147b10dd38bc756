/*
 * Checks a license code for one feature. Verify looks up the feature definition in the local farm
 * by the ID given to the constructor, then hands the code to FeatureLicenseManager.AddLicense for
 * the current request's site collection. Lookup failures, duplicate licenses and obsolete licenses
 * are rethrown as this assembly's own exception types with resource messages.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.License.Resources;
using ElriFen.SharePoint;

namespace ElriFen.License.Management
{
    /// <summary>
    /// 产品授权验证工具
    /// </summary>
    internal class FeatureLicenseVerifier
    {
        /// <summary>
        /// Feature的ID字段
        /// </summary>
        private string featureId;
        private SPFeatureDefinition featureDefinition;

        public FeatureLicenseVerifier(string featureId)
        {
            this.featureId = featureId;
        }
        /// <summary>
        /// 验证授权码是否正确
        /// </summary>
        /// <param name="licenseCode">授权码</param>
        public void Verify(string licenseCode)
        {
            try
            {
                // A malformed or null ID makes the Guid constructor throw, and a missing
                // definition throws below. The catch wraps every such exception, so callers see
                // FeatureCanNotFound in each case.
                featureDefinition = SPFarm.Local.FeatureDefinitions[new Guid(featureId)];
                if (featureDefinition == null)
                {
                    throw new ArgumentException("featureId");
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ExceptionMessageRes.FeatureCanNotFound, ex);
            }

            try
            {
                // This needs an SPContext, so it only works inside a SharePoint request.
                // Exceptions other than the two caught below pass through unchanged.
                FeatureLicenseManager.AddLicense(SPContext.Current.Site, featureDefinition, licenseCode);
            }
            catch (DuplicatedLicenseException ex)
            {
                throw new InvalidLicenseException(ExceptionMessageRes.DuplicatedLicense, ex);
            }
            catch (ObsoleteLicenseException ex)
            {
                throw new InvalidLicenseException(ExceptionMessageRes.ObsoleteLicenseCode, ex);
            }
        }
    }
}
