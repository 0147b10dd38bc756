/*
 * Keeps the product's license parameters in one static place. The static constructor fills them,
 * and UpdateLicenseDataWithCurrentCulture rebuilds them so that the localized name and purchase
 * link follow the current UI culture.
 */
using System;
using ElriFen.EnterpriseSolution.SystemInterface.LicenseModule;


namespace ElriFen.EnterpriseSolution.Core
{
    public static class ProjectGlobal
    {
        /// <summary>
        /// With a private setter, only this class replaces the object, but callers can still change
        /// its members.
        /// </summary>
        public static LicenseParameter LicenseParameter{ get; private set; }
        static ProjectGlobal()
        {
            LicenseParameter = new LicenseParameter();
            LicenseParameter.ProductId = new Guid("{3D1390AF-9664-406B-A9CB-0DA658BA6670}");
            LicenseParameter.ProductName = Resources.UIResource.Product_Name;
            LicenseParameter.BuyUrl = Resources.UIResource.Product_BuyUrl;
            LicenseParameter.Version = new Version("2.6.1.720");
            LicenseParameter.ReleaseDate = new DateTime(2013, 3, 25);
        }

        public static void UpdateLicenseDataWithCurrentCulture()
        {
            // A new object is assigned rather than edited, so callers holding the old reference
            // keep the old values; the fixed values here must match those in the static
            // constructor.
            LicenseParameter = new LicenseParameter();
            LicenseParameter.ProductId = new Guid("{3D1390AF-9664-406B-A9CB-0DA658BA6670}");
            LicenseParameter.ProductName = Resources.UIResource.Product_Name;
            LicenseParameter.BuyUrl = Resources.UIResource.Product_BuyUrl;
            LicenseParameter.Version = new Version("2.6.1.720");
            LicenseParameter.ReleaseDate = new DateTime(2013, 3, 25);
        }

        public static class CVPProjectGlobal
        {
            /// <summary>
            /// Fixed values shared by the CVP module.
            /// </summary>
            public static readonly int PageSize = 20;

            public static readonly Guid PersonalViewID = new Guid("339CDEC9-AF72-4AF5-8F22-DC451F6BC16E");
        }
    }
}
