/*
 * Runs the Advanced Filter AJAX handler in process, with no web server, against a farm file
 * written to the temp folder. The constructor writes and opens the farm, clears
 * GlobalEnvironment's cache and sets the app-domain paths that System.Web needs, and Dispose
 * undoes each of these steps. SaveConfig builds an HttpContext, calls the handler and parses its
 * reply. The single test saves inside the trial and checks the stored setting. It then moves the
 * farm's installation date back and saves again, expecting a refusal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using ElriFen.License;
using ElriFen.License.Management;
using ElriFen.ListManagement.AdvancedFilter.LAYOUTS;
using ElriFen.ListManagement.AdvancedFilter.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>021 Advanced Filter's AJAX handler (AjaxHandler.ashx, command=saveConfig) in a request on a farm that the
    /// test writes: it saves the filter configuration in the product's trial, and refuses with the licence message once
    /// the trial is over.</summary>
    public class AdvancedFilterLicenceTests : IDisposable
    {
        /// <summary>
        /// Identifies the feature whose licence collection the test reads and rewrites in the farm.
        /// </summary>
        private static readonly Guid FeatureId = new Guid("9ab91faa-d349-4747-a565-d240e0763de6");
        private static readonly Guid ListId = Guid.NewGuid();
        /// <summary>
        /// A new file name for each test instance, so that tests never share or overwrite a farm.
        /// </summary>
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "lm-filter-licence-" + Guid.NewGuid().ToString("N") + ".xml");

        public AdvancedFilterLicenceTests()
        {
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + ListId + @"' Title='Projects' Url='Lists/Projects' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields>
            <Field ID='{1d22ea11-1e32-424e-89ab-9fedbadb6ce1}' Name='ID' StaticName='ID' DisplayName='ID' Type='Counter' ReadOnly='TRUE'/>
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Status' StaticName='Status' DisplayName='Status' Type='Choice'><CHOICES><CHOICE>Active</CHOICE><CHOICE>Closed</CHOICE></CHOICES></Field>
          </Fields>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmPath);
            // Cleared after the farm is opened, so that licence data cached for an earlier farm
            // does not carry over into this one.
            GlobalEnvironment.ClearCache();
            // HttpRuntime takes the application's physical and virtual paths from these app-domain
            // values. Outside a hosted application they must be set before an HttpRequest or
            // HttpContext is used.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        public void Dispose()
        {
            // Removes the context that SaveConfig installed, so that no later test sees this
            // request.
            HttpContext.Current = null;
            GlobalEnvironment.ClearCache();
            AppDomain.CurrentDomain.SetData(".appPath", null);
            AppDomain.CurrentDomain.SetData(".appVPath", null);
            File.Delete(farmPath);
        }

        /// <summary>Posts command=saveConfig with a configuration of the Status column to the handler; its JSON answer.</summary>
        private static Dictionary<string, object> SaveConfig()
        {
            string configuration = "{\"Columns\":[{\"InternalName\":\"Status\",\"ColumnType\":\"Choice\",\"CustomName\":\"State\",\"Position\":1}],\"MatchType\":\"Any\",\"RememberFilterPanelStatus\":true}";
            var output = new StringWriter();
            // Every parameter goes in the query string, and List uses the braced B format.
            var request = new HttpRequest("AjaxHandler.ashx", "http://sp.test/_layouts/15/ElriFen.ListManagement.AdvancedFilter/AjaxHandler.ashx",
                "List=" + ListId.ToString("B") + "&command=saveConfig&serializedString=" + HttpUtility.UrlEncode(configuration));
            // Set as HttpContext.Current as well as passed to ProcessRequest, for code that reads
            // the current context.
            HttpContext.Current = new HttpContext(request, new HttpResponse(output));
            try
            {
                ((IHttpHandler)new AjaxHandler()).ProcessRequest(HttpContext.Current);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Ending the response aborts the thread in System.Web; ResetAbort cancels that
                // abort so the test can go on to read the output.
                System.Threading.Thread.ResetAbort();
            }
            // Anything written after the first JSON object is cut off before the reply is parsed.
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(FirstJson(output.ToString()));
        }

        /// <summary>The first JSON object the handler wrote (it ends the response after it).</summary>
        private static string FirstJson(string text)
        {
            // Counts braces and cuts where the depth first returns to zero. For {"a":{"b":1}}
            // followed by other text, the depth goes 1, 2, 1, 0, and the cut falls right after the
            // last brace of the object. With no balanced object, the whole text is returned.
            int depth = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '{') depth++;
                else if (text[i] == '}' && --depth == 0) return text.Substring(0, i + 1);
            }
            return text;
        }

        [Fact]
        public void TheHandlerSavesInTheTrialAndRefusesAfterIt()
        {
            Dictionary<string, object> saved = SaveConfig();
            Assert.Equal(true, saved["success"]);
            var data = (Dictionary<string, object>)saved["data"];
            var choices = (System.Collections.ArrayList)((Dictionary<string, object>)data["choicValues"])["Status"];
            Assert.Equal(new object[] { "Active", "Closed" }, choices.ToArray());

            // Reopened so that the setting the handler wrote is read back from the farm file.
            SPFarm.Open(farmPath);
            using (var site = new SPSite("http://sp.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                FilterSetting setting = SettingHelper.Load(web.Lists[ListId], @"CONTOSO\ann");
                Assert.Equal(MatchTypes.Any, setting.Configuration.MatchType);
                Assert.Equal("State", setting.Configuration.Columns[0].CustomName);
            }

            // The trial is over: the installation date the licence engine keeps with the farm is 31 days back.
            FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(FeatureId);
            farmData.ProductInstallationDate = DateTime.Today.AddDays(-31);
            // Written back to the farm; the cache is then cleared so that the next request reads
            // the moved date.
            farmData.SaveToFarm();
            GlobalEnvironment.ClearCache();

            Dictionary<string, object> refused = SaveConfig();
            // The refusal uses the capitalised keys Success and Message, unlike the success key of
            // a saved reply, and these dictionary lookups are case-sensitive.
            Assert.Equal(false, refused["Success"]);
            Assert.Equal(ElriFen.ListManagement.Core.License.LicenseManager.InvalidMessage, refused["Message"]);
            // Keeps the equality above from passing with two empty messages.
            Assert.False(string.IsNullOrEmpty((string)refused["Message"]));
        }
    }
}
