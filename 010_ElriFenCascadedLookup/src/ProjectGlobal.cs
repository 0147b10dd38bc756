using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.CascadedLookup.Service;
using ElriFen.License;
using ElriFen.ListTransfer.Logging;
using CrossSite = ElriFen.CrossSiteLookup.ProjectGlobal;

namespace ElriFen.CascadedLookup
{
    /// <summary>
    /// The cascaded lookup's settings: its trace log, its licence (a feature and product key of its own, sold with
    /// the cross-site lookup) and the service that finds the choices its controls and handler offer.
    /// </summary>
    internal static class ProjectGlobal
    {
        internal static readonly string ProjectName = "ElriFen.CascadedLookup";

        private static TraceUtility sptracer;
        private static CascadedLookupValueService lookupValueServices;

        internal static TraceUtility SPTracer
        {
            get
            {
                if (sptracer == null)
                {
                    sptracer = CrossSite.GetTraceUtility();
                    sptracer.DefaultLogLevel = TraceSeverity.Medium;
                }
                return sptracer;
            }
        }

        internal static LicenseUtilityEx GetLicenseUtilForCascaded(SPWeb web)
        {
            LicenseUtilityEx license = CrossSite.GetLicenseUtilForCrossSite(web);
            license.FeatureId = CrossSite.FeatureId_Cascaded;
            license.ProjectName = ProjectName;
            license.ProductKey = CrossSite.ProductKey_Cascaded;
            license.ProductName = ElriFen.CrossSiteLookup.Resource.ElriFen_CrossSiteLookup.CascadedFeatureTitle;
            return license;
        }

        /// <summary>Script and style URLs are used as they are (no version query is added).</summary>
        internal static string AddVersionSuffix(string url)
        {
            return url;
        }

        internal static CascadedLookupValueService LookupValueServices
        {
            get
            {
                if (lookupValueServices == null)
                    lookupValueServices = new CascadedLookupValueService();
                return lookupValueServices;
            }
        }
    }
}
