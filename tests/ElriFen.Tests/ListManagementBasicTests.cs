/*
 * Writes a temporary farm XML file for each test instance, points the SharePoint setup path at the
 * repository hive and opens that farm before each test. The activation test adds Basic's feature
 * through the object model and then reopens the farm from the same file, so its checks see what
 * was saved rather than state held in memory. It then removes the feature and reopens the file
 * again. The settings entry test builds an HttpContext for a list page under a chosen login and
 * reads the entries that CustomSetting creates as child controls. Both classes put the environment
 * variable back and delete their farm file in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>022 List Management Basic's feature, as the repository installs it (sites/hive/TEMPLATE/FEATURES), on a
    /// farm that the test writes: activating it on a site collection runs its receiver, which activates the List
    /// Management features; deactivating it removes them.</summary>
    public class ListManagementBasicTests : IDisposable
    {
        /// <summary>
        /// Basic's feature is not defined in the farm file, so the test finds it only through the
        /// hive that the setup path points at.
        /// </summary>
        private static readonly Guid BasicFeatureId = new Guid("1b98839b-b192-46c6-acbe-3b145e9c128b");

        // The features the receiver manages: Batch Edit (023), List Transfer (007), Advanced Filter (021) and four
        // modules whose products are not in this repository.
        private static readonly Guid[] ChildFeatureIds =
        {
            new Guid("136bda4d-b10d-4502-b72c-dd586155b12b"),
            new Guid("128251ef-9d8e-41fa-819d-ef15208a84b3"),
            new Guid("6928b71f-528d-4e78-b922-00d1eba8da29"),
            new Guid("b0b6e406-b1d0-43bf-be59-da85062a5fa8"),
            new Guid("9ab91faa-d349-4747-a565-d240e0763de6"),
            new Guid("d688a31d-c5f9-4bd6-bc62-74a039c98d4a"),
            new Guid("078d71c7-032f-4626-9976-ef885c64ff42"),
        };

        /// <summary>
        /// Advanced Filter is left out of the farm file's definitions because the hive provides it;
        /// the test checks that its definition is still found.
        /// </summary>
        private static readonly Guid AdvancedFilterId = new Guid("9ab91faa-d349-4747-a565-d240e0763de6");
        /// <summary>
        /// A new id on each run, for a feature that is already active in the farm file and must
        /// still be active after Basic is deactivated; it also counts toward the expected total.
        /// </summary>
        private static readonly Guid OtherFeatureId = Guid.NewGuid();

        /// <summary>
        /// The name is unique per test instance, so no two runs share a farm; the test reopens this
        /// same path to read back what was saved.
        /// </summary>
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "lm-basic-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Captured at construction so that Dispose can restore the process-wide variable,
        /// including when it was unset (null).
        /// </summary>
        private readonly string previousSetup = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");

        public ListManagementBasicTests()
        {
            // This is set before SPFarm.Open, so the opened farm can resolve the hive features
            // together with the definitions written below.
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", RepositoryHive());
            // The modules whose features the repository does not install (all but Advanced Filter) are installed
            // through the farm's own definitions, without receivers; one more, unrelated, feature stays untouched.
            string definitions = string.Concat(ChildFeatureIds.Where(id => id != AdvancedFilterId)
                .Select(id => "<FeatureDefinition Id='" + id + "' Name='Module-" + id.ToString("N") + "' Scope='Site' Version='1.0.0.0'/>"));
            // One root site collection whose one user is a site admin and also the farm's default
            // user, with one web; only OtherFeatureId is active, and the child features are only
            // defined.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <FeatureDefinitions>" + definitions + @"<FeatureDefinition Id='" + OtherFeatureId + @"' Name='Other' Scope='Site' Version='1.0.0.0'/></FeatureDefinitions>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='" + OtherFeatureId + @"' Version='1.0.0.0'/></Features>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'/>
    </Site>
  </WebApplication>
</Farm>");
            // The tests then reach this farm through SPFarm.Local and new SPSite instances.
            SPFarm.Open(farmPath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", previousSetup);
            // Removes the file the constructor wrote, along with everything the test saved into
            // it.
            File.Delete(farmPath);
        }

        /// <summary>The repository's setup folder (sites/hive), found above the test assembly's folder.</summary>
        internal static string RepositoryHive()
        {
            // Walks up from the assembly's folder one parent at a time and checks each one for
            // sites/hive, so the result does not depend on how deep the build output lies.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string hive = Path.Combine(dir.FullName, "sites", "hive");
                if (Directory.Exists(hive)) return hive;
            }
            // Reached only when no folder up to the filesystem root contains sites/hive.
            throw new DirectoryNotFoundException("sites/hive");
        }

        [Fact]
        public void ActivatingBasicActivatesTheListManagementFeaturesAndDeactivatingRemovesThem()
        {
            SPFeatureDefinition basic = SPFarm.Local.FeatureDefinitions[BasicFeatureId];
            Assert.NotNull(basic);
            Assert.Equal("ElriFen.ListManagement.Basic", basic.DisplayName);
            Assert.NotNull(SPFarm.Local.FeatureDefinitions[AdvancedFilterId]);

            using (var site = new SPSite("http://sp.test/"))
            {
                // None of the seven child features is active yet, so any child feature found later
                // was activated by Basic's receiver.
                Assert.All(ChildFeatureIds, id => Assert.Null(site.Features[id]));
                site.Features.Add(BasicFeatureId);
            }

            // Read back from the saved farm file: the receiver's activations were kept.
            SPFarm.Open(farmPath);
            using (var site = new SPSite("http://sp.test/"))
            {
                Assert.NotNull(site.Features[BasicFeatureId]);
                Assert.All(ChildFeatureIds, id => Assert.NotNull(site.Features[id]));
                // Seven child features plus Basic plus OtherFeatureId gives 7 + 2 = 9, so the
                // receiver activated nothing outside the list.
                Assert.Equal(ChildFeatureIds.Length + 2, site.Features.Count);

                site.Features.Remove(BasicFeatureId);
            }

            // Reopened again so the checks below read the deactivation as it was saved to the
            // file.
            SPFarm.Open(farmPath);
            using (var site = new SPSite("http://sp.test/"))
            {
                Assert.Null(site.Features[BasicFeatureId]);
                Assert.All(ChildFeatureIds, id => Assert.Null(site.Features[id]));
                // Deactivation removes only the features the receiver manages; the unrelated
                // feature that was active from the start is still there.
                Assert.NotNull(site.Features[OtherFeatureId]);
            }
        }
    }
}

namespace ElriFen.Tests
{
    /// <summary>022's settings entry (CustomSetting, a control of the list pages' settings menu) in a request on a list
    /// of a farm that the test writes: users who may manage the list get the List Management settings entry, readers
    /// none.</summary>
    public class ListManagementSettingsEntryTests : IDisposable
    {
        /// <summary>
        /// The same id is used for the list in the farm file and, in braced form, in the request's
        /// List parameter, so the control resolves this list.
        /// </summary>
        private static readonly Guid ListId = Guid.NewGuid();
        private readonly string farmPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lm-settings-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly string previousSetup = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");

        public ListManagementSettingsEntryTests()
        {
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", ListManagementBasicTests.RepositoryHive());
            // Two users with different role bindings on the web and neither marked as a site
            // admin, so what each one sees depends only on that binding.
            System.IO.File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann'/><User ID='8' LoginName='CONTOSO\bob' Name='Bob'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments>
          <RoleAssignment Principal='7'><Binding RoleDefinition='1073741829'/></RoleAssignment>
          <RoleAssignment Principal='8'><Binding RoleDefinition='1073741826'/></RoleAssignment>
        </RoleAssignments>
        <List Id='" + ListId + @"' Title='Projects' Url='Lists/Projects' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields><Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmPath);
        }

        public void Dispose()
        {
            // Clears the context that EntriesFor installed, so a later test on this thread gets no
            // leftover request or user.
            System.Web.HttpContext.Current = null;
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", previousSetup);
            System.IO.File.Delete(farmPath);
        }

        /// <summary>
        /// EnsureChildControls makes CustomSetting build its entries for the current request before
        /// Controls is read.
        /// </summary>
        private class SettingsMenu : ElriFen.ListManagement.Ribbon.CustomSetting
        {
            public System.Web.UI.ControlCollection Entries
            {
                get { EnsureChildControls(); return Controls; }
            }
        }

        /// <summary>
        /// Each call replaces HttpContext.Current with a request for the list's AllItems page under
        /// loginName with no roles, then returns what a new menu builds for that request.
        /// </summary>
        private static System.Web.UI.ControlCollection EntriesFor(string loginName)
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(
                new System.Web.HttpRequest("AllItems.aspx", "http://sp.test/Lists/Projects/AllItems.aspx", "List=" + ListId.ToString("B")),
                new System.Web.HttpResponse(new System.IO.StringWriter()));
            System.Web.HttpContext.Current.User = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(loginName), new string[0]);
            return new SettingsMenu().Entries;
        }

        [Fact]
        public void ListManagersGetTheSettingsEntryAndReadersNone()
        {
            // Assert.Single fails unless there is exactly one control, and returns it so its text,
            // description and click script can be checked.
            var entry = (Microsoft.SharePoint.WebControls.MenuItemTemplate)Assert.Single(EntriesFor(@"CONTOSO\ann").Cast<System.Web.UI.Control>());
            Assert.Equal("List Management settings", entry.Text);
            Assert.Equal("Settings of the list management features for this list", entry.Description);
            Assert.Equal("ElriFen.ListManagement.SettingHandler()", entry.ClientOnClickScript);

            // The second user gets an empty collection, not a hidden or disabled entry.
            Assert.Empty(EntriesFor(@"CONTOSO\bob"));
        }
    }
}
