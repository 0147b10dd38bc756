using System;
using Microsoft.SharePoint;
using ElriFen.License;

namespace ElriFen.ListTransfer
{
    /// <summary>
    /// The product's licence check (020's LicenseUtilityEx), kept apart from ProjectGlobal.cs.
    /// </summary>
    internal partial class ProjectGlobal
    {
        public static LicenseUtilityEx GetLicenseUtil(SPWeb web)
        {
            return new LicenseUtilityEx(web)
            {
                FeatureId = FeatureId,
                ProjectName = ProjectName,
                ProductKey = ProductKey,
                BuyNowUrl = BuyNowUrl,
                ProductName = Resource.ElriFenListTransferRes.FeatureTitle,
                RelatedToUserAmount = true,
                ProductVersion = new Version(BuildVersion),
                MajorVersionReleaseDate = new DateTime(2011, 9, 23)
            };
        }
    }
}
