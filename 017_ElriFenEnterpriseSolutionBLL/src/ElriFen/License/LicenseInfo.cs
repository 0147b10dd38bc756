using System;

namespace ElriFen.License
{
    /// <summary>
    /// The licence state of a product as 020's licence engine judges it (LicenseUtilityEx on the product's site): a farm
    /// that holds no licence for the product runs in its initial trial, counted from the installation date.
    /// </summary>
    public class LicenseInfo
    {
        public LicenseInfo(ProductInfo product)
        {
            var utility = new LicenseUtilityEx(product.Site.RootWeb)
            {
                FeatureId = product.Id,
                ProductName = product.Name,
                ProductVersion = product.Version,
                MajorVersionReleaseDate = product.ReleaseDate
            };
            FeatureLicense summary = utility.License;
            Valid = utility.LicenseValid;
            InvalidDate = summary.LicenseCount == 0 ? summary.InitialTrailExpireDate : summary.InvalidDate;
            PremuimSupportExpireDate = summary.PremuimSupportExpireDate;
            ServerAmount = (int)summary.Amount;
        }

        public bool Valid { get; private set; }

        /// <summary>The day the licence ends; DateTime.MaxValue when it never does, MinValue when none is set.</summary>
        public DateTime InvalidDate { get; private set; }

        public DateTime PremuimSupportExpireDate { get; private set; }

        /// <summary>The number of servers licensed; 0 when the licence sets no limit.</summary>
        public int ServerAmount { get; private set; }
    }
}
