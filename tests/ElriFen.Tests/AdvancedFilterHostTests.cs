/*
 * Serves the advanced filter's configuration page and its AJAX handler from a RunningHost whose
 * farm XML Farm builds around the URL the host hands it. The first test reads the page, posts a
 * saveConfig command carrying a JSON configuration, and checks the JSON reply. It then checks the
 * property the host wrote back into the farm file, and reads the page again to see the saved
 * choices applied. The second test starts a host of its own on a farm whose list already holds a
 * per-user setting with filter values only, and checks that the page still renders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using ElriFen.Core.Collection;
using ElriFen.Core.Xml;
using ElriFen.ListManagement.AdvancedFilter.Model;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>021 Advanced Filter's settings page and AJAX handler through the host, on a list of a farm that the test
    /// writes (in the product's trial): the page offers the list's columns and the match rules; the handler saves the
    /// configuration in the list's root folder, and the page shows it back.</summary>
    public class AdvancedFilterHostTests : IDisposable
    {
        /// <summary>
        /// Fixed so the same id can be put into the farm XML and into the List query string of
        /// every request.
        /// </summary>
        private const string ListId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f00f1a1";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a host and a farm of its
        /// own; the host passes its URL to Farm, which puts it on the web application.
        /// </summary>
        private readonly RunningHost host = new RunningHost(Farm);

        /// <summary>
        /// Farm, web application, site, web and Status field get new GUIDs on each call; only the
        /// list id, the Title field id and the feature id stay fixed.
        /// </summary>
        private static string Farm(string url)
        {
            // Status is a Choice column with two choices, which the handler's reply is expected to
            // echo; the only site user is a site admin and also the farm's default user.
            return @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='1b98839b-b192-46c6-acbe-3b145e9c128b' Version='1.0.0.0'/></Features>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + ListId + @"' Title='Projects' Url='Lists/Projects' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields>
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Status' StaticName='Status' DisplayName='Status' Type='Choice'><CHOICES><CHOICE>Active</CHOICE><CHOICE>Closed</CHOICE></CHOICES></Field>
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
        public void TheSettingsPageOffersTheColumnsAndTheHandlerSavesTheConfiguration()
        {
            // With nothing saved, the page lists each column with its internal name and type as
            // data attributes, and its Configuration script variable is an empty object.
            string page = host.Get("_layouts/15/ElriFen.ListManagement.AdvancedFilter/ConfigurationPage.aspx?List=" + ListId);
            Assert.Contains("data-internalname=\"Status\" data-columntype=\"Choice\"", page);
            Assert.Contains("<option value=\"Any\">Match any of the rules (or)</option>", page);
            Assert.Contains("ElriFen.ListManagement.AdvancedFilter.Configuration= {};", page);

            // One column (Status, shown as "State" at position 1), the Any match type and the
            // panel-status flag, as the handler's saveConfig command takes them.
            string configuration = "{\"Columns\":[{\"InternalName\":\"Status\",\"ColumnType\":\"Choice\",\"CustomName\":\"State\",\"Position\":1}],\"MatchType\":\"Any\",\"RememberFilterPanelStatus\":true}";
            string reply = host.Post("_layouts/15/ElriFen.ListManagement.AdvancedFilter/AjaxHandler.ashx?List=" + ListId,
                "application/x-www-form-urlencoded", "command=saveConfig&serializedString=" + HttpUtility.UrlEncode(configuration), request => { });
            var saved = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reply);
            Assert.Equal(true, saved["success"]);
            // JavaScriptSerializer turns JSON objects into Dictionary<string, object> and arrays
            // into ArrayList; choicValues maps each Choice column's internal name to its choices,
            // here the two of Status in their defined order.
            var choices = (System.Collections.ArrayList)((Dictionary<string, object>)((Dictionary<string, object>)saved["data"])["choicValues"])["Status"];
            Assert.Equal(new object[] { "Active", "Closed" }, choices.ToArray());

            // Kept in the list's root folder properties, per user.
            XElement list = XDocument.Load(host.FarmPath).Descendants("List").Single();
            // Read from the farm file the host wrote back; Single fails if the setting key is
            // stored zero times or more than once on the list, and the stored value must contain
            // the posting user's login.
            string stored = list.Descendants("Property").Where(p => (string)p.Attribute("Key") == "SPB_Classifier_AdvancedFilter_Setting")
                .Select(p => (string)p.Attribute("Value")).Single();
            Assert.Contains(@"CONTOSO\ann", stored);

            // Requesting the same page again shows the saved match type selected and embeds the
            // saved configuration's JSON.
            page = host.Get("_layouts/15/ElriFen.ListManagement.AdvancedFilter/ConfigurationPage.aspx?List=" + ListId);
            Assert.Contains("<option selected=\"selected\" value=\"Any\">", page);
            Assert.Contains("\"CustomName\":\"State\"", page);
        }

        [Fact]
        public void TheSettingsPageOpensWhereOnlyFilterValuesWereSaved()
        {
            // A stored setting that holds filter values and no configuration (the filter panel's reset saves one where none was kept).
            var setting = new FilterSetting();
            // A filter value for Status, with no column configuration, under the user's login as
            // the key.
            setting.Values["Status"] = new Operand { Operator = Operator.Equal, Values = new List<string> { "Active" } };
            var data = new SerializableDictionary<string, FilterSetting>();
            data[@"CONTOSO\ann"] = setting;
            // The serialized dictionary becomes the Value attribute of a Properties/Property
            // element, in the form in which the first test finds the saved setting.
            string property = new XElement("Properties", new XElement("Property", new XAttribute("Key", "SPB_Classifier_AdvancedFilter_Setting"),
                new XAttribute("Value", XmlSerializerT.Serialize(data)))).ToString();
            // The farm string holds "<Fields>" once, so the Properties element lands inside the
            // List element, just before its fields.
            using (var stored = new RunningHost(url => Farm(url).Replace("<Fields>", property + "<Fields>")))
            {
                // The page must fall back to the list's columns and to no selected match type
                // instead of failing on a setting that has no configuration.
                string page = stored.Get("_layouts/15/ElriFen.ListManagement.AdvancedFilter/ConfigurationPage.aspx?List=" + ListId);
                Assert.Contains("data-internalname=\"Status\" data-columntype=\"Choice\"", page);
                Assert.Contains("<option value=\"Any\">Match any of the rules (or)</option>", page);
            }
        }
    }
}
