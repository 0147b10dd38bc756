// Cross-Site Lookup (013): a column of a list in one web that looks up a list in another web of the site
// collection. The picker's choices come from the lookup handler (_layouts/ElriFen.CrossSiteLookup/LookupHander.ashx),
// the chosen item's id is saved on the item, and the column's field control shows the looked-up text. The farm is
// written by the test and opened with SPFarm.Open; the column type comes from the setup folder's fldtypes XML. On a
// fresh farm the product runs in its 30-day trial, after which the licence engine refuses it.
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using ElriFen.CrossSiteLookup;
using ElriFen.CrossSiteLookup.WebControls;
using ElriFen.License;
using ElriFen.License.Management;
using ProjectGlobal = ElriFen.CrossSiteLookup.ProjectGlobal;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Each test writes its own farm file, points the setup path at the repository's hive, opens
    /// the farm, and undoes all of this in Dispose.
    /// </summary>
    public class CrossSiteLookupTests : IDisposable
    {
        /// <summary>
        /// The web application's address; it is written into the farm XML and used both to open
        /// SPSite and to build request URLs.
        /// </summary>
        const string Url = "http://127.0.0.1:8080/";
        const string SiteId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001003";
        const string RootWebId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001004";
        const string ProductsId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0010a1";
        const string OrdersId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0010a2";

        /// <summary>
        /// A new file name per instance keeps tests from sharing or overwriting one farm file.
        /// </summary>
        readonly string farmPath = Path.Combine(Path.GetTempPath(), "crosssitelookup-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// The previous setup path, restored in Dispose.
        /// </summary>
        readonly string setupPath;

        /// <summary>
        /// The setup path must be set before SPFarm.Open, since the column type is read from the
        /// setup folder's fldtypes XML. GlobalEnvironment.ClearCache runs after opening and again
        /// in Dispose, bracketing each test.
        /// </summary>
        public CrossSiteLookupTests()
        {
            setupPath = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", Path.Combine(RepositoryRoot(), "sites", "hive"));
            File.WriteAllText(farmPath, Farm);
            SPFarm.Open(farmPath);
            GlobalEnvironment.ClearCache();
        }

        public void Dispose()
        {
            // Handle already clears HttpContext.Current, but a test that fails mid-way must not
            // leave a context for the next one.
            HttpContext.Current = null;
            GlobalEnvironment.ClearCache();
            // If no setup path was set before, the saved value is null, and setting null removes
            // the variable again.
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", setupPath);
            File.Delete(farmPath);
        }

        [Fact]
        public void ValueFromAnotherWebIsSavedOnTheItemAndShown()
        {
            // The request path is under /team, but the site, web, list and field to read all come
            // from the query string.
            string choices = Handle("team/_layouts/ElriFen.CrossSiteLookup/LookupHander.ashx",
                "SiteId=" + SiteId + "&WebId=" + RootWebId + "&ListId=" + ProductsId + "&LookupField=Title");
            // Each choice is its text followed by its item id, all joined with '|'; the ';' in
            // "Plum; red" is kept as part of the text.
            Assert.Equal("Apple|1|Pear|2|Plum; red|3", choices);

            int orderId;
            using (var site = new SPSite(Url))
            using (SPWeb web = site.OpenWeb("/team"))
            {
                SPList orders = web.Lists[new Guid(OrdersId)];
                // The farm's type string for Product resolves to the CrossSiteLookup class, and
                // its SourceList follows List and WebId to the root web's Products.
                var column = Assert.IsType<CrossSiteLookup.CrossSiteLookup>(orders.Fields.GetFieldByInternalName("Product"));
                Assert.Equal("Products", column.SourceList.Title);
                SPListItem order = orders.AddItem();
                order["Title"] = "Order 1";
                // Only the item id of the looked-up item is assigned.
                order["Product"] = 2;
                order.Update();
                orderId = order.ID;
            }

            // Reopening the farm makes the reads below go through a fresh load rather than the
            // objects just edited.
            SPFarm.Open(farmPath);
            using (var site = new SPSite(Url))
            using (SPWeb web = site.OpenWeb("/team"))
            {
                SPList orders = web.Lists[new Guid(OrdersId)];
                SPListItem order = orders.GetItemById(orderId);
                // The stored value parses as a lookup value whose LookupId is the id 2 set above.
                var value = new SPFieldLookupValue(Convert.ToString(order["Product"]));
                Assert.Equal(2, value.LookupId);
                // The text comes from Products item 2, not from anything stored on the order
                // besides the id.
                Assert.Equal("Pear", orders.Fields.GetFieldByInternalName("Product").GetFieldValueAsText(order["Product"]));

                // The control is bound through a context built from the saved order's id, the list
                // id and the web, in display mode.
                var control = new CrossSiteLookupField
                {
                    FieldName = "Product",
                    ControlMode = SPControlMode.Display,
                    ItemContext = SPContext.GetContext(null, orderId, orders.ID, web),
                };
                // Trim is needed because the rendered output may carry whitespace around the text.
                Assert.Equal("Pear", Render(control).Trim());
            }
        }

        [Fact]
        public void ChoicesWithoutDuplicatesAndAsTextsForMultipleValues()
        {
            string query = "SiteId=" + SiteId + "&WebId=" + RootWebId + "&ListId=" + ProductsId + "&LookupField=Kind";
            // All three items have Kind "Fruit", so without the flag every item comes back with
            // its own id.
            Assert.Equal("Fruit|1|Fruit|2|Fruit|3", Handle("_layouts/ElriFen.CrossSiteLookup/LookupHander.ashx", query));
            // The flag, spelled as the handler expects it, keeps only the first occurrence, which
            // is item 1.
            Assert.Equal("Fruit|1", Handle("_layouts/ElriFen.CrossSiteLookup/LookupHander.ashx", query + "&RemoveDuplicarte=TRUE"));
            // With Multi=TRUE only the texts are returned, without ids.
            Assert.Equal("Apple|Pear|Plum; red", Handle("_layouts/ElriFen.CrossSiteLookup/LookupHander.ashx",
                "SiteId=" + SiteId + "&WebId=" + RootWebId + "&ListId=" + ProductsId + "&LookupField=Title&Multi=TRUE"));
        }

        [Fact]
        public void RunsInItsTrialOnAFreshFarmAndIsRefusedAfterIt()
        {
            using (var site = new SPSite(Url))
            {
                LicenseUtilityEx trial = ProjectGlobal.GetLicenseUtilForCrossSite(site.RootWeb);
                Assert.True(trial.LicenseValid);
                Assert.True(trial.TrialLicense);
                // During the trial VerifyLicense returns without throwing.
                trial.VerifyLicense();

                FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(ProjectGlobal.FeatureId_CrossSite);
                // Setting the installation date 31 days back puts the farm one day past the trial,
                // and SaveToFarm stores it.
                farmData.ProductInstallationDate = DateTime.Today.AddDays(-31);
                farmData.SaveToFarm();

                // A new utility object is fetched so the changed installation date is read.
                LicenseUtilityEx over = ProjectGlobal.GetLicenseUtilForCrossSite(site.RootWeb);
                Assert.False(over.LicenseValid);
                Assert.Equal("Trial version of ElriFen Cross-Site Lookup has been expired, please purchase a license.", over.InvalidLimitedMessage);
                // The exception carries LicenseManagementMessage, which is a different property
                // from the InvalidLimitedMessage checked above.
                var refused = Assert.Throws<InvalidLicenseException>(() => over.VerifyLicense());
                Assert.Equal(over.LicenseManagementMessage, refused.Message);
            }
        }

        /// <summary>
        /// Runs the lookup handler against a fake request: the file name, the full URL and the
        /// query form the HttpRequest, and the response text is collected in a StringWriter.
        /// HttpContext.Current is static, so it is always cleared in finally.
        /// </summary>
        static string Handle(string path, string query)
        {
            var output = new StringWriter();
            HttpContext.Current = new HttpContext(new HttpRequest(Path.GetFileName(path), Url + path, query), new HttpResponse(output));
            try
            {
                new ElriFen.CrossSiteLookup.Pages.LookupHandler().ProcessRequest(HttpContext.Current);
                return output.ToString();
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        /// <summary>
        /// Renders a control into a string so its display output can be compared.
        /// </summary>
        static string Render(Control control)
        {
            var text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        /// <summary>
        /// Walks up from the test's base directory until a folder holds ElriFen.sln. TrimEnd makes
        /// GetDirectoryName move up one level instead of only dropping a trailing separator. If no
        /// ancestor holds the file, dir becomes null at the drive root and Path.Combine throws.
        /// </summary>
        static string RepositoryRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "ElriFen.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        /// <summary>
        /// The ids are fixed so the queries and assertions can name them. Each list's NextId is one
        /// past its highest item ID: 4 for Products, which holds items 1 to 3, and 1 for the empty
        /// Orders list. Product points from /team to the root web's Products and shows Title.
        /// </summary>
        const string Farm = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Farm Id=""6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001001"" DefaultUser=""ELRIFEN\administrator"">
  <WebApplication Id=""6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001002"" Name=""SharePoint"" Url=""" + Url + @""">
    <Site Id=""" + SiteId + @""" Url=""/"" Owner=""ELRIFEN\administrator"">
      <Web Id=""" + RootWebId + @""" Url=""/"" Title=""Root"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
        <List Id=""" + ProductsId + @""" Title=""Products"" Url=""Lists/Products"" BaseTemplate=""100"" BaseType=""0"" NextId=""4"">
          <Fields>
            <Field ID=""{fa564e0f-0c70-4ab9-b863-0177e6ddd247}"" Name=""Title"" StaticName=""Title"" DisplayName=""Title"" Type=""Text"" />
            <Field ID=""{0b0b0b0b-0000-4000-8000-000000001003}"" Name=""Kind"" StaticName=""Kind"" DisplayName=""Kind"" Type=""Text"" />
          </Fields>
          <Items>
            <Item ID=""1""><Value Name=""Title"">Apple</Value><Value Name=""Kind"">Fruit</Value></Item>
            <Item ID=""2""><Value Name=""Title"">Pear</Value><Value Name=""Kind"">Fruit</Value></Item>
            <Item ID=""3""><Value Name=""Title"">Plum; red</Value><Value Name=""Kind"">Fruit</Value></Item>
          </Items>
        </List>
        <Web Id=""6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001005"" Url=""/team"" Title=""Team"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
          <List Id=""" + OrdersId + @""" Title=""Orders"" Url=""Lists/Orders"" BaseTemplate=""100"" BaseType=""0"" NextId=""1"">
            <Fields>
              <Field ID=""{fa564e0f-0c70-4ab9-b863-0177e6ddd247}"" Name=""Title"" StaticName=""Title"" DisplayName=""Title"" Type=""Text"" />
              <Field ID=""{0b0b0b0b-0000-4000-8000-000000001002}"" Name=""Product"" StaticName=""Product"" DisplayName=""Product"" Type=""Rentanor.SharePoint.LookupPro.CrossSiteLookup"" List=""{" + ProductsId + @"}"" WebId=""" + RootWebId + @""" ShowField=""Title"" />
            </Fields>
          </List>
        </Web>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
    }
}
