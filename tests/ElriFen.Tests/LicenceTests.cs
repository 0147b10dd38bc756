/*
 * Writes a farm file with one feature definition, a root site of three users plus a domain group,
 * and a second site with one user. It opens that file as the current farm and clears
 * GlobalEnvironment's cache so no licence state carries over from an earlier farm.
 * LicenseUtilityEx, made fresh by Utility for each reading, reports the trial and its messages.
 * FeatureLicenseManager reads and saves the licence data kept as a farm property, which
 * FarmProperty reads straight back from the file. The second class drives the licence-centre pages
 * of a running host built from the shipped farm file.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using ElriFen.Common.Encrypt;
using ElriFen.Common.Xml;
using ElriFen.License;
using ElriFen.License.Management;
using ExceptionMessageRes = ElriFen.License.Resources.ExceptionMessageRes;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>020's licence engine on a farm from a farm file: the initial trial, its end, refused codes, user limits.</summary>
    public class LicenceTests : IDisposable
    {
        private static readonly Guid FeatureId = new Guid("5c0de7a1-0000-4000-8000-000000000020");
        private const string ProductName = "Licence Test Product";
        private static readonly Guid SmallSiteId = new Guid("5c0de7a1-0000-4000-8000-0000000005e1");
        /// <summary>
        /// The same farm id goes into the farm file and into the forged licence, so the forged code
        /// names this farm.
        /// </summary>
        private readonly Guid farmId = Guid.NewGuid();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N"));
        private readonly string farmFile;

        public LicenceTests()
        {
            Directory.CreateDirectory(folder);
            farmFile = Path.Combine(folder, "farm.xml");
            File.WriteAllText(farmFile,
                "<Farm Id=\"" + farmId + "\" DefaultUser=\"ELRIFEN\\administrator\" Administrators=\"ELRIFEN\\administrator\">" +
                "<FeatureDefinitions><FeatureDefinition Id=\"" + FeatureId + "\" Name=\"ElriFen.LicenceTest\" Title=\"" + ProductName + "\" Scope=\"Site\" Version=\"1.0.0.0\" /></FeatureDefinitions>" +
                "<WebApplication Id=\"" + Guid.NewGuid() + "\" Name=\"SharePoint - 8080\" Url=\"http://127.0.0.1:8080/\">" +
                "<Site Id=\"" + Guid.NewGuid() + "\" Url=\"/\" Owner=\"ELRIFEN\\administrator\">" +
                "<Web Id=\"" + Guid.NewGuid() + "\" Url=\"/\" Title=\"Home\" />" +
                "<Users>" +
                "<User ID=\"1\" LoginName=\"ELRIFEN\\administrator\" Name=\"administrator\" IsSiteAdmin=\"TRUE\" />" +
                "<User ID=\"2\" LoginName=\"ELRIFEN\\alice\" Name=\"alice\" />" +
                "<User ID=\"3\" LoginName=\"ELRIFEN\\bob\" Name=\"bob\" />" +
                "<User ID=\"4\" LoginName=\"ELRIFEN\\staff\" Name=\"staff\" IsDomainGroup=\"TRUE\" />" +
                "</Users></Site>" +
                "<Site Id=\"" + SmallSiteId + "\" Url=\"/sites/small\" Owner=\"ELRIFEN\\alice\">" +
                "<Web Id=\"" + Guid.NewGuid() + "\" Url=\"/sites/small\" Title=\"Small\" />" +
                "<Users><User ID=\"1\" LoginName=\"ELRIFEN\\alice\" Name=\"alice\" IsSiteAdmin=\"TRUE\" /></Users></Site>" +
                "</WebApplication></Farm>");
            SPFarm.Open(farmFile);
            // Cleared after Open so that nothing cached from a previous farm is used.
            GlobalEnvironment.ClearCache();
        }

        public void Dispose()
        {
            // HttpContext.Current is static, so it is reset here; otherwise the register-dialog
            // test's request would remain for later tests.
            HttpContext.Current = null;
            GlobalEnvironment.ClearCache();
            Directory.Delete(folder, true);
        }

        private static LicenseUtilityEx Utility(SPWeb web)
        {
            // Each call makes a new utility, so every reading reflects the farm data as it stands
            // at that moment.
            return new LicenseUtilityEx(web)
            {
                FeatureId = FeatureId,
                ProductName = ProductName,
                ProductVersion = new Version(1, 0),
                MajorVersionReleaseDate = new DateTime(2020, 1, 1),
                RelatedToUserAmount = true
            };
        }

        /// <summary>The installation date in the farm's licence data of the product, as the licence engine keeps it.</summary>
        private static void SetInstallationDate(DateTime date)
        {
            // The whole collection is read, changed and saved back, so the next utility sees the
            // new date.
            FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(FeatureId);
            farmData.ProductInstallationDate = date;
            farmData.SaveToFarm();
        }

        private string FarmProperty(string key)
        {
            // Returns null when the file has no Properties element or no entry for the key; the
            // tests use that to show nothing was saved.
            return XDocument.Load(farmFile).Root.Element("Properties")?.Elements("Property")
                .Where(p => (string)p.Attribute("Key") == key).Select(p => (string)p.Attribute("Value")).FirstOrDefault();
        }

        /// <summary>A code laid out as the product reads it (key, signature, TripleDES body) with a signature that is not the vendor's.</summary>
        private string ForgedFarmCode()
        {
            // The code is laid out as key, signature, body: a 36-character Guid string, then 128
            // seeded random bytes as base64, then the TripleDES-encrypted serialized licence.
            string desKey = Guid.NewGuid().ToString();
            byte[] signature = new byte[128];
            new Random(20).NextBytes(signature);
            FeatureLicense license = new FeatureLicense
            {
                FeatureId = FeatureId, ProductName = ProductName, VersionNumber = "1.0", FarmId = farmId,
                LicenseType = FeatureLicenseType.Farm, LicenseCategory = FeatureLicenseCategory.Regular,
                Amount = 1000, CreateDate = DateTime.Today, OpreationType = FeatureLicenseOperation.AddLicense
            };
            string body = TripleDESEncrypt.Encrypt(XmlSerializerT<FeatureLicense>.Serialize(license), desKey);
            string code = desKey + Convert.ToBase64String(signature) + body;
            // Base64 of 128 bytes is 4 × ceil(128 / 3) = 172 characters, so 36 + 172 = 208
            // characters come before the body.
            Assert.Equal(36 + 172, code.Length - body.Length);
            return code;
        }

        [Fact]
        public void AFreshFarmRunsTheProductInItsThirtyDayTrialFromTodayKeptWithTheFarm()
        {
            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                LicenseUtilityEx utility = Utility(site.RootWeb);

                // A fresh farm has no licence, so validity comes from the trial: 30 days left, the
                // trial message shown, and a License of type Invalid.
                Assert.True(utility.LicenseValid);
                Assert.True(utility.TrialLicense);
                Assert.Equal(30, utility.TrialPOAllowDays);
                Assert.True(utility.ShowLicenseManagementMessage);
                Assert.Equal(LicenseUtilityRes.TRIAL_LICENSE_PO, utility.LicenseManagementMessage);
                Assert.Equal(FeatureLicenseType.Invalid, utility.License.LicenseType);
                // Returns without throwing while the trial lasts.
                utility.VerifyLicense();
            }

            // The installation date was saved with the farm's licence data (encrypted under the feature id).
            string stored = FarmProperty("ElriFen_Farm_" + FeatureId);
            Assert.NotNull(stored);
            // The absence of the property name shows the stored value is not plain serialized
            // text.
            Assert.DoesNotContain("ProductInstallationDate", stored);
            Assert.Equal(DateTime.Today, FeatureLicenseManager.GetLicenseCollectionFromFarm(FeatureId).ProductInstallationDate);
        }

        [Fact]
        public void TheTrialEndsThirtyDaysAfterTheInstallationDateAndThenTheProductIsRefused()
        {
            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                Assert.True(Utility(site.RootWeb).LicenseValid);

                // Installed 29 days ago leaves 30 − 29 = 1 trial day, so the product is still
                // valid.
                SetInstallationDate(DateTime.Today.AddDays(-29));
                LicenseUtilityEx lastDay = Utility(site.RootWeb);
                Assert.True(lastDay.LicenseValid);
                Assert.Equal(1, lastDay.TrialPOAllowDays);

                // Installed 31 days ago is past the 30 days: no days are left, the product is
                // invalid but still counted as a trial, and every message is the expired text.
                SetInstallationDate(DateTime.Today.AddDays(-31));
                LicenseUtilityEx over = Utility(site.RootWeb);
                string expired = string.Format(LicenseUtilityRes.TRIAL_EXPIRED, ProductName);
                Assert.False(over.LicenseValid);
                Assert.True(over.TrialLicense);
                Assert.Equal(0, over.TrialPOAllowDays);
                Assert.Equal(expired, over.LicenseManagementMessage);
                Assert.Equal(expired, over.InvalidLimitedMessage);
                Assert.Equal("Trial version of " + ProductName + " has been expired, please purchase a license.", expired);
                // VerifyLicense raises InvalidLicenseException with the same expired text.
                InvalidLicenseException refused = Assert.Throws<InvalidLicenseException>(() => over.VerifyLicense());
                Assert.Equal(expired, refused.Message);
            }

            // Reopening the farm from its file keeps the date: the trial does not start again.
            SPFarm.Open(farmFile);
            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                // The trial stays expired after the farm is reopened from its file.
                Assert.False(Utility(site.RootWeb).LicenseValid);
            }
        }

        [Fact]
        public void AMalformedCodeIsRefusedWithTheProductsFormatMessage()
        {
            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                // A code shorter than the key-and-signature prefix is refused with the resource's
                // format message.
                FormatException tooShort = Assert.Throws<FormatException>(() => FeatureLicenseManager.AddLicense(site, FeatureId, "ABCD-1234"));
                Assert.Equal(ExceptionMessageRes.InvalidFormat, tooShort.Message);
                Assert.Equal("The licence code is not in the right format.", tooShort.Message);

                // 300 '#' characters are long enough but are not base64, so they get the same
                // message, and nothing is saved to the farm.
                FormatException notBase64 = Assert.Throws<FormatException>(() => FeatureLicenseManager.AddLicense(site, FeatureId, new string('#', 300)));
                Assert.Equal(ExceptionMessageRes.InvalidFormat, notBase64.Message);
                Assert.Null(FarmProperty("ElriFen_Farm_" + FeatureId));
            }
        }

        [Fact]
        public void ACodeSignedByAnyoneButTheVendorIsRefusedAndLeavesTheTrialAsItWas()
        {
            string forged = ForgedFarmCode();
            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                Assert.True(Utility(site.RootWeb).TrialLicense);
                // Taken before the refused add and compared afterwards, to show the farm data did
                // not change.
                string before = FarmProperty("ElriFen_Farm_" + FeatureId);

                FormatException refused = Assert.Throws<FormatException>(() => FeatureLicenseManager.AddLicense(site, FeatureId, forged));
                Assert.Equal(ExceptionMessageRes.InvalidFormat, refused.Message);
                // The outer message stays the format message; the signature failure is carried by
                // the inner exception.
                Assert.Equal(ExceptionMessageRes.FailedToVerifySignature, refused.InnerException.Message);
                // Checking the licence type of the forged code fails in the same way.
                Assert.Throws<FormatException>(() => FeatureLicenseManager.CheckIfLicenseTypeAcceptable(forged, FeatureLicenseType.Farm));
                Assert.Equal(before, FarmProperty("ElriFen_Farm_" + FeatureId));

                LicenseUtilityEx utility = Utility(site.RootWeb);
                Assert.True(utility.TrialLicense);
                Assert.Equal(FeatureLicenseType.Invalid, utility.License.LicenseType);

                // Put straight into the farm's licence data, the forged code does not count as a licence either.
                FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(FeatureId);
                // Adding the code straight to EncryptedLicenses bypasses AddLicense; after that
                // the product is no longer on its trial and reports the invalid-licence message.
                farmData.EncryptedLicenses.Add(forged);
                farmData.SaveToFarm();
                LicenseUtilityEx tampered = Utility(site.RootWeb);
                Assert.False(tampered.LicenseValid);
                Assert.Equal(LicenseUtilityRes.LICENSE_INVALID, tampered.LicenseManagementMessage);
            }
        }

        [Fact]
        public void SiteAndFarmLicencesMustCoverTheSiteCollectionsUsers()
        {
            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                // administrator, alice and bob; the domain group is no licence user.
                Assert.Equal(3, LicenseUtilityEx.CalculateUserCount(site));
                Assert.Equal(new[] { "ELRIFEN\\administrator", "ELRIFEN\\alice", "ELRIFEN\\bob" },
                    LicenseUtilityEx.GetLicenseUsers(site.RootWeb).Select(u => u.LoginName).OrderBy(n => n).ToArray());
                // Counting by site id gives the same 3 as counting the opened site.
                Assert.Equal(3, LicenseUtilityEx.CalculateUserCount(site.ID));

                var twoUsers = new FeatureLicense { LicenseType = FeatureLicenseType.SiteCollection, Amount = 2 };
                var threeUsers = new FeatureLicense { LicenseType = FeatureLicenseType.Farm, Amount = 3 };
                var serverLicence = new FeatureLicense { LicenseType = FeatureLicenseType.Server, Amount = 1 };
                // A site-collection licence for 2 does not cover 3 users and a farm licence for 3
                // does; a server licence with Amount 1 still passes, so its amount is not compared
                // with the user count.
                Assert.False(twoUsers.IsUserLicenseAmountValid(site.RootWeb));
                Assert.True(threeUsers.IsUserLicenseAmountValid(site.RootWeb));
                Assert.True(serverLicence.IsUserLicenseAmountValid(site.RootWeb));

                // A fourth user raises the count to 4, which the 3-user farm licence no longer
                // covers.
                site.RootWeb.EnsureUser("ELRIFEN\\carol");
                Assert.Equal(4, LicenseUtilityEx.CalculateUserCount(site));
                Assert.False(threeUsers.IsUserLicenseAmountValid(site.RootWeb));
            }
        }

        [Fact]
        public void TheLicenceCentresRegisterDialogRefusesAForgedCodeAndAnUnknownProduct()
        {
            string forged = ForgedFarmCode();
            // The verifier runs inside a fake request whose query string carries the feature id;
            // Dispose clears it.
            HttpContext.Current = new HttpContext(
                new HttpRequest("VerifyLicenseForm.aspx", "http://127.0.0.1:8080/_admin/elrifen.foundation/licensemanagement/VerifyLicenseForm.aspx", "FeatureId=" + FeatureId),
                new HttpResponse(new StringWriter()));

            FormatException refused = Assert.Throws<FormatException>(() => new FeatureLicenseVerifier(FeatureId.ToString()).Verify(forged));
            Assert.Equal(ExceptionMessageRes.InvalidFormat, refused.Message);
            Assert.Equal(ExceptionMessageRes.FailedToVerifySignature, refused.InnerException.Message);
            Assert.Null(FarmProperty("ElriFen_Farm_" + FeatureId));

            // A feature id the farm does not define is refused with a plain Exception whose
            // message is FeatureCanNotFound.
            Exception unknown = Assert.Throws<Exception>(() => new FeatureLicenseVerifier(Guid.NewGuid().ToString()).Verify(forged));
            Assert.Equal(ExceptionMessageRes.FeatureCanNotFound, unknown.Message);
        }

        [Fact]
        public void TheLargestSiteCollectionIsTheOneWithTheMostLicenceUsersAndIsKeptWithTheFarm()
        {
            // The root site has 3 licence users against the second site's 1, so it is the largest;
            // the count 3 is kept in GlobalEnvironment and saved as a farm property.
            Guid largest = LicenseUtilityEx.GetLargestSiteCollectionId();

            using (SPSite root = new SPSite("http://127.0.0.1:8080/"))
            {
                Assert.Equal(root.ID, largest);
                Assert.Equal(3, GlobalEnvironment.GreatestSiteUserAmount);
            }
            Assert.Equal(1, LicenseUtilityEx.CalculateUserCount(SmallSiteId));
            Assert.NotNull(FarmProperty("ElriFenLicenseGlobalEnvironmentConfiguration"));
        }
    }

    /// <summary>The licence centre through the host on the shipped farm, as its farm administrator opens it.</summary>
    public class LicenceCentreHostTests : IDisposable
    {
        /// <summary>
        /// Builds the host's farm from the shipped file, with the root URL replaced by the host's
        /// own and the root web's title and description replaced by ones holding &amp; and &lt; as
        /// XML entities.
        /// </summary>
        readonly RunningHost host = new RunningHost(url => File.ReadAllText(Path.Combine(RunningHost.RepositoryRoot, "sites", "farm.xml"))
            .Replace("http://127.0.0.1:8080/", url)
            .Replace("Title=\"ElriFen\" Description=\"The root site\"", "Title=\"Sales &amp; Marketing\" Description=\"Quotes for 5 &lt; 10 units\""));

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void TheCentreListsTheFarmsProductsByTheirTitlesWithTheirIcons()
        {
            // The first visit starts the farm's licence configuration; the products are listed once it is made.
            string page = "";
            // Polls up to 30 times, one second apart, until the icon appears, because the first
            // request only starts the licence configuration.
            for (int i = 0; i < 30 && !page.Contains("GenericFeature.gif"); i++, System.Threading.Thread.Sleep(1000))
                page = host.Get("_admin/elrifen.foundation/licensemanagement/licensecentermainform.aspx");

            Assert.Contains("<img title=\"List Transfer\"", page);
            Assert.Contains("src=\"/_layouts/images/GenericFeature.gif\"", page);
            // No unresolved $Resources token may remain in the page.
            Assert.DoesNotContain("$Resources", page);
        }

        [Fact]
        public void TheLargestSiteCollectionPagesShowTheRootWebsTitleAndDescriptionAsText()
        {
            foreach (string path in new[] { "_admin/elrifen.foundation/licensemanagement/LargestSiteCollectionForm.aspx", "_layouts/ElriFen.LicenseManagementCenter/LargestSiteCollection.aspx" })
            {
                string page = host.Get(path);
                // The title and description must appear HTML-encoded exactly once: & as &amp; and
                // < as &lt;.
                Assert.Contains("_TitleLabel\">Sales &amp; Marketing</span>", page);
                Assert.Contains("_DescriptionLabel\">Quotes for 5 &lt; 10 units</span>", page);
            }
        }
    }
}
