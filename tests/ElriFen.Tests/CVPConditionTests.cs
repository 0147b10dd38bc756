/*
 * Writes a farm whose root web holds Staff (number column Salary) and whose subweb /hr holds
 * Managers and Leads.EU (number column Level), then opens it in the constructor. Load asks
 * ConditionManager for Staff's condition config, optionally naming one /hr list as the external
 * list, and calls Load on it. Check wraps a condition in SyntaxCheckEventArg and returns null when
 * it parses, or a SyntaxError that carries the parser's exception. The tests compare what the
 * editors' data sources offer with what Check accepts.
 */
using System;
using System.IO;
using System.Linq;
using ElriFen.CVP.BLL.ConditionModule;
using ElriFen.CVP.SystemInterface.ConditionModule;
using ElriFen.SharePoint.ConditionParser;
using ElriFen.SharePoint.ExpressionParser.ExpressionException;
using ElriFen.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>The CVP condition manager (014) as the condition page uses it, on a farm the test writes: the syntax
    /// check of a part's condition over a list's columns (and an external list's), and what the editors offer.</summary>
    public class CVPConditionTests : IDisposable
    {
        /// <summary>
        /// A fresh name for each instance, so each test has its own farm, and Dispose deletes only
        /// that file.
        /// </summary>
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "cvp-condition-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly SPSite site;
        private readonly SPWeb web;

        public CVPConditionTests()
        {
            // Set before the farm file is opened.
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", SetupPath());
            // The /hr web sits inside the root web's element, so site.OpenWeb("/hr") finds it. The
            // lists have columns but no items.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users><User ID='6' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>" + List("Staff", "Salary") + @"
        <Web Id='" + Guid.NewGuid() + @"' Url='/hr' Title='HR' Language='1033' Locale='1033' TimeZoneId='UTC'>" + List("Managers", "Level") + List("Leads.EU", "Level") + @"</Web>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmPath);
            site = new SPSite("http://sp.test/");
            web = site.OpenWeb();
        }

        /// <summary>
        /// The second column's name varies, Salary for Staff and Level for the /hr lists, so a
        /// column can be told apart as the current list's or the external list's.
        /// </summary>
        private static string List(string title, string numberColumn) => @"
        <List Id='" + Guid.NewGuid() + @"' Title='" + title + @"' Url='Lists/" + title + @"' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='" + numberColumn + @"' StaticName='" + numberColumn + @"' DisplayName='" + numberColumn + @"' Type='Number'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Owner' StaticName='Owner' DisplayName='Owner' Type='User'/>
          </Fields>
        </List>";

        public void Dispose()
        {
            web.Dispose();
            site.Dispose();
            File.Delete(farmPath);
        }

        /// <summary>
        /// Walks up from the test binaries' folder to the folder that holds ElriFen.sln and returns
        /// its sites/hive path.
        /// </summary>
        private static string SetupPath()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "ElriFen.sln")))
                folder = folder.Parent;
            return Path.Combine(folder.FullName, "sites", "hive");
        }

        private SPList Staff => web.Lists["Staff"];

        /// <summary>The config the condition page loads for a part of Staff, with HR's Managers (or the list named) as external list when asked.</summary>
        private ConditionConfig Load(bool external, bool needCurrent = true, string externalTitle = "Managers")
        {
            // Both ids stay Guid.Empty when no external list is asked for, and are passed on as
            // such.
            Guid extWebId = Guid.Empty, extListId = Guid.Empty;
            if (external)
            {
                // Only the two ids leave this block; the /hr web is disposed as soon as they are
                // read.
                using (SPWeb hr = site.OpenWeb("/hr"))
                {
                    extWebId = hr.ID;
                    extListId = hr.Lists[externalTitle].ID;
                }
            }
            IConditionManager manager = new ConditionManager();
            // With needCurrent false the config is built around the external list alone; see
            // TheExternalListsColumnsAreTheAdvancedEditorsUnderItsTitle.
            ConditionConfig config = manager.LoadConditionAutoConfig(site.ID, web.ID, Staff.ID, extWebId, extListId, needCurrent);
            // Every config is loaded here before a test touches its data sources or parsers.
            config.Load();
            return config;
        }

        /// <summary>
        /// basic picks the basic check instead of the advanced one; null means the text passed.
        /// </summary>
        private static SyntaxError Check(ConditionConfig config, string condition, bool basic = false) =>
            config.ConditionSyntaxCheck(new SyntaxCheckEventArg(condition, basic));

        [Fact]
        public void AConditionOverTheListsColumnsPasses()
        {
            ConditionConfig config = Load(false);
            Assert.Null(Check(config, "[Salary] > 100 && [Title] == \"Dana\""));
            Assert.Null(Check(config, "[Salary] >= 5", basic: true));
            Assert.Null(Check(config, "[Owner] == [Me] || [Salary] < 3"));
            // The function ToPeople turns a name into a person value that can be compared with the
            // user column Owner.
            Assert.Null(Check(config, "ToPeople(\"Admin\") == [Owner]"));
        }

        [Fact]
        public void ABrokenConditionGetsTheParsersError()
        {
            ConditionConfig config = Load(false);

            // Staff has no Price column; the error's message names that column.
            SyntaxError missing = Check(config, "[Price] > 5");
            Assert.IsType<FieldNotFoundException>(missing.Error);
            Assert.Contains("Price", missing.Message);

            // One closing bracket too many, and below a string with no closing quote, both give
            // SymbolNotMatchException.
            Assert.IsType<SymbolNotMatchException>(Check(config, "([Salary] > 5))").Error);
            Assert.IsType<SymbolNotMatchException>(Check(config, "[Title] == \"Dana").Error);
            // A single "=" and an unknown function name are both unknown symbols.
            Assert.IsType<UnknownSymbolException>(Check(config, "[Salary] = 5").Error);
            Assert.IsType<UnknownSymbolException>(Check(config, "Frobnicate([Salary]) > 5").Error);
            // Arithmetic alone parses, but its result is not a boolean.
            Assert.IsType<RootNodeNotReturnBooleanException>(Check(config, "[Salary] + 1").Error);
            // Empty text is refused rather than passed.
            Assert.NotNull(Check(config, string.Empty));
        }

        [Fact]
        public void TheExternalListsColumnsAreTheAdvancedEditorsUnderItsTitle()
        {
            ConditionConfig config = Load(true);
            // External columns are written with the list title in brackets before the column;
            // current columns stay bare.
            Assert.Null(Check(config, "[(Managers).Level] > 2 && [Salary] > 100"));
            // Salary is not a Managers column. Any CalculationException subtype is accepted.
            Assert.IsAssignableFrom<CalculationException>(Check(config, "[(Managers).Salary] > 2").Error);
            // The basic check does not know external columns.
            Assert.NotNull(Check(config, "[(Managers).Level] > 2", basic: true));

            // Without the current list the condition is about the external list's items, its columns also unprefixed.
            ConditionConfig externalOnly = Load(true, needCurrent: false);
            Assert.Null(Check(externalOnly, "[Level] > 2 && [(Managers).Level] < 9"));
            Assert.IsType<FieldNotFoundException>(Check(externalOnly, "[Salary] > 100").Error);
        }

        [Fact]
        public void AnExternalListWhoseTitleHasADotHasTheEditorsColumnsChecked()
        {
            ConditionConfig config = Load(true, externalTitle: "Leads.EU");
            // Takes the advanced editor's own entry for the Level column of Leads.EU, so the title
            // with a dot is checked exactly as the editor writes it.
            string level = config.AdvancedConditionDataSource.SelectMany(group => group).Select(item => item.Value).Single(value => value.EndsWith(".Level]"));
            Assert.Null(Check(config, level + " > 2 && [Salary] > 100"));
            // Written by hand, the dot in the title is preceded by a backslash.
            Assert.Null(Check(config, "[(Leads\\.EU).Level] > 2"));
        }

        [Fact]
        public void TheEditorsOfferTheColumnsTheCheckAccepts()
        {
            ConditionConfig config = Load(true);
            // The data sources are groups of items; only the item values are compared.
            string[] basic = config.BasicConditionDataSource.SelectMany(group => group).Select(item => item.Value).ToArray();
            string[] advanced = config.AdvancedConditionDataSource.SelectMany(group => group).Select(item => item.Value).ToArray();

            Assert.Contains("[Salary]", basic);
            Assert.DoesNotContain("[(Managers).Level]", basic);
            Assert.Contains("[(Managers).Level]", advanced);
            Assert.Contains("[Today]", advanced);
            // Comparing each offered value with itself makes a well-formed boolean, so any value
            // the editor offers but the check refuses fails here.
            foreach (string value in advanced)
            {
                Assert.Null(Check(config, value + " == " + value));
            }
            // With an external list loaded, there is one basic parser and two advanced ones.
            Assert.Equal(1, config.BasicConditionParsers.Count);
            Assert.Equal(2, config.AdvancedConditionParsers.Count);
        }
    }
}
