using System;

namespace ElriFen.License
{
    /// <summary>
    /// The licence state of a product, from the summary of the licences the farm holds for its feature (020).
    /// </summary>
    public class LicenseInfo
    {
        public LicenseInfo(ProductInfo product)
        {
            FeatureLicense summary = FeatureLicenseManager.GetLicenseCollectionFromFarm(product.Id).GetLicenseSummary();
            Valid = summary.IsValid;
            InvalidDate = summary.InvalidDate;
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
