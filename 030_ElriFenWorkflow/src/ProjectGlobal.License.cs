/*
 * Builds the product's license object for the current SharePoint web, filling it from the
 * project's shared settings and the localized feature title; a new object is made on each call.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.License;

namespace ElriFen.Workflow
{
    public partial class ProjectGlobal
    {
        public static LicenseUtilityEx GetProductLicense()
        {
            LicenseUtilityEx license = null;
            // Needs a SharePoint request context: SPContext.Current is null outside one, so this
            // line would throw.
            license = new LicenseUtilityEx(SPContext.Current.Web);
            license.FeatureId = FeatureId;
            license.ProjectName = ProjectName;
            license.ProductKey = ProductKey;
            license.BuyNowUrl = BuyNowUrl;

            license.ProductName = ResourceManager.Common.GetText(ResourceKey.FeatureTitle);
            license.RelatedToUserAmount = true;
            license.ProductVersion = new Version("1.4.1008.0");
            license.MajorVersionReleaseDate = new DateTime(2011, 7, 7);

            return license;
        }
    }
}
