// Cascaded Lookup (010): a lookup column whose choices follow the value of a parent column on the same form. The
// column names its source list and the pair (source list's column, parent column); the form's script sends the
// parent's value to the lookup handler (_layouts/15/ElriFen.CascadedLookup/LookupHander.ashx), which answers with
// the source items whose column holds that value. The farm is written by the test and opened with SPFarm.Open.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Checks the cascaded lookup handler end to end on a farm with a Cities source list and an
    /// Addresses list whose City column follows the Addresses Country choice. ChildQuery reads the
    /// City field's settings back from the opened farm to build the handler query, each test
    /// appends a country, and Reply parses the handler's JSON answer. The constructor points
    /// SHAREPOINT_SETUP_PATH at the repository's hive and then opens the farm. Dispose restores the
    /// variable and stops the host.
    /// </summary>
    public class CascadedLookupTests : IDisposable
    {
        /// <summary>
        /// Fixed IDs that Farm writes into the farm document and ChildQuery checks or looks up
        /// again. CityCountryId is the Cities column matched against the parent value, and
        /// AddressCountryId is the parent column on Addresses.
        /// </summary>
        const string SiteId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f002003";
        const string WebId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f002004";
        const string CitiesId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0020a1";
        const string AddressesId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0020a2";
        const string CityCountryId = "0b0b0b0b-0000-4000-8000-000000002001";
        const string AddressCountryId = "0b0b0b0b-0000-4000-8000-000000002002";

        /// <summary>
        /// Built from Farm, whose argument becomes the web application's Url in the farm document.
        /// </summary>
        readonly RunningHost host = new RunningHost(Farm);
        /// <summary>
        /// Holds the variable's value from before this test, or null when it was unset. Dispose
        /// puts it back, and passing null there removes the variable.
        /// </summary>
        readonly string setupPath;

        public CascadedLookupTests()
        {
            setupPath = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", Path.Combine(RunningHost.RepositoryRoot, "sites", "hive"));
            // Runs only after the setup path variable has been changed, so the farm opens with the
            // repository's hive already set.
            SPFarm.Open(host.FarmPath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", setupPath);
            host.Dispose();
        }

        [Fact]
        public void ChildOffersTheItemsOfTheParentValue()
        {
            string query = ChildQuery();
            // Each choice is an item's title followed by its ID, all joined by '|'. France matches
            // items 1 and 2, and Germany matches only item 3.
            Assert.Equal("Paris|1|Lyon|2", Choices(query + "=France"));
            Assert.Equal("Berlin|3", Choices(query + "=Germany"));
        }

        [Fact]
        public void NoMatchOffersNothingOrEverythingWhenTheColumnSaysSo()
        {
            string query = ChildQuery();
            // Spain is a Country choice that no Cities item holds, so by default the handler
            // offers nothing.
            Assert.Equal("", Choices(query + "=Spain"));
            // With ShowAllItemNoMatch=TRUE the same miss sets ShowAllItem, and all three items are
            // offered in ID order.
            var reply = Reply(query + "=Spain&ShowAllItemNoMatch=TRUE");
            Assert.True((bool)reply["ShowAllItem"]);
            Assert.Equal("Paris|1|Lyon|2|Berlin|3", reply["Result"]);
        }

        /// <summary>The handler's query as the child column's form script builds it, up to the parent's value.</summary>
        string ChildQuery()
        {
            // Both using blocks dispose the site and web once the query string is built; the
            // string keeps only IDs and names.
            using (var site = new SPSite(host.Url))
            using (SPWeb web = site.OpenWeb())
            {
                SPList addresses = web.Lists[new Guid(AddressesId)];
                var city = Assert.IsType<CascadedLookup.CascadedLookup>(addresses.Fields.GetFieldByInternalName("City"));
                // The City field must link exactly one pair. Second is the parent column's ID on
                // Addresses, and First is the matched column's ID on the source list.
                Pair link = Assert.Single(city.FilterParentFields);
                Assert.Equal(new Guid(AddressCountryId), (Guid)link.Second);
                SPList cities = city.SourceList;
                // Turns First into the source column's internal name, Country here, which the
                // handler receives inside FilterFields[...].
                string linkField = cities.Fields[(Guid)link.First].InternalName;
                // Gives, for example,
                // SiteId=(site)&WebId=(web)&ListId=(Cities)&LookupField=Title&FilterFields[Country],
                // so a test only has to append =France.
                return "SiteId=" + site.ID + "&WebId=" + city.LookupWebId + "&ListId=" + cities.ID + "&LookupField=" + city.LookupField
                    + "&FilterFields[" + linkField + "]";
            }
        }

        string Choices(string query)
        {
            var reply = Reply(query);
            // Fails if the handler fell back to offering every item, so an empty Result can only
            // mean no match.
            Assert.False((bool)reply["ShowAllItem"]);
            return (string)reply["Result"];
        }

        /// <summary>The handler's JSON reply: whether every item is offered as no item matched, and the choices.</summary>
        System.Collections.Generic.Dictionary<string, object> Reply(string query)
        {
            string reply = host.Get("_layouts/15/ElriFen.CascadedLookup/LookupHander.ashx?" + query);
            // Accepts only this exact shape, with the keys in this order and a Result holding no
            // quote. Anything else fails the test, with the raw reply as its message.
            Match json = Regex.Match(reply, "^\\{\"ShowAllItem\":(true|false),\"Result\":\"([^\"]*)\"\\}$");
            Assert.True(json.Success, reply);
            // Group 1 becomes a bool, and group 2 is kept as the choices string unchanged.
            return new System.Collections.Generic.Dictionary<string, object> { { "ShowAllItem", json.Groups[1].Value == "true" }, { "Result", json.Groups[2].Value } };
        }

        static string Farm(string url)
        {
            // Cities holds three items whose Country values drive the choices. Addresses has no
            // items, only a Country choice column (Spain has no city) and the City column. City
            // points at Cities by List and WebId, shows Title, and names the two Country columns
            // in ParentFieldId and LinkFieldId.
            return @"<?xml version=""1.0"" encoding=""utf-8""?>
<Farm Id=""6f2c1a0e-1d4b-4c55-9a0e-3b1e2f002001"" DefaultUser=""ELRIFEN\administrator"">
  <WebApplication Id=""6f2c1a0e-1d4b-4c55-9a0e-3b1e2f002002"" Name=""SharePoint"" Url=""" + url + @""">
    <Site Id=""" + SiteId + @""" Url=""/"" Owner=""ELRIFEN\administrator"">
      <Web Id=""" + WebId + @""" Url=""/"" Title=""Root"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
        <List Id=""" + CitiesId + @""" Title=""Cities"" Url=""Lists/Cities"" BaseTemplate=""100"" BaseType=""0"" NextId=""4"">
          <Fields>
            <Field ID=""{fa564e0f-0c70-4ab9-b863-0177e6ddd247}"" Name=""Title"" StaticName=""Title"" DisplayName=""Title"" Type=""Text"" />
            <Field ID=""{" + CityCountryId + @"}"" Name=""Country"" StaticName=""Country"" DisplayName=""Country"" Type=""Text"" />
          </Fields>
          <Items>
            <Item ID=""1""><Value Name=""Title"">Paris</Value><Value Name=""Country"">France</Value></Item>
            <Item ID=""2""><Value Name=""Title"">Lyon</Value><Value Name=""Country"">France</Value></Item>
            <Item ID=""3""><Value Name=""Title"">Berlin</Value><Value Name=""Country"">Germany</Value></Item>
          </Items>
        </List>
        <List Id=""" + AddressesId + @""" Title=""Addresses"" Url=""Lists/Addresses"" BaseTemplate=""100"" BaseType=""0"" NextId=""1"">
          <Fields>
            <Field ID=""{fa564e0f-0c70-4ab9-b863-0177e6ddd247}"" Name=""Title"" StaticName=""Title"" DisplayName=""Title"" Type=""Text"" />
            <Field ID=""{" + AddressCountryId + @"}"" Name=""Country"" StaticName=""Country"" DisplayName=""Country"" Type=""Choice""><CHOICES><CHOICE>France</CHOICE><CHOICE>Germany</CHOICE><CHOICE>Spain</CHOICE></CHOICES></Field>
            <Field ID=""{0b0b0b0b-0000-4000-8000-000000002003}"" Name=""City"" StaticName=""City"" DisplayName=""City"" Type=""Rentanor.SharePoint.LookupPro.CascadedLookup"" List=""{" + CitiesId + @"}"" WebId=""" + WebId + @""" ShowField=""Title"" ParentFieldId=""" + AddressCountryId + @""" LinkFieldId=""" + CityCountryId + @""" />
          </Fields>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }
    }
}
