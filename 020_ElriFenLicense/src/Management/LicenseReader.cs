/*
 * Builds the per-feature license lists shown in license management, plus a display model that
 * turns one license into labels, links and buttons. GetAllFeaturesLicense first reads each
 * feature's farm license collection. Features with no farm licenses, or whose farm summary is not
 * exclusive, are then looked up in the given site collections. Both sets are merged into one list
 * per feature ID, and for features searched on site collections a Farm license, when present,
 * replaces the rest. LicenseUI wraps a single FeatureLicense with its SPFeatureDefinition, and its
 * MaxSiteUserCount must be set by the caller before farm status labels are built.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Collections;
using ElriFen.Web;

namespace ElriFen.License.Management
{
    /// <summary>
    /// Read licenses from Farm or SiteCollection
    /// </summary>
    public class LicensesReader
    {
        #region Public static methods

        /// <summary>
        /// Get all site licenses on farm and site collection
        /// </summary>
        public static List<FeatureLicenseList> GetAllFeaturesLicense(IEnumerable<Guid> featureIds, IEnumerable<Guid> siteCollectionIds)
        {
            List<FeatureLicenseList> result = new List<FeatureLicenseList>();
            List<Guid> featuresOnSiteCollection;

            //Get licenses on farm and the feature ids that need to search on site collections
            result = GetAllLicensesOnFarm(featureIds, out featuresOnSiteCollection);

            //Get licenses on site collection if have
            if (featuresOnSiteCollection.Count > 0)
            {
                // Site-collection lists are appended after the farm lists, so the merge below
                // meets a feature's farm entry first and folds its site entries into that entry.
                result.AddRange(GetAllCollectionLicenses(featuresOnSiteCollection, siteCollectionIds));
            }

            //Ensure no duplicate license
            Dictionary<Guid, FeatureLicenseList> allInDic = new Dictionary<Guid, FeatureLicenseList>();
            result.ForEach(featureLicenseList =>
            {
                // The first list seen for a feature becomes its dictionary entry, and later lists
                // with the same FeatureID are appended into that same object, so the farm list is
                // itself changed. Example: a farm list for feature A with one license, followed by
                // a site list for A with two licenses, gives one entry for A holding three
                // licenses.
                if (allInDic.ContainsKey(featureLicenseList.FeatureID) && allInDic[featureLicenseList.FeatureID] != null)
                {
                    allInDic[featureLicenseList.FeatureID].AddRange(featureLicenseList);
                }
                else
                {
                    allInDic.Add(featureLicenseList.FeatureID, featureLicenseList);
                }
            });

            //Keep only the farm license where one exists
            foreach (Guid featureID in featuresOnSiteCollection)
            {
                // Only features that were looked up on site collections are reduced; every other
                // entry is returned as merged.
                if (allInDic.ContainsKey(featureID))
                {
                    FeatureLicenseList featureLicenseList = allInDic[featureID];
                    FilterIfFarm(featureLicenseList);
                }
            }

            // Returns a new list in dictionary enumeration order; the code does no sorting.
            return new List<FeatureLicenseList>(allInDic.Values);
        }

        #region Read All Farm Licenses

        /// <summary>
        /// Get all features licenses from farm
        /// </summary>
        public static List<FeatureLicenseList> GetAllLicensesOnFarm(IEnumerable<Guid> featureIds, out List<Guid> featuresOnSiteCollection)
        {
            List<FeatureLicenseList> result = new List<FeatureLicenseList>();
            // The out list is created before the loop, so callers get an empty list rather than
            // null when featureIds is empty.
            featuresOnSiteCollection = new List<Guid>();
            FeatureLicenseCollection licenseCollection = null;
            FeatureLicense license = null;
            FeatureLicenseList featureLicenseList = null;

            foreach (Guid featureId in featureIds)
            {
                //Get license
                licenseCollection = FeatureLicenseManager.GetLicenseCollectionFromFarm(featureId);

                // With no stored farm licenses there is nothing to summarise, so the feature goes
                // straight to the site-collection queue.
                if (licenseCollection.EncryptedLicenses.Count == 0)
                {
                    featuresOnSiteCollection.Add(featureId);
                    continue;
                }

                // The collection is reduced to one summary license; only that summary is judged
                // and returned, not each stored license.
                license = licenseCollection.GetLicenseSummary();
                // A summary not saved on the farm is not returned, yet it still queues the feature
                // below when it is not exclusive; an exclusive summary not saved on the farm
                // yields neither.
                if (license.IsSavedOnFarm())
                {
                    featureLicenseList = new FeatureLicenseList();
                    featureLicenseList.FeatureID = featureId;
                    featureLicenseList.Add(license);
                    result.Add(featureLicenseList);
                }

                if (!license.IsExclusive())
                {
                    featuresOnSiteCollection.Add(featureId);
                }
            }

            return result;
        }
        #endregion

        #region Read All Site Collection Licenses
        /// <summary>
        /// Get all features licenses from site collection
        /// </summary>
        public static List<FeatureLicenseList> GetAllCollectionLicenses(IEnumerable<Guid> featureIds, IEnumerable<Guid> siteCollectionIds)
        {
            // Reading is delegated to SiteCollectionLicensesFarmReader through its
            // SiteCollectionLicenseReader base type; this method adds no filtering of its own.
            SiteCollectionLicenseReader reader = new SiteCollectionLicensesFarmReader(featureIds, siteCollectionIds);
            return reader.GetAllCollectionLicenses();
        }

        #endregion
        #endregion

        #region Public static helper methods

        /// <summary>
        /// Find feature licenses by feature id in feature license list
        /// </summary>
        public static FeatureLicenseList FindLicensesByFeature(IEnumerable<FeatureLicenseList> source, SPFeatureDefinition feature)
        {
            // Linear scan that returns the first list whose FeatureID equals the definition's Id,
            // or null when none matches.
            foreach (FeatureLicenseList licenseList in source)
            {
                if (licenseList.FeatureID == feature.Id)
                {
                    return licenseList;
                }
            }

            return null;
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// Filter if exits farm license
        /// </summary>
        private static void FilterIfFarm(FeatureLicenseList featureLicenses)
        {
            // Picks the first license of type Farm. When one exists, the list is cleared and
            // refilled with only that license; with none, the list is left untouched.
            FeatureLicense license = featureLicenses.Find(delegate(FeatureLicense license1)
            {
                return license1.LicenseType == FeatureLicenseType.Farm;
            });

            if (license != null)
            {
                featureLicenses.Clear();
                featureLicenses.Add(license);
            }
        } 

        #endregion
    }
    /// <summary>
    /// UI model of license.
    /// </summary>
    public class LicenseUI
    {
        /// <summary>
        /// Wraps one license and the feature definition it belongs to; MaxSiteUserCount stays 0
        /// until set.
        /// </summary>
        public LicenseUI(FeatureLicense license, SPFeatureDefinition feature)
        {
            License = license;
            Feature = feature;
        }

        public FeatureLicense License { get; set; }

        public SPFeatureDefinition Feature { get; set; }

        /// <summary>
        /// User count compared with a Farm license's amount in the status label; with the default
        /// 0, any non-negative farm amount shows green.
        /// </summary>
        public int MaxSiteUserCount { get; set; }

        public string GetLicenseTypeDisplayString()
        {
            FeatureLicense license = License;
            // The trial flag wins over everything else and returns without the non-production
            // suffix.
            if (license.IsTrailLicense)
            {
                return Resources.LicenseCenterMainFormRes.LicenseType_Trial;
            }
            string result = string.Empty;
            // A Trial category is shown with the no-registration text, not the trial text.
            if (license.LicenseCategory == FeatureLicenseCategory.Trial)
            {
                result = Resources.LicenseCenterMainFormRes.LicenseType_NoRegistration;
            }
            else
            {
                switch (license.LicenseType)
                {
                    case FeatureLicenseType.CAL:
                        result = Resources.LicenseCenterMainFormRes.LicenseType_CAL;
                        break;
                    case FeatureLicenseType.Farm:
                        result = Resources.LicenseCenterMainFormRes.LicenseType_Farm;
                        break;
                    case FeatureLicenseType.Server:
                        result = Resources.LicenseCenterMainFormRes.LicenseType_Server;
                        break;
                    case FeatureLicenseType.SiteCollection:
                        result = Resources.LicenseCenterMainFormRes.LicenseType_SiteCollection;
                        break;
                    case FeatureLicenseType.Invalid:
                        // An Invalid type still shows as a site-collection license when it carries
                        // a positive count, a positive amount and a site ID; otherwise it falls
                        // back to the no-registration text.
                        if (license.LicenseCount > 0 && license.Amount > 0
                            && license.SiteId != Guid.Empty)
                        {
                            result = Resources.LicenseCenterMainFormRes.LicenseType_SiteCollection;
                        }
                        else
                        {
                            result = Resources.LicenseCenterMainFormRes.LicenseType_NoRegistration;
                        }
                        break;
                    default:
                        result = Resources.LicenseCenterMainFormRes.LicenseType_NoRegistration;
                        break;
                }
            }

            // Non-production licenses get a suffix, for example the farm text followed by the
            // non-production text in parentheses.
            if (license.IsNonProduction)
            {
                result = string.Format("{0}({1})", result, Resources.LicenseCenterMainFormRes.LicenseStatus_NonProduction);
            }
            return result;
        }

        public Label CreateLicenseCategoryLabel()
        {
            Label label = new Label();

            string text = string.Empty;
            switch (License.LicenseCategory)
            {
                case FeatureLicenseCategory.Regular:
                    text = Resources.LicenseCenterMainFormRes.LicenseCategory_Regular;
                    break;
                case FeatureLicenseCategory.PO:
                    text = Resources.LicenseCenterMainFormRes.LicenseCategory_PO;
                    break;
                case FeatureLicenseCategory.NFR:
                    text = Resources.LicenseCenterMainFormRes.LicenseCategory_NFR;
                    break;
                case FeatureLicenseCategory.Trial:
                    text = Resources.LicenseCenterMainFormRes.LicenseCategory_Trial;
                    break;
                default:
                    text = Resources.LicenseCenterMainFormRes.LicenseCategory_Invalid;
                    break;
            }

            // Appends the invalid date for every category except Regular and the enum's default
            // value; for example, an NFR license shows its category text followed by the short
            // date in parentheses.
            if (License.LicenseCategory != FeatureLicenseCategory.Regular
                && License.LicenseCategory != default(FeatureLicenseCategory))
            {
                text = string.Format("{0}({1})", text, License.InvalidDate.ToShortDateString());
            }

            label.Text = text;
            return label;
        }

        public Label CreateLicenseStatusLabel()
        {
            string text = string.Empty;
            ElriFenFeature feature = new ElriFenFeature(Feature);
            var productVersion = feature.ProductVersion;
            var releaseDate = feature.MarjorReleaseDate;

            Label label = new Label();
            // Checks run in a fixed order, and the first failing one returns a red label: obsolete
            // (unless the feature allows low-version licenses), then version validity for
            // non-trial licenses, then expiry. Only after these is the amount compared with usage.
            if (License.IsObsoleted && !feature.UseLowVersionLicense())
            {
                text = Resources.LicenseCenterMainFormRes.LicenseStatus_Obsolete;
                label.ForeColor = System.Drawing.Color.Red;
                label.Text = text;
                return label;
            }
            else if (License.LicenseCategory != FeatureLicenseCategory.Trial && !License.IsProductVersionValid(productVersion, releaseDate))
            {
                label.ForeColor = System.Drawing.Color.Red;
                label.Text = Resources.LicenseCenterMainFormRes.LicenseStatus_VersionExpired;
                return label;
            }

            if (!License.LicenseExpiredDateValid)
            {
                text = Resources.LicenseCenterMainFormRes.LicenseStatus_Expiration;
                label.ForeColor = System.Drawing.Color.Red;
                label.Text = text;
                return label;
            }

            if (License.LicenseType == FeatureLicenseType.Server)
            {
                text = string.Format(Resources.LicenseCenterMainFormRes.LicenseStatus_ServerAmount, License.Amount);
                // Server licenses are counted against web front-end servers: an amount of 2 with 3
                // front ends is red, and 3 with 3 is green.
                label.ForeColor = License.Amount < LicenseUtilityEx.GetWebFrontEndServers().Count
                                      ? System.Drawing.Color.Red
                                      : System.Drawing.Color.Green;
                label.Text = text;
                return label;
            }
            else if (License.LicenseType == FeatureLicenseType.Farm || License.LicenseType == FeatureLicenseType.SiteCollection)
            {
                int siteUsers;

                // Site-collection licenses count users of their own site, while farm licenses use
                // the caller-supplied MaxSiteUserCount.
                if (License.LicenseType == FeatureLicenseType.SiteCollection)
                {
                    siteUsers = GetSiteUserCount();
                }
                else
                {
                    siteUsers = MaxSiteUserCount;
                }

                text = string.Format(Resources.LicenseCenterMainFormRes.LicenseStatus_UserAmount, License.Amount);
                // Red only when usage exceeds the amount, for example an amount of 50 with 51
                // users; equal counts stay green.
                label.ForeColor = License.Amount < siteUsers ? System.Drawing.Color.Red : System.Drawing.Color.Green;
                label.Text = text;
                return label;
            }
            else
            {
                // Any other license type gets an empty label in the default color.
                label.Text = text;
                return label;
            }
        }

        public WebControl CreateDownLoadButton(Guid maxSiteId)
        {
            ImageContainer container = new ImageContainer();
            container.Text = Resources.LicenseCenterMainFormRes.LicenseList_DownloadText;
            // Farm licenses pass the caller's maxSiteId to the client function, and others pass
            // their own SiteId; the trailing return false stops the click from posting back.
            container.Attributes["onclick"] = string.Format("PRIBENIX.LC.downloadUserDetail('{0}'); return false;", License.IsFarmLicense ? maxSiteId.ToString() : License.SiteId.ToString());
            return container;
        }

        public WebControl CreateActivateServerButton()
        {
            var container = new ImageContainer();
            // Putting the feature ID in the control ID keeps the buttons for different features
            // distinct on one page.
            container.ID = string.Format("activateServers_{0}", License.FeatureId);
            container.Text = Resources.LicenseCenterMainFormRes.LicenseList_ActivateServerLink;
            container.ToolTip = Resources.LicenseCenterMainFormRes.ActivateServerTooltip;
            container.Attributes["onclick"] = string.Format("PRIBENIX.LC.activateServer('{0}'); return false;", License.FeatureId);
            return container;
        }

        public Label CreateFarmSiteUsersLabel(int farmMaxUsers)
        {
            Label siteUserLabel = new Label();

            // The site-collection type is checked before IsFarmLicense; a license matching neither
            // gets an empty label.
            if (License.LicenseType == FeatureLicenseType.SiteCollection)
            {
                siteUserLabel.Text = string.Format(Resources.LicenseCenterMainFormRes.LicenseStatus_ClientUserAmount, GetSiteUserCount());
            }
            else if (License.IsFarmLicense)
            {
                siteUserLabel.Text = string.Format(Resources.LicenseCenterMainFormRes.LicenseStatus_ClientUserAmount, farmMaxUsers);
            }

            return siteUserLabel;
        }

        public HyperLink CreateSiteLink()
        {
            HyperLink link = new HyperLink();
            // Only site-collection licenses get a target; every other type returns an empty
            // HyperLink.
            if (License.LicenseType == FeatureLicenseType.SiteCollection)
            {
                var siteId = License.SiteId;
                // The site is opened by its ID through SecurityUtility.RunWithElevatedPrivileges,
                // and the link is filled from its root web inside the delegate.
                SecurityUtility.RunWithElevatedPrivileges(siteId, delegate(SPSite delegateSite)
                {
                    link.NavigateUrl = delegateSite.RootWeb.Url;
                    link.Target = "_blank";
                    // The title is HTML-encoded before it becomes link text.
                    link.Text = SPHttpUtility.HtmlEncode(delegateSite.RootWeb.Title);
                });
            }

            return link;
        }

        public string GetSupportInfor()
        {
            // Without premium support a fixed resource text is returned; otherwise the support
            // expiry date is returned in short date format.
            if (!License.HasPremiumSupport)
            {
                return Resources.LicenseCenterMainFormRes.PremiumSupport_NoSupport;
            }
            else
            {
                return License.PremuimSupportExpireDate.ToShortDateString();
            }
        }

        private int GetSiteUserCount()
        {
            // Returns 0 for any other license type, so a real count is only produced for
            // site-collection licenses.
            if (License.LicenseType == FeatureLicenseType.SiteCollection)
            {
                return LicenseUtilityEx.CalculateUserCount(License.SiteId);
            }

            return 0;
        }
    }
}
