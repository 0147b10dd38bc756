/*
 * Holds one decoded licence for a feature: its identity, type and category, amount, servers,
 * expiry dates and premium support. It also carries runtime state (installation date, activated
 * servers, licence count) that XmlSerializer leaves out. Several boolean properties are views over
 * LicenseCategory or LicenseType, so setting one rewrites the enum. A summary instance built by
 * FeatureLicenseCollection is then checked several ways: IsLicenseValid for category, expiry and
 * version, IsServerValid and IsServerActivatedAndLicensed per server, and IsUserLicenseAmountValid
 * for user counts against Amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;


namespace ElriFen.License
{
    public class FeatureLicense
    {
        private string productName;
        private Guid productUId = Guid.Empty;
        private Guid featureId = Guid.Empty;
        private string versionNumber;

        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public Guid ProductUId
        {
            get { return productUId; }
            set { productUId = value; }
        }

        public Guid FeatureId
        {
            get { return featureId; }
            set { featureId = value; }
        }

        public string VersionNumber
        {
            get { return versionNumber; }
            set { versionNumber = value; }
        }

        private FeatureLicenseType licenseType;
        public FeatureLicenseType LicenseType
        {
            get
            {
                // A stored Invalid type with no creation date reads as SiteCollection when a site
                // and a positive amount are present. For example, licenseType Invalid, CreateDate
                // MinValue, SiteId set and Amount 50 gives SiteCollection, while Amount 0 still
                // gives Invalid. The field itself is never changed here.
                if (licenseType == FeatureLicenseType.Invalid && this.CreateDate == DateTime.MinValue)
                {
                    if (this.SiteId != Guid.Empty && this.Amount > 0)
                    {
                        return FeatureLicenseType.SiteCollection;
                    }
                }
                return licenseType;
            }
            set { licenseType = value; }
        }

        private FeatureLicenseCategory licenseCategory;
        public FeatureLicenseCategory LicenseCategory
        {
            get { return licenseCategory; }
            set { licenseCategory = value; }
        }

        private bool hasPremiumSupport;
        public bool HasPremiumSupport
        {
            get { return hasPremiumSupport; }
            set { hasPremiumSupport = value; }
        }

        private DateTime premuimSupportExpireDate = DateTime.MinValue;
        public DateTime PremuimSupportExpireDate
        {
            get { return premuimSupportExpireDate; }
            set { premuimSupportExpireDate = value; }
        }

        /// <summary>
        /// GetLicenseSummary appends to this list in place, so it must not be set to null before a
        /// summary is built.
        /// </summary>
        private List<Guid> serverIds = new List<Guid>();
        public List<Guid> ServerIds
        {
            get { return serverIds; }
            set { serverIds = value; }
        }

        private List<Guid> excludedServerIds = new List<Guid>();
        public List<Guid> ExcludedServerIds
        {
            get { return excludedServerIds; }
            set { excludedServerIds = value; }
        }

        private Guid farmId = Guid.Empty;
        public Guid FarmId
        {
            get { return farmId; }
            set { farmId = value; }
        }

        private Guid siteId = Guid.Empty;
        public Guid SiteId
        {
            get { return siteId; }
            set { siteId = value; }
        }

        private long amount;
        public long Amount
        {
            get { return amount; }
            set { amount = value; }
        }

        private bool isNonProduction;

        private DateTime invalidDate = DateTime.MinValue;
        public DateTime InvalidDate
        {
            get { return invalidDate; }
            set { invalidDate = value; }
        }

        private DateTime createDate = DateTime.MinValue;
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }

        private FeatureLicenseOperation opreationType;
        public FeatureLicenseOperation OpreationType
        {
            get { return opreationType; }
            set { opreationType = value; }
        }

        public bool IsNonProduction
        {
            get { return isNonProduction; }
            set { isNonProduction = value; }
        }

        private bool isTrial;
        public bool IsTrial
        {
            get { return this.LicenseCategory == FeatureLicenseCategory.Trial; }
            // Setting true overwrites any category. Clearing resets to Invalid only when the
            // category is currently Trial, so IsTrial = false on an NFR licence leaves NFR. IsNFR
            // and IsPO follow the same pattern.
            set
            {
                if (value)
                {
                    this.LicenseCategory = FeatureLicenseCategory.Trial;
                }
                else
                {
                    if (this.LicenseCategory == FeatureLicenseCategory.Trial)
                    {
                        this.LicenseCategory = FeatureLicenseCategory.Invalid;
                    }
                }
            }
        }


        private bool isFarmLicense;
        public bool IsFarmLicense
        {
            get { return this.LicenseType == FeatureLicenseType.Farm; }
            // Reads go through the LicenseType getter, so an undated licence whose type is derived
            // as SiteCollection is not a farm licence, and clearing it changes nothing.
            set
            {
                if (value)
                {
                    this.LicenseType = FeatureLicenseType.Farm;
                }
                else
                {
                    if (this.LicenseType == FeatureLicenseType.Farm)
                    {
                        this.LicenseType = FeatureLicenseType.Invalid;
                    }
                }
            }
        }


        private bool isNFR;
        public bool IsNFR
        {
            get { return this.LicenseCategory == FeatureLicenseCategory.NFR; }
            set
            {
                if (value)
                {
                    this.LicenseCategory = FeatureLicenseCategory.NFR;
                }
                else
                {
                    if (this.LicenseCategory == FeatureLicenseCategory.NFR)
                    {
                        this.LicenseCategory = FeatureLicenseCategory.Invalid;
                    }
                }
            }
        }

        private bool isPO;
        public bool IsPO
        {
            get { return this.LicenseCategory == FeatureLicenseCategory.PO; }
            set
            {
                if (value)
                {
                    this.LicenseCategory = FeatureLicenseCategory.PO;
                }
                else
                {
                    if (this.LicenseCategory == FeatureLicenseCategory.PO)
                    {
                        this.LicenseCategory = FeatureLicenseCategory.Invalid;
                    }
                }
            }
        }

        private bool isOverrideMode;
        public bool IsOverrideMode
        {
            get { return true; }
            set { }
        }

        public bool IsValid
        {
            get
            {
                // Dated categories compare against DateTime.Now, including the time of day, while
                // LicenseExpiredDateValid uses Today. With InvalidDate at today's midnight, this
                // is false by mid-morning while LicenseExpiredDateValid is still true. Other
                // categories are judged only on a positive amount.
                if (IsTrial || IsPO || IsNFR)
                {
                    return invalidDate >= DateTime.Now;
                }
                else
                {
                    return amount > 0;
                }
            }
        }


        private bool isObsoleted = false;
        [System.Xml.Serialization.XmlIgnore]
        public bool IsObsoleted
        {
            get { return isObsoleted; }
            set { isObsoleted = value; }
        }

        /// <summary>
        /// GetLicenseSummary counts the typed licences it merged into this field. IsTrailLicense
        /// and the Invalid branch of IsLicenseValid treat zero as no counted licence.
        /// </summary>
        private int licenseCount;
        [System.Xml.Serialization.XmlIgnore]
        public int LicenseCount
        {
            get { return licenseCount; }
            set { licenseCount = value; }
        }

        private DateTime productInstallationDate = DateTime.MinValue;
        [System.Xml.Serialization.XmlIgnore]
        public DateTime ProductInstallationDate
        {
            get { return productInstallationDate; }
            set { productInstallationDate = value; }
        }

        private List<Guid> activedServerIds = new List<Guid>();
        [System.Xml.Serialization.XmlIgnore]
        public List<Guid> ActivedServerIds
        {
            get { return activedServerIds; }
            set { activedServerIds = value; }
        }


        public bool IsTrailLicense
        {
            get
            {
                // A summary built only from Other, Invalid or Support entries has LicenseCount 0
                // and so counts as trial whatever its category.
                return LicenseCount == 0 || LicenseCategory == FeatureLicenseCategory.Trial;
            }
        }

        private int trialAllowDays = int.MinValue;
        public int TrialAllowDays
        {
            get
            {
                // int.MinValue marks the value as not yet computed. The first read stores the
                // result, so later changes to InvalidDate, the category or ProductInstallationDate
                // do not affect it on the same instance.
                if (trialAllowDays == int.MinValue)
                {
                    if (LicenseCategory == FeatureLicenseCategory.Trial)
                    {
                        // A trial counts whole days up to InvalidDate: an InvalidDate 10 days
                        // after today gives 10, and a past date gives a negative value.
                        trialAllowDays = (this.InvalidDate - DateTime.Today).Days;
                    }
                    else
                    {
                        trialAllowDays = LicenseUtilityEx.MaximunTrailDays - (DateTime.Today - this.ProductInstallationDate).Days;
                    }

                }
                return trialAllowDays;
            }
        }


        /// <summary>
        /// Expiry date of the initial trial counted from the product installation date
        /// </summary>
        public DateTime InitialTrailExpireDate
        {
            get
            {
                return this.ProductInstallationDate.AddDays(LicenseUtilityEx.MaximunTrailDays);
            }
        }

        private bool storedInSite = false;
        [System.Xml.Serialization.XmlIgnore]
        public bool StoredInSite
        {
            get { return storedInSite; }
            set { storedInSite = value; }
        }

        /// <summary>
        /// The licence type as the licence centre names it ("no registration" with no licence).
        /// </summary>
        public string LicenseTypeDisplayName
        {
            get
            {
                // LicenseType may already be the derived SiteCollection value. Other and Support
                // fall to the default branch and show the enum name.
                switch (this.LicenseType)
                {
                    case FeatureLicenseType.CAL:
                    case FeatureLicenseType.Farm:
                    case FeatureLicenseType.Server:
                    case FeatureLicenseType.SiteCollection:
                        return FeatureLicenseManager.GetLicenseTypeDisplayName(this.LicenseType);
                    case FeatureLicenseType.Invalid:
                        return ElriFen.License.Resources.LicenseCenterMainFormRes.LicenseType_NoRegistration;
                    default:
                        return this.LicenseType.ToString();
                }
            }
        }

        internal bool IsInitialTrailValid()
        {
            // For a date-only installation date this is true while fewer than 30 days have passed:
            // installed 29 days ago gives true, 30 days ago gives false.
            return ProductInstallationDate.AddDays(30) > DateTime.Today;
        }

        internal bool IsLicenseValid(Version productVersion, DateTime majorReleaseDate)
        {
            // Regular checks only the version, PO and NFR also need an unexpired date, and Trial
            // needs only the date. Invalid is allowed only as an initial trial with no counted
            // licence. Unknown categories fail.
            switch (this.LicenseCategory)
            {
                case FeatureLicenseCategory.Regular:
                    {
                        return this.IsProductVersionValid(productVersion, majorReleaseDate);
                    }
                case FeatureLicenseCategory.PO:
                    {
                        return LicenseExpiredDateValid && this.IsProductVersionValid(productVersion, majorReleaseDate);
                    }
                case FeatureLicenseCategory.NFR:
                    {
                        return LicenseExpiredDateValid && this.IsProductVersionValid(productVersion, majorReleaseDate);
                    }
                case FeatureLicenseCategory.Trial:
                    {
                        return LicenseExpiredDateValid;
                    }
                case FeatureLicenseCategory.Invalid:
                    {
                        return LicenseCount == 0 && IsInitialTrailValid();
                    }
                default:
                    return false;
            }
        }

        internal bool IsServerValid(Guid serverId)
        {
            switch (this.LicenseCategory)
            {
                case FeatureLicenseCategory.PO:
                case FeatureLicenseCategory.NFR:
                case FeatureLicenseCategory.Regular:
                    {
                        return this.ServerIds.Contains(serverId);
                    }
                case FeatureLicenseCategory.Invalid:
                case FeatureLicenseCategory.Trial:
                    {
                        return true;
                    }
                default:
                    return false;
            }
        }

        private static readonly DateTime DefaultReleaseDate = new DateTime(2010, 05, 12);

        public bool IsProductVersionValid(Version productVersion, DateTime majorReleaseDate)
        {
            // A null product version becomes 0.0, whose major number never exceeds the licence's,
            // so it fails only through the undated unparseable branch below.
            if (productVersion == null)
            {
                productVersion = new Version("0.0");
            }

            Version v;
            try
            {
                v = new Version(this.VersionNumber);
            }
            catch
            {
                // An undated licence with a null, empty or malformed version is decided here. With
                // premium support, the major release must fall on or before
                // PremuimSupportExpireDate. Without it, the version must be empty and the release
                // no later than DefaultReleaseDate. Dated licences continue as version 0.0.
                if (this.CreateDate == DateTime.MinValue)
                {
                    if (this.HasPremiumSupport)
                    {
                        return this.HasPremiumSupport && majorReleaseDate <= this.PremuimSupportExpireDate;
                    }
                    else
                    {
                        return string.IsNullOrEmpty(this.VersionNumber) && majorReleaseDate <= DefaultReleaseDate;
                    }

                }

                v = new Version("0.0");
            }
            // Only major numbers are compared. Licence 2.1 with product 3.0 passes only if premium
            // support covers majorReleaseDate, while product 2.9 or 1.0 passes outright.
            if (productVersion.Major > v.Major)
            {
                return this.HasPremiumSupport && majorReleaseDate <= this.PremuimSupportExpireDate;
            }

            return true;
        }

        public bool LicenseExpiredDateValid
        {
            // Regular licences never expire by date. Other categories stay valid until Today
            // passes InvalidDate.
            get { return this.LicenseCategory == FeatureLicenseCategory.Regular ? true : this.InvalidDate >= DateTime.Today; }
        }

        /// <summary>
        /// determine whether the user licensed site or farm license amount is larger than actual site user amount
        /// </summary>
        public bool IsUserLicenseAmountValid(Microsoft.SharePoint.SPWeb web)
        {

            // Only SiteCollection and Farm are limited by user count, and for those web must be
            // non-null because its Site is read.
            if (this.LicenseType == FeatureLicenseType.SiteCollection || this.LicenseType == FeatureLicenseType.Farm)
            {
                int siteUserCount = LicenseUtilityEx.CalculateUserCount(web.Site);
                return (this.Amount >= siteUserCount);
            }
            return true;
        }

        public bool IsUserLicenseAmountValid(int siteUserCount)
        {
            // Same rule for a count already known: a Farm licence with Amount 100 gives false for
            // 120 users and true for 100.
            return !(this.LicenseType == FeatureLicenseType.SiteCollection || this.LicenseType == FeatureLicenseType.Farm) || !(this.Amount < siteUserCount);
        }


        public bool IsServerActivatedAndLicensed(Guid serverId)
        {
            // Only Server licences need the id both in ServerIds and in ActivedServerIds, which
            // GetLicenseSummary fills. Other types pass for any server.
            return this.LicenseType != FeatureLicenseType.Server || (this.ServerIds.Contains(serverId) && this.ActivedServerIds.Contains(serverId));
        }



        public bool IsSavedOnFarm()
        {
            return this.LicenseType == FeatureLicenseType.Farm || this.LicenseType == FeatureLicenseType.Server || this.LicenseType == FeatureLicenseType.CAL;
        }

        public bool IsExclusive()
        {
            return this.LicenseType == FeatureLicenseType.Server || this.LicenseType == FeatureLicenseType.CAL || this.LicenseType == FeatureLicenseType.Farm;
        }


        internal static bool TypeEquals(FeatureLicense licenseA, FeatureLicense licenseB)
        {
            // Only the four flag views are compared, so Server versus CAL or Regular versus
            // Invalid still match. A null argument throws NullReferenceException.
            return licenseA.IsPO == licenseB.IsPO && licenseA.IsTrial == licenseB.IsTrial
                && licenseA.IsNFR == licenseB.IsNFR && licenseA.IsFarmLicense == licenseB.IsFarmLicense;
        }

    }
}
