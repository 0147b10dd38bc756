/*
 * Gathers feature license collections from a source set by the subclass and groups their summaries
 * into one list per feature id. The farm reader supplies them by opening each given site
 * collection with elevated privileges and asking FeatureLicenseManager for the requested features.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using ElriFen.SharePoint;
using Microsoft.SharePoint;
using ElriFen.SharePoint.Extensions;
using System.Collections;

namespace ElriFen.License.Management
{
    public abstract class SiteCollectionLicenseReader
    {
        #region properties.
        private IEnumerable<Guid> featureIds;

        public IEnumerable<Guid> FeatureIds
        {
            get { return featureIds; }
            set { featureIds = value; }
        }
       #endregion
        #region methods.
        /// <summary>
        /// Return all license collections.
        /// </summary>
        protected abstract List<FeatureLicenseCollection> GetLicenseLists();

        /// <summary>
        /// Any exception while fetching or grouping is swallowed. If GetLicenseLists throws, the
        /// result is empty.
        /// </summary>
        public List<FeatureLicenseList> GetAllCollectionLicenses()
        {
            List<FeatureLicenseList> lists = new List<FeatureLicenseList>();

            Dictionary<Guid, FeatureLicenseList> featureLicensesDict = new Dictionary<Guid, FeatureLicenseList>();
            try
            {
                var licenseLists = GetLicenseLists();
                foreach (var item in licenseLists)
                {
                    // Example: collections for features A, B, A give two lists, with A holding two
                    // summaries in the order read.
                    if (featureLicensesDict.ContainsKey(item.FeatureId) && featureLicensesDict[item.FeatureId] != null)
                    {
                        featureLicensesDict[item.FeatureId].Add(item.GetLicenseSummary());
                    }
                    else
                    {
                        FeatureLicenseList newList = new FeatureLicenseList();
                        newList.FeatureID = item.FeatureId;
                        newList.Add(item.GetLicenseSummary());
                        featureLicensesDict[item.FeatureId] = newList;
                    }
                }
            }
            catch { }

            lists.AddRange(featureLicensesDict.Values);
            return lists;
        }
        #endregion
    }

    /// <summary>
    /// Reads licenses for a fixed set of site collections given at construction.
    /// </summary>
    public class SiteCollectionLicensesFarmReader : SiteCollectionLicenseReader
    {
        #region properties.
        private IEnumerable<Guid> siteCollectionIds;

        public IEnumerable<Guid> SiteCollectionIds
        {
            get { return siteCollectionIds; }
        }
        #endregion
        #region constructor.
        public SiteCollectionLicensesFarmReader(IEnumerable<Guid> featureIds, IEnumerable<Guid> siteCollectionIds)
        {
            FeatureIds = featureIds;
            this.siteCollectionIds = siteCollectionIds;
        }
        #endregion

        /// <summary>
        /// One delegate is created and reused for every site; it appends into licenseColls. An
        /// exception from any site escapes to GetAllCollectionLicenses, which discards everything
        /// gathered.
        /// </summary>
        protected override List<FeatureLicenseCollection> GetLicenseLists()
        {
            SecurityUtility.CodeToRunElevatedWithSite runElevated = null;
            
            List<FeatureLicenseCollection> licenseColls = new List<FeatureLicenseCollection>();
            foreach (var siteId in this.SiteCollectionIds)
            {
                var tempSiteId = siteId;   
                if (runElevated == null)
                {
                    runElevated = (site) => licenseColls.AddRange(FeatureLicenseManager.GetLicenseCollectionsFromSite(site, FeatureIds));
                }
                SecurityUtility.RunWithElevatedPrivileges(tempSiteId, runElevated);
            }

            return licenseColls;
        }
    }
}
