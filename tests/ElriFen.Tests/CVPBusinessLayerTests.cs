/*
 * Writes a small farm file for each test, opens it through SPFarm, drives the CVP business-layer
 * managers against its Staff and Archive lists, and checks the effect through the view and column
 * permission objects that PermissionFactory builds. Settings reach a list in one of two ways:
 * StoreBobsPart writes a raw view setting into the list's root folder properties, or
 * ColumnPermissionManager saves a part. HiddenForBob and SalaryHiddenFor then report what a given
 * user gets. The constructor sets SHAREPOINT_SETUP_PATH and starts the directory server before
 * OpenFarm runs. A test may call OpenFarm again to replace the farm with another feature version
 * or activation state. Dispose undoes every setup step, in reverse.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using ElriFen.CVP.BLL.ColumnPermissionModule;
using ElriFen.CVP.BLL.CommonModule;
using ElriFen.CVP.BLL.CVPProductModule;
using ElriFen.PermissionBoost;
using ElriFen.PermissionBoost.Settings;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using Microsoft.SharePoint.WebControls;
using ElriFen.CVP.BLL.ResourceModule;
using ElriFen.CVP.BLL.ViewPermissionModule;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.CoreModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;
using PeopleSelectionSetting = ElriFen.PermissionBoost.Settings.PeopleSelectionSetting;
using FieldPermissionSetting = GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule.FieldPermissionSetting;

namespace ElriFen.Tests
{
    /// <summary>The CVP business layer (014) on a farm the test writes: the view permission manager's settings jobs
    /// (switch, delete, advanced setting, export and import, overview), seen through what 002's view permission
    /// provider then answers; the resource and product managers.</summary>
    public class CVPBusinessLayerTests : IDisposable
    {
        /// <summary>
        /// Root folder property under which the view setting is kept; StoreBobsPart writes raw XML
        /// here without going through any manager.
        /// </summary>
        private const string ViewSettingKey = "RentaNor_SharePoint_Together_View_Permission_";
        /// <summary>
        /// A fresh name for each instance; xUnit builds a new instance per test, so tests never
        /// share a farm, and Dispose deletes only this file.
        /// </summary>
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "cvp-bll-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Ties the part that StoreBobsPart writes to the ids the view tests pass to Switch, Delete
        /// and GetPermissionPartConfig.
        /// </summary>
        private readonly Guid partId = Guid.NewGuid();
        /// <summary>
        /// Data folder of the directory server; Dispose removes it recursively.
        /// </summary>
        private readonly string directoryFolder = Path.Combine(Path.GetTempPath(), "cvp-bll-slapd-" + Guid.NewGuid().ToString("N"));
        private readonly System.Diagnostics.Process slapd;
        /// <summary>
        /// Not readonly because OpenFarm replaces both site and web whenever the farm is rewritten.
        /// </summary>
        private SPSite site;
        private SPWeb web;

        public CVPBusinessLayerTests()
        {
            // Set first, before the directory server starts or any farm is opened; it points at
            // the repository's sites/hive folder.
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", SetupPath());
            // The engine reads the directory groups of each CONTOSO user it checks: an empty CONTOSO on a slapd of the test's.
            slapd = DeadAccountTests.StartSlapd(directoryFolder, "CONTOSO", string.Empty);
            OpenFarm("4.6.0.0");
        }

        private void OpenFarm(string cvpVersion, bool activated = true)
        {
            string definitions = cvpVersion == null ? string.Empty :
                "<FeatureDefinitions><FeatureDefinition Id='1d27901a-6a24-42c2-a743-bc0cd187002c' Name='ColumnViewPermission' Scope='Site'>" +
                "<Properties><Property Key='Version' Value='" + cvpVersion + "'/></Properties></FeatureDefinition></FeatureDefinitions>";
            // The group Payroll holds user 7 only, so a column part naming Payroll hides Salary
            // from ann and not from bob.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>" + definitions + @"
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      " + (activated ? "<Features><Feature Id='1d27901a-6a24-42c2-a743-bc0cd187002c' Version='4.6.0.0'/></Features>" : "") + @"
      <Users>
        <User ID='6' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
      </Users>
      <Groups><Group ID='9' Name='Payroll' Owner='6'><Member ID='7'/></Group></Groups>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>" + List("Staff") + List("Archive") + @"
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            // Closes the previous farm's site and web before reopening; on the first call both are
            // still null, hence the null-conditional calls.
            web?.Dispose();
            site?.Dispose();
            // Has to follow the file write just above, because it reads the file as it stands now.
            SPFarm.Open(farmPath);
            site = new SPSite("http://sp.test/");
            web = site.OpenWeb();
        }

        /// <summary>
        /// Staff and Archive differ only in title and ids, so a setting exported from one imports
        /// cleanly into the other. Each list has Title, a number column Salary and a user column
        /// Owner, plus one item with Salary 100. SalaryHiddenFor depends on that single item
        /// through Single(). The Payroll view is the one the view parts name.
        /// </summary>
        private static string List(string title) => @"
        <List Id='" + Guid.NewGuid() + @"' Title='" + title + @"' Url='Lists/" + title + @"' BaseTemplate='100' BaseType='0' NextId='2'>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Salary' StaticName='Salary' DisplayName='Salary' Type='Number'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Owner' StaticName='Owner' DisplayName='Owner' Type='User'/>
          </Fields>
          <Items><Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Dana</Value><Value Name='Salary'>100</Value></Item></Items>
          <Views>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='Lists/" + title + @"/AllItems.aspx' DefaultView='TRUE'/>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='Payroll' Url='Lists/" + title + @"/Payroll.aspx'/>
          </Views>
        </List>";

        /// <summary>
        /// Undoes the constructor's steps in reverse: SharePoint objects first, then the farm file,
        /// then the directory server and its folder.
        /// </summary>
        public void Dispose()
        {
            web.Dispose();
            site.Dispose();
            File.Delete(farmPath);
            // Clears ELRIFEN_LDAP, so a value left by this run does not reach tests that run later
            // in the same process.
            Environment.SetEnvironmentVariable("ELRIFEN_LDAP", null);
            slapd.Kill();
            // Waits until the killed process has exited, so it no longer holds its data folder
            // when the recursive delete runs.
            slapd.WaitForExit();
            Directory.Delete(directoryFolder, true);
        }

        /// <summary>
        /// Walks up from the test binaries' folder to the first folder that holds ElriFen.sln, then
        /// returns that folder's sites/hive path.
        /// </summary>
        private static string SetupPath()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "ElriFen.sln")))
                folder = folder.Parent;
            return Path.Combine(folder.FullName, "sites", "hive");
        }

        /// <summary>
        /// These three are looked up again on every access, so after OpenFarm they resolve against
        /// the new web.
        /// </summary>
        private SPList Staff => web.Lists["Staff"];
        private SPList Archive => web.Lists["Archive"];
        private SPUser Bob => web.SiteUsers[@"CONTOSO\bob"];

        /// <summary>The setting the settings pages write: one part hiding the Payroll view from Bob.</summary>
        private void StoreBobsPart(SPList list)
        {
            // One enabled part with Default Visible and the Payroll view set to Invisible for bob.
            // The part names the view only by ViewName, with an empty ViewId, so All Items stays
            // visible to bob.
            list.RootFolder.Properties[ViewSettingKey] = "<ViewPermissionConf><Id>" + Guid.NewGuid() + "</Id><Enabled>true</Enabled>" +
                "<DefaultViewPermissionType>Visible</DefaultViewPermissionType><PermissionParts><ViewPermissionConfPart><Id>" + partId + "</Id>" +
                "<Name>No payroll</Name><Enabled>true</Enabled><IncludePeoples><Peoples><string>CONTOSO\\bob</string></Peoples></IncludePeoples>" +
                "<PermissionGrant><Views><View><ViewId>" + Guid.Empty + "</ViewId><ViewName>Payroll</ViewName><PermissionLevel>Invisible</PermissionLevel></View></Views></PermissionGrant>" +
                "</ViewPermissionConfPart></PermissionParts></ViewPermissionConf>";
            // Saves the root folder's property bag; the properties only become stored once Update
            // runs.
            list.RootFolder.Update();
        }

        /// <summary>
        /// A new view permission object is built on every call, so each assertion reads the setting
        /// as stored at that moment.
        /// </summary>
        private bool HiddenForBob(SPList list, string view) =>
            new PermissionFactory().CreateViewPermission(list).DoesViewHiddenForUser(list.Views[view], Bob);

        [Fact]
        public void ExportedViewSettingImportsIntoAnotherList()
        {
            StoreBobsPart(Staff);
            var manager = new ViewPermissionManager();
            // The file name is the web title, list title, "View+Permission" and today's date in
            // yyyy-MM-dd, so here it starts "Home_Staff_".
            ExportPermissionResult export = manager.ExportViewPermission(site.ID, web.ID, Staff.ID);
            Assert.Equal("Home_Staff_View+Permission_" + DateTime.Now.ToString("yyyy-MM-dd") + ".xml", export.ConfigFileName);
            // Archive carries no setting before the import.
            Assert.False(HiddenForBob(Archive, "Payroll"));

            // Content holds UTF-16 bytes, so it is decoded with Encoding.Unicode before being
            // passed back as text.
            Assert.True(manager.ImportViewPermission(site.ID, web.ID, Archive.ID, Encoding.Unicode.GetString(export.Content)));
            Assert.True(HiddenForBob(Archive, "Payroll"));
            // Only the named view is hidden; the imported Default Visible keeps All Items shown.
            Assert.False(HiddenForBob(Archive, "All Items"));
        }

        [Fact]
        public void ImportingTextThatIsNoSettingChangesNothing()
        {
            StoreBobsPart(Archive);
            // The result is not checked here; what matters is that Archive's existing setting
            // survives text that is no setting.
            new ViewPermissionManager().ImportViewPermission(site.ID, web.ID, Archive.ID, "<Something/>");
            Assert.True(HiddenForBob(Archive, "Payroll"));
        }

        [Fact]
        public void SwitchingAndDeletingPartsChangesWhatUsersSee()
        {
            StoreBobsPart(Staff);
            var manager = new ViewPermissionManager();
            Assert.True(HiddenForBob(Staff, "Payroll"));

            // Turning off the one part is enough to show Payroll again, while the setting as a
            // whole stays on.
            manager.SwitchViewPermissionConfPartStatus(site.ID, web.ID, Staff.ID, partId, false);
            Assert.False(HiddenForBob(Staff, "Payroll"));
            manager.SwitchViewPermissionConfPartStatus(site.ID, web.ID, Staff.ID, partId, true);
            Assert.True(HiddenForBob(Staff, "Payroll"));

            // Turning off the whole setting also shows Payroll, even though the part itself is
            // enabled.
            manager.SwitchViewPermissionConfState(site.ID, web.ID, Staff.ID, false);
            Assert.False(HiddenForBob(Staff, "Payroll"));
            manager.SwitchViewPermissionConfState(site.ID, web.ID, Staff.ID, true);
            Assert.Contains("No payroll", manager.GetAllViewPermissionParts(site.ID, web.ID, Staff.ID));
            Assert.Contains("No payroll", manager.GetPermissionPartConfig(site.ID, web.ID, Staff.ID, partId));

            // After deletion both readers return an empty JSON array, including the by-id lookup
            // of the part that is now gone.
            manager.DeleteViewPermissionConfPart(site.ID, web.ID, Staff.ID, partId);
            Assert.False(HiddenForBob(Staff, "Payroll"));
            Assert.Equal("[]", manager.GetAllViewPermissionParts(site.ID, web.ID, Staff.ID));
            Assert.Equal("[]", manager.GetPermissionPartConfig(site.ID, web.ID, Staff.ID, partId));
        }

        [Fact]
        public void AdvancedSettingHidesViewsThatNoPartNames()
        {
            StoreBobsPart(Staff);
            var manager = new ViewPermissionManager();
            // The keys are those the advanced settings page posts. Default Invisible hides every
            // view that no part names, so All Items is now hidden for bob.
            manager.SaveViewPermissionAdvanceSetting(site.ID, web.ID, Staff.ID,
                new Hashtable { { "DefaultViewPermissionType", "Invisible" }, { "EnableRedirectPage", true }, { "ViewUnavailableMessage", "Ask the office." } });

            Assert.True(HiddenForBob(Staff, "All Items"));
            // The result is typed as object, so its members are read by reflection.
            object advanced = manager.GetViewAdvanceSetting(site.ID, web.ID, Staff.ID);
            Assert.Equal("Invisible", advanced.GetType().GetProperty("DefaultViewPermissionType").GetValue(advanced).ToString());
            var redirect = (ElriFen.PermissionBoost.RedirectPageSetting)advanced.GetType().GetProperty("RedirectPageSetting").GetValue(advanced);
            Assert.True(redirect.EnableRedirectPage);
            Assert.Equal("Ask the office.", redirect.ViewUnavailableMessage);
            // No NextViewButtonMessage was posted, yet the setting carries this text, so keys left
            // out get a value of their own.
            Assert.Equal("Go to the next view", redirect.NextViewButtonMessage);
        }

        [Fact]
        public void OverviewListsTheWebsListsByWhetherTheyAreConfigured()
        {
            StoreBobsPart(Staff);
            var manager = new ViewPermissionManager();
            // With last argument 1, only Staff comes back, the list that has a setting, with its
            // one part and its enabled flag.
            object configured = manager.GetWebPermissionConfigurations(site.ID, web.ID, 1, 10, 1);
            var rows = ((IEnumerable)configured.GetType().GetProperty("Lists").GetValue(configured)).Cast<ElriFen.ColumnViewPermission.Controllers.ViewPermissionManageModel>().ToList();
            Assert.Equal(new[] { "Staff" }, rows.Select(r => r.ListTitle));
            Assert.Equal(1, rows[0].PartCount);
            Assert.True(rows[0].Enabled);

            // Switching the last argument to 2 counts the lists without a setting; here that is
            // only Archive.
            object notConfigured = manager.GetWebPermissionConfigurations(site.ID, web.ID, 1, 10, 2);
            Assert.Equal(1, (int)notConfigured.GetType().GetProperty("TotalCount").GetValue(notConfigured));
            Assert.Contains("Payroll", manager.GetListViews(site.ID, web.ID, Staff.ID));
        }

        [Fact]
        public void ResourcesAndProductVersionComeFromTheirFiles()
        {
            // The key is looked up in the resources the manager loads.
            Assert.Equal("Add permission part", new CVPResourceManager().GetResources()["AddPermissionPart"]);
            Assert.True(new CVPProductManager().DoesCVP4Exist());
            OpenFarm("3.2.0.0");
            Assert.False(new CVPProductManager().DoesCVP4Exist());
        }
    
        /// <summary>A part as the column settings page posts it: Payroll's members lose Salary on display forms.</summary>
        private static ColumnPermissionConfPartEx PayrollPart(string name, params string[] people)
        {
            // Principals may be empty, as in PayrollPart("Pay"); the tests use that to trigger the
            // IncludePeoples refusal.
            var include = new PeopleSelectionSetting { Principals = people.ToList() };
            return new ColumnPermissionConfPartEx
            {
                Name = name,
                IncludePeoples = include,
                PermissionGrants = new List<ColumnPermissionGrantPart>
                {
                    new ColumnPermissionGrantPart
                    {
                        // Only the display form gets a setting, which is why SalaryHiddenFor asks
                        // with SPControlMode.Display.
                        FormPermission = new FormPermission
                        {
                            ViewFormFieldPermissionSettings = new List<FieldPermissionSetting>
                            {
                                new FieldPermissionSetting { FieldName = "Salary", FieldPermissionType = GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule.FieldPermissionType.Hidden }
                            }
                        }
                    }
                }
            };
        }

        private bool SalaryHiddenFor(SPList list, string login)
        {
            SPListItem item = list.Items.Cast<SPListItem>().Single();
            // Resolves the user by login among the site users and asks about Staff's or Archive's
            // single item.
            return new PermissionFactory().CreateColumnPermission(list).DoesItemFieldHiddenForUser(item, item.Fields["Salary"], web.SiteUsers[login], SPControlMode.Display);
        }

        [Fact]
        public void SavedColumnPartIsWhatTheEngineApplies()
        {
            var manager = new ColumnPermissionManager();
            SaveColumnPermissionConfResult saved = manager.SaveColumnPermissionConfPart(site.ID, web.ID, Staff.ID, PayrollPart("Pay", "Payroll"));
            Assert.True(saved.succeed);
            // ann is in the group Payroll and loses Salary; bob is not in it.
            Assert.True(SalaryHiddenFor(Staff, @"CONTOSO\ann"));
            Assert.False(SalaryHiddenFor(Staff, @"CONTOSO\bob"));

            // The save result gives no part id, so it is read back from the stored setting. This
            // local hides the class field of the same name.
            Guid partId = ((GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule.ColumnPermissionSetting)
                ElriFen.ColumnViewPermission.Controllers.ColumnPermissionMainController.LoadColumnPermissionConf(Staff)).PermissionParts.Single().Id;
            // Here the ids go in as strings, whereas Switch and Delete take Guids.
            var part = (ColumnPermissionConfPartEx)manager.GetColumnPermissionPartById(site.ID, web.ID, partId.ToString(), Staff.ID.ToString());
            Assert.Equal("Pay", part.Name);
            Assert.Equal(new[] { "Payroll" }, part.IncludePeoples.Principals);

            // Disabling just the part restores ann's Salary; the part is then re-enabled before
            // the whole setting is tested.
            manager.SwitchColumnPermissionConfPartStatus(site.ID, web.ID, Staff.ID, partId, false);
            Assert.False(SalaryHiddenFor(Staff, @"CONTOSO\ann"));
            manager.SwitchColumnPermissionConfPartStatus(site.ID, web.ID, Staff.ID, partId, true);
            manager.SwitchColumnPermissionConfState(site.ID, web.ID, Staff.ID, false);
            Assert.False(SalaryHiddenFor(Staff, @"CONTOSO\ann"));
            manager.SwitchColumnPermissionConfState(site.ID, web.ID, Staff.ID, true);
            Assert.True(SalaryHiddenFor(Staff, @"CONTOSO\ann"));
            manager.DeleteColumnPermissionConfPart(site.ID, web.ID, Staff.ID, partId);
            Assert.False(SalaryHiddenFor(Staff, @"CONTOSO\ann"));
        }

        [Fact]
        public void ColumnPartsWithoutNameUniqueNamePeopleOrColumnsAreRefused()
        {
            var manager = new ColumnPermissionManager();
            // A name of only a space counts as no name.
            Assert.Equal("Name", manager.SaveColumnPermissionConfPart(site.ID, web.ID, Staff.ID, PayrollPart(" ", "Payroll")).erroLocation);
            Assert.Equal("IncludePeoples", manager.SaveColumnPermissionConfPart(site.ID, web.ID, Staff.ID, PayrollPart("Pay")).erroLocation);
            ColumnPermissionConfPartEx noColumns = PayrollPart("Pay", "Payroll");
            // Empties the only column list, so the grant names no column at all.
            noColumns.PermissionGrants[0].FormPermission.ViewFormFieldPermissionSettings.Clear();
            SaveColumnPermissionConfResult refused = manager.SaveColumnPermissionConfPart(site.ID, web.ID, Staff.ID, noColumns);
            Assert.False(refused.succeed);
            Assert.Equal("PermissionGrants", refused.erroLocation);
            Assert.Equal("Empty column setting", refused.errorMsg);
            // None of the refused saves stored anything, so ann still sees Salary.
            Assert.False(SalaryHiddenFor(Staff, @"CONTOSO\ann"));

            Assert.True(manager.SaveColumnPermissionConfPart(site.ID, web.ID, Staff.ID, PayrollPart("Pay", "Payroll")).succeed);
            // "pay" clashes with the stored "Pay", so the name check ignores case.
            Assert.Equal("Name", manager.SaveColumnPermissionConfPart(site.ID, web.ID, Staff.ID, PayrollPart("pay", @"CONTOSO\bob")).erroLocation);
            // bob is unaffected, which shows the refused part was not stored.
            Assert.False(SalaryHiddenFor(Staff, @"CONTOSO\bob"));
        }

        [Fact]
        public void ExportedColumnSettingImportsIntoAnotherList()
        {
            var manager = new ColumnPermissionManager();
            manager.SaveColumnPermissionConfPart(site.ID, web.ID, Staff.ID, PayrollPart("Pay", "Payroll"));
            ExportPermissionResult export = manager.ExportColumnPermission(site.ID, web.ID, Staff.ID);
            // This name uses "Column permission" with a space, while the view export uses
            // "View+Permission".
            Assert.Equal("Home_Staff_Column permission_" + DateTime.Now.ToString("yyyy-MM-dd") + ".xml", export.ConfigFileName);
            Assert.False(SalaryHiddenFor(Archive, @"CONTOSO\ann"));

            // Text that is no setting makes the import return false, and Archive stays without a
            // setting.
            Assert.False(manager.ImportColumnPermission(site.ID, web.ID, Archive.ID, "not a setting"));
            Assert.True(manager.ImportColumnPermission(site.ID, web.ID, Archive.ID, Encoding.Unicode.GetString(export.Content)));
            Assert.True(SalaryHiddenFor(Archive, @"CONTOSO\ann"));
        }

        [Fact]
        public void SavedViewPartIsWhatTheViewProviderApplies()
        {
            // The view is given by name only, with no ViewId, and only bob is included.
            var part = new ViewPermissionConfPartEx
            {
                Name = "No payroll",
                IncludePeoples = new PeopleSelectionSetting { Principals = new List<string> { @"CONTOSO\bob" } },
                PermissionGrant = new ViewPermissionGrantPart { Views = { new ViewPermissionGrantUnit { ViewName = "Payroll", PermissionLevel = PermissionLevel.Invisible } } }
            };
            // The column permission manager saves this view part, and the view provider then
            // applies it.
            Assert.True(new ColumnPermissionManager().SaveViewPermissionConfPart(site.ID, web.ID, Staff.ID, part).succeed);
            Assert.True(HiddenForBob(Staff, "Payroll"));
            Assert.False(HiddenForBob(Staff, "All Items"));
        }

        [Fact]
        public void CommonManagerListsWebsListsAndPersonColumns()
        {
            var common = new CVPCommonManager();
            // The result is grouped by column type: "User" holds Owner alone, and "Lookup" is
            // present but empty because the lists have no lookup column.
            Dictionary<string, List<string>> columns = common.GetFieldColumns(site.ID, web.ID, Staff.ID, true);
            Assert.Equal(new[] { "Owner" }, columns["User"]);
            Assert.Empty(columns["Lookup"]);
            // The base template comes back as text, "100" for these lists.
            Assert.Equal("100", common.GetListBaseTemplate(site.ID, web.ID, Staff.ID));
            Assert.Equal(2, common.GetLists(site.ID, web.ID).Count);
            // Both readers return JSON text, checked here by substring.
            Assert.Contains("\"InternalName\":\"Salary\"", common.GetFieldsInfoOfList(site.ID, web.ID, Staff.ID));
            Assert.Contains("\"Title\":\"Home\"", common.GetWebsInfoOfSite(site.ID));
        }
    
        [Fact]
        public void ColumnPermissionOnlyActsWhereItsSiteFeatureIsActive()
        {
            // The site has the feature definition but no activated feature.
            OpenFarm("4.6.0.0", activated: false);
            // Saving still succeeds, but the engine then hides nothing, so storing a part does not
            // depend on activation.
            Assert.True(new ColumnPermissionManager().SaveColumnPermissionConfPart(site.ID, web.ID, Staff.ID, PayrollPart("Pay", "Payroll")).succeed);
            Assert.False(SalaryHiddenFor(Staff, @"CONTOSO\ann"));
        }
    }
}
