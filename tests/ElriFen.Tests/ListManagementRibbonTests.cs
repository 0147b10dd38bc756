using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using ElriFen.ListManagement.Basic;
using ElriFen.ListManagement.Core;
using ElriFen.ListManagement.Ribbon;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>022's ribbon registration (RibbonRegister) on list pages of a farm that the test writes: the ribbon of
    /// each module of the catalogue (sites/sharepoint/_layouts/ElriFen.ListManagement.Basic/SolutionDescription/
    /// Modules.xml) whose feature is active on the site collection, for the list templates it names; task lists get it
    /// on their Tasks tab.</summary>
    public class ListManagementRibbonTests : IDisposable
    {
        private static readonly Guid AdvancedFilterId = new Guid("9ab91faa-d349-4747-a565-d240e0763de6");
        private static readonly Guid ProjectsId = Guid.NewGuid();
        private static readonly Guid TasksId = Guid.NewGuid();
        private static readonly Guid PagesId = Guid.NewGuid();
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "lm-ribbon-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly string webRoot = Path.Combine(Path.GetTempPath(), "lm-ribbon-root-" + Guid.NewGuid().ToString("N"));
        private readonly string previousSetup = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");

        public ListManagementRibbonTests()
        {
            string hive = ListManagementBasicTests.RepositoryHive();
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", hive);
            // The web root as a request outside the host maps it: the catalogue is read from its "/_layouts/15/" URL,
            // which the host serves from the web root's _layouts folder.
            string layouts = Path.Combine(Path.GetDirectoryName(hive), "sharepoint", "_layouts");
            Directory.CreateDirectory(Path.Combine(webRoot, "_layouts", "15"));
            foreach (string folder in new[] { "ElriFen.ListManagement.Basic", "ElriFen.ListManagement.AdvancedFilter" })
            {
                Link(Path.Combine(layouts, folder), Path.Combine(webRoot, "_layouts", folder));
                Link(Path.Combine(layouts, folder), Path.Combine(webRoot, "_layouts", "15", folder));
            }
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://127.0.0.1/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='" + AdvancedFilterId + @"' Version='2.2.517.0'/></Features>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + ProjectsId + @"' Title='Projects' Url='Lists/Projects' BaseTemplate='100' BaseType='0' NextId='1'/>
        <List Id='" + TasksId + @"' Title='Tasks' Url='Lists/Tasks' BaseTemplate='171' BaseType='0' NextId='1'/>
        <List Id='" + PagesId + @"' Title='Pages' Url='Pages' BaseTemplate='850' BaseType='1' NextId='1'/>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmPath);
            AppDomain.CurrentDomain.SetData(".appPath", webRoot + Path.DirectorySeparatorChar);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData(".appPath", null);
            AppDomain.CurrentDomain.SetData(".appVPath", null);
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", previousSetup);
            File.Delete(farmPath);
            Directory.Delete(webRoot, true);
        }

        private static void Link(string target, string link)
        {
            using (var ln = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ln", "-s \"" + target + "\" \"" + link + "\"") { UseShellExecute = false }))
                ln.WaitForExit();
        }

        /// <summary>A request to the web root's application ("/"), whose virtual paths are its folders.</summary>
        private class WebRootRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            private readonly string root = (string)AppDomain.CurrentDomain.GetData(".appPath");

            public WebRootRequest(string page, string query)
                : base("/", (string)AppDomain.CurrentDomain.GetData(".appPath"), page, query, new StringWriter())
            {
            }

            public override string MapPath(string path)
            {
                return Path.Combine(root, (path ?? string.Empty).TrimStart('/'));
            }
        }

        private class Register : RibbonRegister
        {
            public void PreRender() { OnPreRender(EventArgs.Empty); }
        }

        /// <summary>The page's ribbon, rendered, after the ribbon registration ran on a page of that list.</summary>
        private static string RibbonOnListPage(Guid listId)
        {
            // The page is made before the request (a page reads its configuration through the request when there is one).
            HttpContext.Current = null;
            var page = new Page();
            var ribbon = new SPRibbon();
            page.Controls.Add(ribbon);
            var register = new Register();
            page.Controls.Add(register);
            // A request to the web root (http://127.0.0.1/), which maps its virtual paths to the web root's folder.
            HttpContext.Current = new HttpContext(new WebRootRequest("Lists/x/AllItems.aspx", "List=" + listId.ToString("B")));
            register.PreRender();
            var html = new StringWriter();
            ribbon.RenderControl(new HtmlTextWriter(html));
            return html.ToString();
        }

        [Fact]
        public void TheActiveModulesRibbonIsRegisteredOnTheListsItNames()
        {
            string custom = RibbonOnListPage(ProjectsId);
            Assert.Contains("data-location=\"Ribbon.ListItem.Groups._children\" data-id=\"ElriFen.ListManagement.AdvancedFilter.Group\"", custom);

            // The catalogue, read in that request: the module's ribbon with its texts resolved from its resource file.
            Module advancedFilter = GenericSingleton<SolutionDescription>.Current.LibraryModules.Single(m => m.FeatureId == AdvancedFilterId);
            Assert.Equal("Advanced Filter", advancedFilter.Title);
            Assert.Equal("Advanced Filter", advancedFilter.RibbonDoc.SelectSingleNode("//Button/@LabelText").Value);

            string tasks = RibbonOnListPage(TasksId);
            Assert.Contains("data-location=\"Ribbon.Tasks.Groups._children\"", tasks);

            // A template the module does not name gets nothing.
            Assert.DoesNotContain("ms-cui-extension", RibbonOnListPage(PagesId));

            // Nor does a site collection without the module's feature.
            using (var site = new SPSite("http://127.0.0.1/"))
                site.Features.Remove(AdvancedFilterId, true);
            Assert.DoesNotContain("ms-cui-extension", RibbonOnListPage(ProjectsId));
        }
    }
}
