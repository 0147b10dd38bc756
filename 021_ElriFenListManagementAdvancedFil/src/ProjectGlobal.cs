/*
 * Exposes the license helper for this feature, built from fixed product identifiers and the
 * current web.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.License;
using ElriFen.ListManagement.Core.License;
namespace ElriFen.ListManagement.AdvancedFilter
{
    class ProjectGlobal
    {
        #region License
        static readonly string productKey = "GarriRex_ListManagement_AdvancedFilter";
        static readonly string projectName = "GarriRex.ListManagement.AdvancedFilter";
        static readonly string productName = "GarriRex AdvancedFilter";
        static readonly string buyNowUrl = "http://www.garrirex.example/sharepoint-list-advanced-filter.html";
        static readonly Guid featureId = new Guid("9ab91faa-d349-4747-a565-d240e0763de6");
        static readonly Version buildVersion = new System.Version("2.2.517.0");

        public static LicenseUtilityEx LicenseUtility
        {
            // Calls LicenseManager.GetLicenseUtil again on every read, with no caching. It reads
            // SPContext.Current.Web, so it needs a SharePoint request context.
            get { return LicenseManager.GetLicenseUtil(SPContext.Current.Web, featureId, productKey, projectName, buyNowUrl, productName, buildVersion); }
        }
        #endregion
    }
}
