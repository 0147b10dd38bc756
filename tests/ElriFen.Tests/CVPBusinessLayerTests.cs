using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using ElriFen.CVP.BLL.CVPProductModule;
using ElriFen.CVP.BLL.ResourceModule;
using ElriFen.CVP.BLL.ViewPermissionModule;
using ElriFen.CVP.SystemInterface.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.CoreModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>The CVP business layer (014) on a farm the test writes: the view permission manager's settings jobs
    /// (switch, delete, advanced setting, export and import, overview), seen through what 002's view permission
    /// provider then answers; the resource and product managers.</summary>
    public class CVPBusinessLayerTests : IDisposable
    {
        private const string ViewSettingKey = "RentaNor_SharePoint_Together_View_Permission_";
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "cvp-bll-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly Guid partId = Guid.NewGuid();
        private SPSite site;
        private SPWeb web;

        public CVPBusinessLayerTests()
        {
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", SetupPath());
            OpenFarm("4.6.0.0");
        }

        private void OpenFarm(string cvpVersion)
        {
            string definitions = cvpVersion == null ? string.Empty :
                "<FeatureDefinitions><FeatureDefinition Id='1d27901a-6a24-42c2-a743-bc0cd187002c' Name='ColumnViewPermission' Scope='Site'>" +
                "<Properties><Property Key='Version' Value='" + cvpVersion + "'/></Properties></FeatureDefinition></FeatureDefinitions>";
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>" + definitions + @"
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users>
        <User ID='6' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
      </Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>" + List("Staff") + List("Archive") + @"
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            web?.Dispose();
            site?.Dispose();
            SPFarm.Open(farmPath);
            site = new SPSite("http://sp.test/");
            web = site.OpenWeb();
        }

        private static string List(string title) => @"
        <List Id='" + Guid.NewGuid() + @"' Title='" + title + @"' Url='Lists/" + title + @"' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
          <Views>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='Lists/" + title + @"/AllItems.aspx' DefaultView='TRUE'/>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='Payroll' Url='Lists/" + title + @"/Payroll.aspx'/>
          </Views>
        </List>";

        public void Dispose()
        {
            web.Dispose();
            site.Dispose();
            File.Delete(farmPath);
        }

        private static string SetupPath()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "ElriFen.sln")))
                folder = folder.Parent;
            return Path.Combine(folder.FullName, "sites", "hive");
        }

        private SPList Staff => web.Lists["Staff"];
        private SPList Archive => web.Lists["Archive"];
        private SPUser Bob => web.SiteUsers[@"CONTOSO\bob"];

        /// <summary>The setting the settings pages write: one part hiding the Payroll view from Bob.</summary>
        private void StoreBobsPart(SPList list)
        {
            list.RootFolder.Properties[ViewSettingKey] = "<ViewPermissionConf><Id>" + Guid.NewGuid() + "</Id><Enabled>true</Enabled>" +
                "<DefaultViewPermissionType>Visible</DefaultViewPermissionType><PermissionParts><ViewPermissionConfPart><Id>" + partId + "</Id>" +
                "<Name>No payroll</Name><Enabled>true</Enabled><IncludePeoples><Peoples><string>CONTOSO\\bob</string></Peoples></IncludePeoples>" +
                "<PermissionGrant><Views><View><ViewId>" + Guid.Empty + "</ViewId><ViewName>Payroll</ViewName><PermissionLevel>Invisible</PermissionLevel></View></Views></PermissionGrant>" +
                "</ViewPermissionConfPart></PermissionParts></ViewPermissionConf>";
            list.RootFolder.Update();
        }

        private bool HiddenForBob(SPList list, string view) =>
            new PermissionFactory().CreateViewPermission(list).DoesViewHiddenForUser(list.Views[view], Bob);

        [Fact]
        public void ExportedViewSettingImportsIntoAnotherList()
        {
            StoreBobsPart(Staff);
            var manager = new ViewPermissionManager();
            ExportPermissionResult export = manager.ExportViewPermission(site.ID, web.ID, Staff.ID);
            Assert.Equal("Home_Staff_View+Permission_" + DateTime.Now.ToString("yyyy-MM-dd") + ".xml", export.ConfigFileName);
            Assert.False(HiddenForBob(Archive, "Payroll"));

            Assert.True(manager.ImportViewPermission(site.ID, web.ID, Archive.ID, Encoding.Unicode.GetString(export.Content)));
            Assert.True(HiddenForBob(Archive, "Payroll"));
            Assert.False(HiddenForBob(Archive, "All Items"));
        }

        [Fact]
        public void ImportingTextThatIsNoSettingChangesNothing()
        {
            StoreBobsPart(Archive);
            new ViewPermissionManager().ImportViewPermission(site.ID, web.ID, Archive.ID, "<Something/>");
            Assert.True(HiddenForBob(Archive, "Payroll"));
        }

        [Fact]
        public void SwitchingAndDeletingPartsChangesWhatUsersSee()
        {
            StoreBobsPart(Staff);
            var manager = new ViewPermissionManager();
            Assert.True(HiddenForBob(Staff, "Payroll"));

            manager.SwitchViewPermissionConfPartStatus(site.ID, web.ID, Staff.ID, partId, false);
            Assert.False(HiddenForBob(Staff, "Payroll"));
            manager.SwitchViewPermissionConfPartStatus(site.ID, web.ID, Staff.ID, partId, true);
            Assert.True(HiddenForBob(Staff, "Payroll"));

            manager.SwitchViewPermissionConfState(site.ID, web.ID, Staff.ID, false);
            Assert.False(HiddenForBob(Staff, "Payroll"));
            manager.SwitchViewPermissionConfState(site.ID, web.ID, Staff.ID, true);
            Assert.Contains("No payroll", manager.GetAllViewPermissionParts(site.ID, web.ID, Staff.ID));
            Assert.Contains("No payroll", manager.GetPermissionPartConfig(site.ID, web.ID, Staff.ID, partId));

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
            manager.SaveViewPermissionAdvanceSetting(site.ID, web.ID, Staff.ID,
                new Hashtable { { "DefaultViewPermissionType", "Invisible" }, { "EnableRedirectPage", true }, { "ViewUnavailableMessage", "Ask the office." } });

            Assert.True(HiddenForBob(Staff, "All Items"));
            object advanced = manager.GetViewAdvanceSetting(site.ID, web.ID, Staff.ID);
            Assert.Equal("Invisible", advanced.GetType().GetProperty("DefaultViewPermissionType").GetValue(advanced).ToString());
            var redirect = (ElriFen.PermissionBoost.RedirectPageSetting)advanced.GetType().GetProperty("RedirectPageSetting").GetValue(advanced);
            Assert.True(redirect.EnableRedirectPage);
            Assert.Equal("Ask the office.", redirect.ViewUnavailableMessage);
            Assert.Equal("Go to the next view", redirect.NextViewButtonMessage);
        }

        [Fact]
        public void OverviewListsTheWebsListsByWhetherTheyAreConfigured()
        {
            StoreBobsPart(Staff);
            var manager = new ViewPermissionManager();
            object configured = manager.GetWebPermissionConfigurations(site.ID, web.ID, 1, 10, 1);
            var rows = ((IEnumerable)configured.GetType().GetProperty("Lists").GetValue(configured)).Cast<ElriFen.ColumnViewPermission.Controllers.ViewPermissionManageModel>().ToList();
            Assert.Equal(new[] { "Staff" }, rows.Select(r => r.ListTitle));
            Assert.Equal(1, rows[0].PartCount);
            Assert.True(rows[0].Enabled);

            object notConfigured = manager.GetWebPermissionConfigurations(site.ID, web.ID, 1, 10, 2);
            Assert.Equal(1, (int)notConfigured.GetType().GetProperty("TotalCount").GetValue(notConfigured));
            Assert.Contains("Payroll", manager.GetListViews(site.ID, web.ID, Staff.ID));
        }

        [Fact]
        public void ResourcesAndProductVersionComeFromTheirFiles()
        {
            Assert.Equal("Add permission part", new CVPResourceManager().GetResources()["AddPermissionPart"]);
            Assert.True(new CVPProductManager().DoesCVP4Exist());
            OpenFarm("3.2.0.0");
            Assert.False(new CVPProductManager().DoesCVP4Exist());
        }
    }
}
