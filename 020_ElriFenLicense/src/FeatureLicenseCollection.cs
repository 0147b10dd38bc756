/*
 * Keeps a feature's licences as individually encrypted strings and stores the whole collection as
 * encrypted XML, either in a farm property or in a site collection's root web properties. Decrypt
 * restores a collection from that text. GetFeatureLicenses decrypts each entry through
 * FeatureLicenseManager, and GetLicenseSummary merges the entries into one FeatureLicense for
 * validation. The summary also receives the collection's installation date, excluded and active
 * servers, and StoredInSite.
 */
using ElriFen.SharePoint.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.Common.Xml;
using ElriFen.Common.Encrypt;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint;
using ElriFen.SharePoint.Extensions;
using ElriFen.SharePoint;

namespace ElriFen.License
{
    public class FeatureLicenseCollection
    {
        private Guid featureId = Guid.Empty;

        public Guid FeatureId
        {
            get { return featureId; }
            set { featureId = value; }
        }

        private List<string> encryptedLicenses = new List<string>();


        private FeatureLicenseType licenseType;
        /// <summary>
        /// Type of license.
        /// </summary>
        public FeatureLicenseType LicenseType
        {
            get { return licenseType; }
            set { licenseType = value; }
        }


        /// <summary>
        /// There is no setter: XmlSerializer fills a read-only List property by adding to the
        /// existing instance, and callers add entries through this getter.
        /// </summary>
        public List<string> EncryptedLicenses
        {
            get { return encryptedLicenses; }
        }

        private bool storedInSite = false;
        /// <summary>
        /// Not serialized, so a decrypted collection reports false until the caller sets it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool StoredInSite
        {
            get { return storedInSite; }
            set { storedInSite = value; }
        }

        private DateTime productInstallationDate = DateTime.MinValue;
        public DateTime ProductInstallationDate
        {
            get { return productInstallationDate; }
            set { productInstallationDate = value; }
        }

        private List<Guid> activedServer = new List<Guid>();
        /// <summary>
        /// List of active servers
        /// </summary>
        public List<Guid> ActivedServer
        {
            get { return activedServer; }
            set { activedServer = value; }
        }

        private List<Guid> excludedServer = new List<Guid>();
        public List<Guid> ExcludedServer
        {
            get { return excludedServer; }
            set { excludedServer = value; }
        }


        /// <summary>
        /// The feature id string is the encryption key, so Decrypt needs the same id to read the
        /// text back.
        /// </summary>
        internal static string Encrypt(FeatureLicenseCollection featureLicense)
        {
            string xml = XmlSerializerT<FeatureLicenseCollection>.Serialize(featureLicense);
            return TripleDESEncrypt.Encrypt(xml, featureLicense.FeatureId.ToString());
        }

        internal static FeatureLicenseCollection Decrypt(string encrypted,Guid featureId)
        {
            try
            {
                string xml = TripleDESEncrypt.Decrypt(encrypted, featureId.ToString());
                return XmlSerializerT<FeatureLicenseCollection>.Deserialize(xml);
            }
            catch (Exception ex)
            {
                // Any decryption or XML failure, such as a wrong feature id, surfaces as
                // InvalidLicenseException with the cause kept as the inner exception.
                throw new InvalidLicenseException("Failed to decrypt license collection.", ex);
            }
        }

        internal List<FeatureLicense> GetFeatureLicenses()
        {
            List<FeatureLicense> tempList = new List<FeatureLicense>();
            List<FeatureLicense> invalidList = new List<FeatureLicense>();

            FeatureLicense tempLicense;
            // Entries failing with InvalidLicenseException are skipped, and obsoleted ones are set
            // aside. The obsoleted ones are returned only when no current licence exists, so an
            // empty or all-broken list yields an empty list.
            foreach (string license in EncryptedLicenses)
            {
                try
                {
                    tempLicense = FeatureLicenseManager.DecryptLicense(license);

                    if (tempLicense.IsObsoleted)
                    {
                        invalidList.Add(tempLicense);
                        continue;
                    }

                    tempList.Add(tempLicense);
                }
                catch (InvalidLicenseException)
                {

                }
            }
            if (tempList.Count == 0)
            {
                return invalidList;
            }
            return tempList;
        }

        internal FeatureLicense GetLicenseSummary()
        {
            FeatureLicense summaryLicense = new FeatureLicense();

            List<FeatureLicense> list = GetFeatureLicenses();
            // Ascending CreateDate order lets later licences overwrite identity, type, version and
            // expiry, so the newest typed licence decides them. List.Sort is unstable, so equal
            // dates may merge in either order.
            list.Sort(delegate(FeatureLicense x, FeatureLicense y)
            {
                return DateTime.Compare(x.CreateDate, y.CreateDate);
            });


            foreach (FeatureLicense license in list)
            {
                summaryLicense.FeatureId = license.FeatureId;
                summaryLicense.ProductName = license.ProductName;
                summaryLicense.ProductUId = license.ProductUId;
                summaryLicense.FarmId = license.FarmId;
                summaryLicense.SiteId = license.SiteId;

                summaryLicense.ServerIds.AddRange(license.ServerIds);
                summaryLicense.ExcludedServerIds.AddRange(license.ExcludedServerIds);

                if (license.CreateDate == DateTime.MinValue && license.LicenseType == FeatureLicenseType.Invalid && license.SiteId != Guid.Empty)
                {
                    // This changes the decrypted entry itself, and unlike the derived getter it
                    // applies even when Amount is zero.
                    license.LicenseType = FeatureLicenseType.SiteCollection;
                }

                if (license.LicenseType != FeatureLicenseType.Other && license.LicenseType != FeatureLicenseType.Invalid && license.LicenseType != FeatureLicenseType.Support)
                {
                    // Amounts add up only while consecutive typed licences share a type. Server 2
                    // then Server 3 gives Server with 5, but adding Farm 10 after them gives Farm
                    // with 10.
                    bool sameType = license.LicenseType == summaryLicense.LicenseType;
                    summaryLicense.LicenseType = license.LicenseType;
                    summaryLicense.LicenseCategory = license.LicenseCategory;
                    summaryLicense.VersionNumber = license.VersionNumber;
                    summaryLicense.InvalidDate = license.InvalidDate;

                    if (sameType)
                    {
                        summaryLicense.Amount += license.Amount;
                    }
                    else
                    {
                        summaryLicense.Amount = license.Amount;
                    }
                    summaryLicense.LicenseCount += 1;
                }
                else
                {
                    // Untyped entries are not counted. They set the type only while the summary is
                    // still Invalid, or always for Support, and an undated Trial supplies the
                    // trial category and expiry.
                    if (summaryLicense.LicenseType == FeatureLicenseType.Invalid || license.LicenseType == FeatureLicenseType.Support)
                    {
                        summaryLicense.LicenseType = license.LicenseType;
                    }

                    if (license.CreateDate == DateTime.MinValue && license.LicenseCategory == FeatureLicenseCategory.Trial)
                    {
                        summaryLicense.LicenseCategory = license.LicenseCategory;
                        summaryLicense.InvalidDate = license.InvalidDate;
                    }
                }


                // Support is taken when the summary has none yet, even from a licence without it,
                // or when the licence has a later expiry date.
                if (!summaryLicense.HasPremiumSupport ||
                    (license.HasPremiumSupport && license.PremuimSupportExpireDate > summaryLicense.PremuimSupportExpireDate))
                {
                    summaryLicense.HasPremiumSupport = license.HasPremiumSupport;
                    summaryLicense.PremuimSupportExpireDate = license.PremuimSupportExpireDate;
                }

                summaryLicense.IsNonProduction = license.IsNonProduction;

                summaryLicense.IsObsoleted |= license.IsObsoleted;
            }


            summaryLicense.ExcludedServerIds.AddRange(ExcludedServer);
            // List.Remove drops one occurrence per excluded id, but the activation step below
            // still skips any excluded id that remains.
            foreach (Guid serverId in summaryLicense.ExcludedServerIds)
            {
                summaryLicense.ServerIds.Remove(serverId);
            }

            foreach (Guid serverId in ActivedServer)
            {
                // Activation follows ActivedServer order and stops at Amount: with Amount 2 and
                // three eligible servers listed, only the first two are added.
                if (summaryLicense.ServerIds.Contains(serverId) &&
                    !summaryLicense.ExcludedServerIds.Contains(serverId) &&
                    summaryLicense.Amount > summaryLicense.ActivedServerIds.Count)
                {
                    summaryLicense.ActivedServerIds.Add(serverId);
                }
            }

            summaryLicense.ProductInstallationDate = ProductInstallationDate;

            // The summary's CreateDate is never assigned, so it is always MinValue here. An NFR
            // summary of type Farm, SiteCollection or Invalid, with an expiry and no premium
            // support, gets support until its InvalidDate.
            if (summaryLicense.LicenseCategory == FeatureLicenseCategory.NFR &&
                summaryLicense.CreateDate == DateTime.MinValue &&
                summaryLicense.InvalidDate > DateTime.MinValue &&
                !summaryLicense.HasPremiumSupport)
            {
                if (summaryLicense.LicenseType == FeatureLicenseType.Farm ||
                    summaryLicense.LicenseType == FeatureLicenseType.SiteCollection ||
                    summaryLicense.LicenseType == FeatureLicenseType.Invalid)
                {
                    summaryLicense.HasPremiumSupport = true;
                    summaryLicense.PremuimSupportExpireDate = summaryLicense.InvalidDate;
                }
            }

            summaryLicense.StoredInSite = StoredInSite;

            return summaryLicense;
        }

        internal void SaveToFarm()
        {
            // An empty id is rejected because it forms both the encryption key and the property
            // name.
            if (FeatureId == Guid.Empty)
            {
                throw new ArgumentNullException("Feature");
            }
            string licenseStr = FeatureLicenseCollection.Encrypt(this);
            string key = FeatureLicenseManager.ELRIFEN_FARM_LICENSE_KEY + FeatureId.ToString();
            SPFarm.Local.SetProperty(key, licenseStr);
        }

        internal void SaveToSite(SPSite site)
        {
            if (FeatureId == Guid.Empty)
            {
                throw new ArgumentNullException("Feature");
            }

            string data = FeatureLicenseCollection.Encrypt(this);
            string key = FeatureLicenseManager.ELRIFEN_SHAREPOINT_LICENSE + FeatureId.ToString();

            // The root web property is written under elevated privileges, keyed by the
            // site-licence prefix plus the feature id.
            SecurityUtility.RunWithElevatedPrivileges(site, delegate(SPSite delegateSite)
            {
                delegateSite.RootWeb.UpdateProperty(key, data);
            });
        }
    }
}
