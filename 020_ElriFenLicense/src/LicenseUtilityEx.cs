using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.SharePoint.Extensions;

namespace ElriFen.License
{
    /// <summary>
    /// The products' door to the licence check: built for a web with the product's feature id, name, version and
    /// release date, it reads the product's licences (farm first, then the site collection) through
    /// FeatureLicenseManager and decides validity through FeatureLicense. With no licence the product runs for
    /// MaximunTrailDays from its installation date, which is kept with the farm's licence data of the feature
    /// (ProductInstallationDate of the farm's FeatureLicenseCollection) and set there on the first check.
    /// </summary>
    public class LicenseUtilityEx
    {
        /// <summary>Days of the initial trial, counted from the product's installation date.</summary>
        public const int MaximunTrailDays = 30;

        /// <summary>Server-relative URL of the licence centre in Central Administration.</summary>
        public const string LicenseCenterUrl = "/_admin/elrifen.foundation/licensemanagement/licensecentermainform.aspx";

        private readonly SPWeb web;
        private Guid featureId = Guid.Empty;
        private string productName;
        private Version productVersion;
        private DateTime majorVersionReleaseDate = DateTime.MinValue;
        private bool relatedToUserAmount;

        private bool verified;
        private FeatureLicense license;
        private bool licenseValid;
        private string message;

        public LicenseUtilityEx(SPWeb web)
        {
            if (web == null)
            {
                throw new ArgumentNullException("web");
            }
            this.web = web;
        }

        public LicenseUtilityEx(SPWeb web, Guid featureId, string projectName, string productKey, string buyNowUrl, bool relatedToUserAmount)
            : this(web)
        {
            FeatureId = featureId;
            ProjectName = projectName;
            ProductKey = productKey;
            BuyNowUrl = buyNowUrl;
            RelatedToUserAmount = relatedToUserAmount;
        }

        public LicenseUtilityEx(SPWeb web, Guid featureId, string productName, string buyNowUrl)
            : this(web)
        {
            FeatureId = featureId;
            ProductName = productName;
            BuyNowUrl = buyNowUrl;
        }

        #region Product description (changing it drops the last check)

        public Guid FeatureId
        {
            get { return featureId; }
            set { featureId = value; verified = false; }
        }

        public string ProductName
        {
            get { return string.IsNullOrEmpty(productName) ? ProjectName : productName; }
            set { productName = value; verified = false; }
        }

        public Version ProductVersion
        {
            get { return productVersion; }
            set { productVersion = value; verified = false; }
        }

        public DateTime MajorVersionReleaseDate
        {
            get { return majorVersionReleaseDate; }
            set { majorVersionReleaseDate = value; verified = false; }
        }

        /// <summary>Whether the licence's user amount is checked against the site collection's users.</summary>
        public bool RelatedToUserAmount
        {
            get { return relatedToUserAmount; }
            set { relatedToUserAmount = value; verified = false; }
        }

        public string ProjectName { get; set; }

        public string ProductKey { get; set; }

        public string BuyNowUrl { get; set; }

        #endregion

        #region Result of the check

        /// <summary>The product's licence summary for this web's site collection.</summary>
        public FeatureLicense License
        {
            get { Verify(); return license; }
        }

        public bool LicenseValid
        {
            get { Verify(); return licenseValid; }
        }

        /// <summary>True while the product runs on a trial: no licence installed, or a trial licence.</summary>
        public bool TrialLicense
        {
            get { Verify(); return license.IsTrailLicense; }
        }

        /// <summary>Days left of the trial (of the trial licence, else of the initial trial); 0 once it is over.</summary>
        public int TrialPOAllowDays
        {
            get { Verify(); return Math.Max(0, license.TrialAllowDays); }
        }

        /// <summary>What the licence state means for the user: the reason of a refusal, the trial notice, or valid.</summary>
        public string LicenseManagementMessage
        {
            get { Verify(); return message; }
        }

        /// <summary>A message is shown while the product is refused or runs on a trial.</summary>
        public bool ShowLicenseManagementMessage
        {
            get { Verify(); return !licenseValid || license.IsTrailLicense || license.IsNonProduction; }
        }

        /// <summary>Site collection administrators get the message as a link to the licence page, others as text.</summary>
        public MessageDisplayMode LicenseMessageDisplayMode
        {
            get
            {
                SPUser user = web.CurrentUser;
                return user != null && user.IsSiteAdmin ? MessageDisplayMode.Link : MessageDisplayMode.Text;
            }
        }

        /// <summary>The product's page in the licence centre.</summary>
        public string LicensePageUrl
        {
            get { return string.Format("{0}?FeatureId={1}", LicenseCenterUrl, FeatureId.ToString("B")); }
        }

        /// <summary>Why a function is locked while the licence is not valid.</summary>
        public string InvalidLimitedMessage
        {
            get { Verify(); return licenseValid ? string.Empty : message; }
        }

        /// <summary>Why a function is locked while the product runs on a trial.</summary>
        public string TrialLimitedMessage
        {
            get { return LicenseUtilityRes.TrialLimited; }
        }

        /// <summary>
        /// Stops a request of a product page when the licence is not valid: throws InvalidLicenseException with the
        /// reason (the page shows it as its error).
        /// </summary>
        public void VerifyLicense()
        {
            Verify();
            if (!licenseValid)
            {
                throw new InvalidLicenseException(message);
            }
        }

        #endregion

        private void Verify()
        {
            if (verified)
            {
                return;
            }
            if (FeatureId == Guid.Empty)
            {
                throw new InvalidOperationException("The product's FeatureId is not set.");
            }

            try
            {
                DateTime installed = EnsureInstallationDate(FeatureId);
                license = FeatureLicenseManager.GetLicenseSummary(web.Site, FeatureId);
                if (license.ProductInstallationDate == DateTime.MinValue)
                {
                    license.ProductInstallationDate = installed;
                }
                licenseValid = Decide(license, out message);
            }
            catch (Exception ex) when (ex is InvalidLicenseException || ex is FormatException)
            {
                // Licence data that cannot be read, or that holds a code whose signature does not verify, counts as
                // no valid licence (not as a fresh installation).
                license = new FeatureLicense { LicenseCount = 1 };
                licenseValid = false;
                message = LicenseUtilityRes.LICENSE_INVALID;
            }
            verified = true;
        }

        /// <summary>
        /// The installation date kept with the farm's licence data of the feature; a feature that has none yet (its
        /// first check on this farm) gets today's date, saved to the farm.
        /// </summary>
        internal static DateTime EnsureInstallationDate(Guid featureId)
        {
            FeatureLicenseCollection farmCollection = FeatureLicenseManager.GetLicenseCollectionFromFarm(featureId);
            if (farmCollection.ProductInstallationDate == DateTime.MinValue)
            {
                farmCollection.FeatureId = featureId;
                farmCollection.ProductInstallationDate = DateTime.Today;
                farmCollection.SaveToFarm();
            }
            return farmCollection.ProductInstallationDate;
        }

        private bool Decide(FeatureLicense summary, out string reason)
        {
            string name = ProductName;
            if (!summary.IsLicenseValid(ProductVersion, MajorVersionReleaseDate))
            {
                reason = RefusalMessage(summary, name);
                return false;
            }

            if (summary.LicenseType == FeatureLicenseType.Server)
            {
                SPServer local = GetLocalServer();
                if (local == null || !summary.IsServerActivatedAndLicensed(local.Id))
                {
                    reason = string.Format(LicenseUtilityRes.LICENSE_LocalServerNotActive, local == null ? Environment.MachineName : local.Name);
                    return false;
                }
            }

            if (RelatedToUserAmount && !summary.IsTrailLicense)
            {
                int users = CalculateUserCount(web.Site);
                if (!summary.IsUserLicenseAmountValid(users))
                {
                    reason = string.Format(LicenseUtilityRes.LicenseLackOfUser, name);
                    return false;
                }
            }

            if (summary.IsTrailLicense)
            {
                reason = LicenseUtilityRes.TRIAL_LICENSE_PO;
            }
            else if (summary.IsNonProduction)
            {
                reason = LicenseUtilityRes.NonProduction;
            }
            else
            {
                reason = LicenseUtilityRes.LICENSE_VALID;
            }
            return true;
        }

        private static string RefusalMessage(FeatureLicense summary, string name)
        {
            switch (summary.LicenseCategory)
            {
                case FeatureLicenseCategory.Invalid:
                    return summary.LicenseCount == 0
                        ? string.Format(LicenseUtilityRes.TRIAL_EXPIRED, name)
                        : LicenseUtilityRes.LICENSE_INVALID;
                case FeatureLicenseCategory.Trial:
                    return string.Format(LicenseUtilityRes.TRIAL_EXPIRED, name);
                case FeatureLicenseCategory.PO:
                case FeatureLicenseCategory.NFR:
                    return summary.LicenseExpiredDateValid
                        ? LicenseUtilityRes.LICENSE_VersionInvalid
                        : string.Format(LicenseUtilityRes.LicenseExpired, name);
                case FeatureLicenseCategory.Regular:
                    return LicenseUtilityRes.LICENSE_VersionInvalid;
                default:
                    return LicenseUtilityRes.LICENSE_INVALID;
            }
        }

        #region Users and servers

        /// <summary>
        /// The users a licence counts in a site collection: its valid users (not groups, not the system account) whose
        /// accounts are not disabled in the directory.
        /// </summary>
        public static IList<SPUser> GetLicenseUsers(SPSite site)
        {
            return GetLicenseUsers(site.RootWeb);
        }

        public static IList<SPUser> GetLicenseUsers(SPWeb web)
        {
            List<string> disabled = WindowsUserUtility.GetDisabledUsers();
            List<SPUser> users = new List<SPUser>();
            foreach (SPUser user in web.Site.RootWeb.SiteUsers)
            {
                string loginName = user.LoginName.Substring(user.LoginName.LastIndexOf('\\') + 1).ToLower();
                if (!disabled.Contains(loginName) && user.IsValidUser())
                {
                    users.Add(user);
                }
            }
            return users;
        }

        public static int CalculateUserCount(SPSite site)
        {
            return GetLicenseUsers(site).Count;
        }

        public static int CalculateUserCount(SPWeb web)
        {
            return GetLicenseUsers(web).Count;
        }

        public static int CalculateUserCount(Guid siteId)
        {
            using (SPSite site = new SPSite(siteId))
            {
                return CalculateUserCount(site);
            }
        }

        /// <summary>The farm's servers that serve web pages (web front ends and single servers).</summary>
        public static List<SPServer> GetWebFrontEndServers()
        {
            return SPFarm.Local.Servers
                .Where(server => server.Role == SPServerRole.WebFrontEnd || server.Role == SPServerRole.SingleServer)
                .ToList();
        }

        public static List<Guid> GetWebFrontEndServerIds()
        {
            return GetWebFrontEndServers().Select(server => server.Id).ToList();
        }

        /// <summary>The code of this server for a server licence request: the farm's id of the local server.</summary>
        public static string GetServerCode()
        {
            SPServer local = GetLocalServer();
            return local == null ? string.Empty : local.Id.ToString("B").ToUpperInvariant();
        }

        /// <summary>The site collection with the most licence users in the farm.</summary>
        public static Guid GetLargestSiteCollectionId()
        {
            return Management.GlobalEnvironment.GreatestSiteId;
        }

        private static SPServer GetLocalServer()
        {
            return SPFarm.Local.Servers.FirstOrDefault(server =>
                string.Equals(server.Name, Environment.MachineName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion
    }
}
