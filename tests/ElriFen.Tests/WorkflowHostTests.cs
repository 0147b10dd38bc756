using System;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>030 through the host, on a farm that the test writes with Workflow Boost's feature listed on the site
    /// collection: the host activates it, the list settings page links to the list's workflow settings, and those
    /// open the designer.</summary>
    public class WorkflowHostTests : IDisposable
    {
        private const string ListId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f00d0a1";
        private readonly RunningHost host = new RunningHost(Farm);

        private static string Farm(string url)
        {
            return @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='de0cac6f-747c-4e93-9d62-befc8a1aabb2' Version='1.4.1008.0'/></Features>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + ListId + @"' Title='Orders' Url='Lists/Orders' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields>
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
          </Fields>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void TheListSettingsLinkToTheListsWorkflowsWhoseNewLinkOpensTheDesigner()
        {
            string listSettings = host.Get("_layouts/listedit.aspx?List={" + ListId + "}");
            string link = "/_layouts/ElriFen.Workflow/WorkflowSettings.aspx?ListID={" + ListId + "}";
            Assert.Contains(link.Replace("&", "&amp;"), listSettings);

            string settings = host.Get(link);
            string designer = System.Text.RegularExpressions.Regex.Match(settings, "<a id=\"CreateWorkflowHyperLink\" href=\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains("/_layouts/ElriFen.Workflow/WorkflowDesigner.aspx?ListID={" + ListId + "}", designer);

            string page = host.Get(designer.Substring(designer.IndexOf("/_layouts", StringComparison.Ordinal)).Replace("&amp;", "&"));
            Assert.Contains("activityType='SendEmail'", page);
            Assert.Contains("var isNew=true", page);
        }
    }
}
