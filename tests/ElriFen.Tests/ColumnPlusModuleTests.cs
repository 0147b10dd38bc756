// Column Plus (011): its HTTP module, registered in the SharePoint web root's web.config, rewrites the replies of
// _vti_bin/Lists.asmx for Office clients (a discussion column is given to them as a Note column) and leaves them
// alone for browsers. The requests go through the host program, on a farm that the test writes. The web application
// features of Cross-Site Lookup (013) and Cascaded Lookup (010), which the host activates, record the module's entry
// as web.config modifications of the web application.
using System;
using System.Linq;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Runs two checks against a host started on a farm that Farm writes. The first sends one
    /// Lists.asmx GetList request for the Topics list under each user agent: the Excel agent must
    /// get a rewritten reply and the Browser agent an unchanged one. The second reads the farm
    /// document after the host has started and checks the module's web.config entries recorded
    /// there. GetList builds the SOAP request and varies only the user agent. Dispose stops the
    /// host.
    /// </summary>
    public class ColumnPlusModuleTests : IDisposable
    {
        /// <summary>
        /// The Talk column's field type. The browser reply keeps it, while the Excel reply must not
        /// contain it anywhere.
        /// </summary>
        const string DiscussionType = "Rentanor.SharePoint.DiscussionColumn.DiscussionColumn";
        const string Excel = "Microsoft Office Excel 2010 (14.0.4760) Windows NT 6.1";
        const string Browser = "Mozilla/5.0 (Windows NT 6.1) Firefox/40.0";

        readonly RunningHost host = new RunningHost(Farm);

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void ListsReplyRewrittenForExcelAndLeftAloneForBrowser()
        {
            // Talk survives as a Note column while Title stays Text, so only the discussion column
            // is retyped.
            string forExcel = GetList(Excel);
            Assert.Contains("Name=\"Talk\"", forExcel);
            Assert.Contains("Type=\"Note\"", forExcel);
            Assert.DoesNotContain(DiscussionType, forExcel);
            Assert.Contains("Type=\"Text\"", forExcel);

            // The same request with the browser agent must come back with Talk still carrying its
            // own type.
            string forBrowser = GetList(Browser);
            Assert.Contains("Name=\"Talk\"", forBrowser);
            Assert.Contains("Type=\"" + DiscussionType + "\"", forBrowser);
            Assert.DoesNotContain("Type=\"Note\"", forBrowser);
        }

        [Fact]
        public void LookupFeaturesRecordTheModuleAsWebConfigModifications()
        {
            // Read from the farm file after the host has started. Farm writes no
            // WebConfigModification, so every one found here was added since then.
            var modifications = System.Xml.Linq.XDocument.Load(host.FarmPath).Descendants("WebConfigModification").ToList();
            // Sorting makes the check hold whichever feature recorded its entry first. There must
            // be exactly these two owners and no more.
            Assert.Equal(new[] { "ElriFen.CascadedLookupDataAdapter", "ElriFen.CrossSiteLookupDataAdapter" },
                modifications.Select(m => (string)m.Attribute("Owner")).OrderBy(o => o).ToArray());
            // Both entries must target the modules section and register the same module type.
            Assert.All(modifications, m =>
            {
                Assert.Equal("configuration/system.webServer/modules", (string)m.Attribute("Path"));
                Assert.Contains("type='ElriFen.ColumnPlus.ColumnPlusModule", (string)m.Attribute("Value"));
            });
        }

        string GetList(string userAgent)
        {
            // Sends a SOAP 1.1 GetList call for Topics. The callback sets the user agent and the
            // SOAPAction header on the request.
            return host.Post("_vti_bin/Lists.asmx", "text/xml; charset=utf-8",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">"
                + "<soap:Body><GetList xmlns=\"http://schemas.microsoft.com/sharepoint/soap/\"><listName>Topics</listName></GetList></soap:Body></soap:Envelope>",
                request =>
                {
                    request.UserAgent = userAgent;
                    request.Headers["SOAPAction"] = "http://schemas.microsoft.com/sharepoint/soap/GetList";
                });
        }

        static string Farm(string url)
        {
            // Uses fresh GUIDs on every run, so the test reaches the list by its title. One web
            // application feature has a definition and an activation time; the other two are
            // listed by ID alone. Talk is given DiscussionType.
            return @"<?xml version=""1.0"" encoding=""utf-8""?>
<Farm Id=""" + Guid.NewGuid() + @""" DefaultUser=""ELRIFEN\administrator"">
  <FeatureDefinitions>
    <FeatureDefinition Id=""fb6a7b6e-44bf-4601-99f7-f2061bf256c0"" Name=""DiscussionDataAdapter"" Title=""Discussion data adapter"" Scope=""WebApplication"" Version=""1.0.0.0"" />
  </FeatureDefinitions>
  <WebApplication Id=""" + Guid.NewGuid() + @""" Name=""SharePoint"" Url=""" + url + @""">
    <Features>
      <Feature Id=""fb6a7b6e-44bf-4601-99f7-f2061bf256c0"" Version=""1.0.0.0"" TimeActivated=""2020-01-01T00:00:00Z"" />
      <Feature Id=""ddc089d2-d54f-4516-97bc-a3de5c6e7589"" Version=""1.0.0.0"" />
      <Feature Id=""97175b88-6fec-4c82-9046-d58575c38f02"" Version=""1.0.0.0"" />
    </Features>
    <Site Id=""" + Guid.NewGuid() + @""" Url=""/"" Owner=""ELRIFEN\administrator"">
      <Web Id=""" + Guid.NewGuid() + @""" Url=""/"" Title=""Root"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
        <List Id=""" + Guid.NewGuid() + @""" Title=""Topics"" Url=""Lists/Topics"" BaseTemplate=""100"" BaseType=""0"" NextId=""1"">
          <Fields>
            <Field ID=""{fa564e0f-0c70-4ab9-b863-0177e6ddd247}"" Name=""Title"" StaticName=""Title"" DisplayName=""Title"" Type=""Text"" />
            <Field ID=""{" + Guid.NewGuid() + @"}"" Name=""Talk"" StaticName=""Talk"" DisplayName=""Talk"" Type=""" + DiscussionType + @""" />
          </Fields>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }
    }
}
