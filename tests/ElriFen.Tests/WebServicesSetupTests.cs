/*
 * Drives the web-services setup wizard, built as its Main builds it, against a farm XML file
 * written for each test. OpenFarm writes the servers and a permission feature definition and opens
 * the file, and every test calls it before Start. Start shows the wizard and pumps messages, and
 * Next clicks forward the same way. SavedVersion reloads the file from disk to see which servers
 * got the service. Each test checks page titles, button states and the saved versions after each
 * step, covering install, removal, going back, and prerequisites that stop the wizard.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ElriFen.CommonResources;
using ElriFen.PermissionBoost.WebServicesSetup;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>025 wizard as its Main builds it, driven by its buttons against a farm file.</summary>
    public class WebServicesSetupTests : IDisposable
    {
        /// <summary>
        /// Property key under which a server records the service version installed on it.
        /// </summary>
        private const string ServiceKey = "ElriFen_PermissionBoost_WebServices";
        /// <summary>
        /// Id of the feature definition whose Version property decides, as the last theory shows,
        /// whether the permission prerequisite is met.
        /// </summary>
        private const string ColumnViewPermission = "1D27901A-6A24-42c2-A743-BC0CD187002C";

        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "farm-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Created in Start; Dispose tolerates null for a test that fails before Start.
        /// </summary>
        private InstallerForm form;

        public void Dispose()
        {
            form?.Dispose();
            File.Delete(farmPath);
        }

        private void OpenFarm(string servers, string permissionVersion = "3.0.0.0")
        {
            File.WriteAllText(farmPath, "<Farm><Servers>" + servers + "</Servers>" +
                "<FeatureDefinitions><FeatureDefinition Id='" + ColumnViewPermission + "' Name='PermissionBoost_Permission_Column'>" +
                "<Properties><Property Key='Version' Value='" + permissionVersion + "'/></Properties></FeatureDefinition></FeatureDefinitions></Farm>");
            SPFarm.Open(farmPath);
        }

        /// <summary>
        /// With a null version the server gets no Properties element, which reads as not installed.
        /// Otherwise the version is stored as a System.Version property.
        /// </summary>
        private static string Server(string name, string role, string version = null)
        {
            return "<Server Id='" + Guid.NewGuid() + "' Name='" + name + "' Role='" + role + "'>" +
                   (version == null ? "" : "<Properties><Property Key='" + ServiceKey + "' Value='" + version + "' Type='System.Version'/></Properties>") +
                   "</Server>";
        }

        /// <summary>The version each server has in the saved farm file (null: not installed).</summary>
        private string SavedVersion(string server)
        {
            // Single throws if the server name is missing or repeated. SingleOrDefault returns
            // null when the property is absent.
            XElement element = XDocument.Load(farmPath).Root.Element("Servers").Elements("Server").Single(s => (string)s.Attribute("Name") == server);
            return element.Descendants("Property").Where(p => (string)p.Attribute("Key") == ServiceKey)
                .Select(p => (string)p.Attribute("Value")).SingleOrDefault();
        }

        private void Start()
        {
            form = Program.CreateWizard();
            form.Show();
            // Processing pending window messages lets the first page finish showing before
            // anything is asserted.
            Application.DoEvents();
        }

        private T Find<T>(string name) where T : Control
        {
            // The search goes through nested controls, and exactly one control may carry the name.
            return (T)form.Controls.Find(name, true).Single();
        }

        private string PageTitle()
        {
            return Find<Label>("TitleLabel").Text;
        }

        private void Next()
        {
            // The check comes first because PerformClick does nothing on a disabled button, which
            // would otherwise go unnoticed.
            Assert.True(form.NextButton.Enabled);
            form.NextButton.PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void InstallGoesThroughThePagesAndPutsTheServiceOnTheFrontEnds()
        {
            // Per the assertions below, the WebFrontEnd and SingleServer servers get the service
            // and the Application server does not.
            OpenFarm(Server("WFE1", "WebFrontEnd") + Server("WFE2", "SingleServer") + Server("APP1", "Application"));
            Start();

            Assert.Equal(CommonUIString.Title_Welcome, PageTitle());
            Assert.False(form.BackButton.Enabled);
            Next();
            Assert.Equal(CommonUIString.Title_Confirm, PageTitle());
            Assert.Null(SavedVersion("WFE1"));
            // The install happens on this click: the file already holds the versions when the
            // install page shows.
            Next();
            Assert.Equal(CommonUIString.ProcessControl_InstallTitle, PageTitle());
            Assert.Equal("3.0.0.0", SavedVersion("WFE1"));
            Assert.Equal("3.0.0.0", SavedVersion("WFE2"));
            Assert.Null(SavedVersion("APP1"));
            Assert.False(form.BackButton.Enabled);
            Next();
            Assert.Equal(CommonUIString.CompletionControl_Information_Installed, Find<Label>("CompeteLabel").Text);
            Next();
            ListView servers = Find<ListView>("ServerListView");
            // Only the two servers that got the service are listed.
            Assert.Equal(new[] { "WFE1", "WFE2" }, servers.Items.Cast<ListViewItem>().Select(i => i.Text));
            Assert.All(servers.Items.Cast<ListViewItem>(), i => Assert.Equal(CommonUIString.ServerListControl_Install, i.SubItems[1].Text));
            Assert.False(form.NextButton.Enabled);
        }

        [Fact]
        public void AnInstalledServiceIsOfferedForUpgradeOrRemoval()
        {
            OpenFarm(Server("WFE1", "WebFrontEnd", "2.0.0.0") + Server("APP1", "Application", "2.0.0.0"));
            Start();
            Next();

            Assert.Equal(CommonUIString.Title_Upgrade, PageTitle());
            // Checking the radio button alone switches the wizard's operation to Uninstall.
            Find<RadioButton>("RemoveRadioButton").Checked = true;
            Assert.Equal(InstallOperation.Uninstall, form.Operation);
            Next();
            // Removal clears the version from every server, the Application server included.
            Assert.Null(SavedVersion("WFE1"));
            Assert.Null(SavedVersion("APP1"));
            Next();
            Assert.Equal(CommonUIString.CompletionControl_Information_Uninstalled, Find<Label>("CompeteLabel").Text);
            // Removal ends here: Next is off and Cancel has become Close.
            Assert.False(form.NextButton.Enabled);
            Assert.True(form.AbortButton.Enabled);
            Assert.Equal(CommonUIString.ButtonText_Close, form.AbortButton.Text);
        }

        [Fact]
        public void ARemovalChosenBeforeGoingBackIsWhatNextDoesOnTheWayForward()
        {
            OpenFarm(Server("WFE1", "WebFrontEnd", "2.0.0.0"));
            Start();
            Next();

            Find<RadioButton>("RemoveRadioButton").Checked = true;
            // Going back and forward again keeps the removal choice.
            form.BackButton.PerformClick();
            Application.DoEvents();
            Next();
            Assert.Equal(CommonUIString.Title_Upgrade, PageTitle());
            Assert.Equal(InstallOperation.Uninstall, form.Operation);
            Next();
            Assert.Null(SavedVersion("WFE1"));
        }

        [Theory]
        [InlineData("WebFrontEnd", "2.1.715.0")]
        [InlineData("Application", "3.0.0.0")]
        public void AMissingPrerequisiteIsReportedAndStopsTheWizard(string role, string permissionVersion)
        {
            OpenFarm(Server("SERVER1", role), permissionVersion);
            Start();

            string shown = null;
            // A Windows Forms timer ticks on the UI thread. While the modal warning box blocks
            // PerformClick, its message loop still runs these ticks, which find the box and close
            // it.
            var closer = new Timer { Interval = 100 };
            closer.Tick += (sender, e) =>
            {
                // The box is found by its caption, and the wizard itself is excluded.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Text == CommonUIString.Warning_Caption);
                if (box != null)
                {
                    closer.Stop();
                    shown = box.Text;
                    box.Close();
                }
            };
            closer.Start();
            form.NextButton.PerformClick();
            closer.Dispose();

            Assert.Equal(CommonUIString.Warning_Caption, shown);
            // After the warning the wizard stays on Welcome with both buttons off, and nothing is
            // written to the file.
            Assert.Equal(CommonUIString.Title_Welcome, PageTitle());
            Assert.False(form.NextButton.Enabled);
            Assert.False(form.BackButton.Enabled);
            Assert.Null(SavedVersion("SERVER1"));

            string message;
            bool upgraded = PrerequsitesChecker.IsPermissionUpgradedTo3(out message);
            Assert.Equal(permissionVersion == "3.0.0.0", upgraded);
            Assert.Equal(upgraded ? string.Empty : CommonUIString.PrerequsitesChecker_PermissionNotUpgraded, message);
            Assert.Equal(role == "WebFrontEnd", PrerequsitesChecker.IsMSFWAInstalled());
        }
    }
}
