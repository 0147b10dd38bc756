/*
 * Names the keys under which a feature's settings are looked up, for example purchase link,
 * manufacturer, visibility, license version and type, license page, product version, release date
 * and beta expiry.
 */
namespace ElriFen.License
{
    public class ProjectGlobal
    {
        #region Feature manager key definition

        public static readonly string FeatureKey_BuyNowUrl = "BuyNowUrl";
        public static readonly string FeatureKey_Manufacturer = "Manufacturer";
        public static readonly string FeatureKey_Hidden = "Hidden";

        public static readonly string FeatureKey_LicenseVersion = "LicenseVersion";
        public static readonly string FeatureKey_LicenseType = "LicenseType";

        public static readonly string FeatureKey_LicensePage = "LicensePage";

        /// <summary>
        /// The key text differs from the field name: product version is stored under "Version" and
        /// the major release date under "Release".
        /// </summary>
        public static readonly string FeatureKey_ProductVersion = "Version";
        public static readonly string FeatureKey_MajorReleaseDate = "Release";

        public static readonly string FeatureKey_BetaVersion = "BetaVersion";
        public static readonly string FeatureKey_BetaVersionExpirationDate = "BetaVersionExpirationDate";

        #endregion
    }
}
