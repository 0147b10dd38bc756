// Cross-Site Lookup (013) and Cascaded Lookup (010) on SharePoint's own pages, through the host: a column created on
// FldNew.aspx with the Cross-Site Lookup editor, a cascaded column's filter set on FldEdit.aspx with its editor, a
// value chosen on a list's EditForm.aspx with the column's field control, a cascaded column's parent box found on
// NewForm.aspx by SharePoint's client id, a column deleted on FldEdit.aspx, and 013's Site Actions entry on the list
// pages of the site collection where its feature is active. Forms are posted as a browser posts them, with the values
// the editors' scripts would put in from the product's own services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Each test gets a new instance and so its own host over the farm that Farm describes. Pages
    /// are fetched and posted through the host, and the results are read back from the farm file at
    /// host.FarmPath or, in one test, through the object model.
    /// </summary>
    public class LookupColumnPagesTests : IDisposable
    {
        /// <summary>
        /// Fixed ids that Farm writes into the farm, so pages can be addressed and saved columns
        /// found without looking anything up.
        /// </summary>
        const string RootWebId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f004004";
        const string ProductsId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040a1";
        const string CitiesId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040a2";
        const string AddressesId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040a3";
        const string OrdersId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040a4";
        /// <summary>
        /// CityCountryId is the Country text column of Cities and AddressCountryId the Country
        /// choice column of Addresses; the cascaded City column filters one by the other.
        /// </summary>
        const string CityCountryId = "0b0b0b0b-0000-4000-8000-000000004001";
        const string AddressCountryId = "0b0b0b0b-0000-4000-8000-000000004002";
        /// <summary>
        /// The field type name, used both as the FldNew.aspx FieldTypeParam and as the Type of the
        /// Orders column in the farm.
        /// </summary>
        const string CrossSiteType = "Rentanor.SharePoint.LookupPro.CrossSiteLookup";

        /// <summary>
        /// The host is given Farm, which turns the web application's url into the farm XML.
        /// </summary>
        readonly RunningHost host = new RunningHost(Farm);
        /// <summary>
        /// Read before the cascaded test overwrites the variable, so Dispose can put it back; a
        /// null here removes the variable again.
        /// </summary>
        readonly string setupPath = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", setupPath);
            host.Dispose();
        }

        [Fact]
        public void CrossSiteLookupColumnCreatedOnFldNewWithItsEditor()
        {
            // FieldTypeParam picks the Cross-Site Lookup editor, and the column is made on Orders
            // in the /team web.
            string page = "team/_layouts/FldNew.aspx?List=" + OrdersId + "&FieldTypeParam=" + CrossSiteType;
            string form = host.Get(page);
            Dictionary<string, string> fields = FormFields(form);
            // The type list arrives with the Cross-Site Lookup type selected, and the root web is
            // among the webs the editor offers.
            Assert.Equal(CrossSiteType, fields[Name(form, "FieldTypes")]);
            Assert.Contains("<option value=\"" + RootWebId + "\">Root (/)</option>", form);

            // The editor's script, once the root web and its Products list are chosen, shows that list's columns.
            string reply = host.Get("team/_layouts/ElriFen.CrossSiteLookup/SPBListInfoService.ashx?action=fields&webId=" + RootWebId + "&listId=" + ProductsId);
            string additional = Regex.Unescape(Regex.Match(reply, "\"Second\":\"(.*)\"\\}$").Groups[1].Value);
            // The block's old inputs are dropped because the script replaces the block with the
            // chosen list's columns; ToList copies the keys so removing entries does not break the
            // enumeration.
            foreach (string key in fields.Keys.Where(k => k.StartsWith("AdditiionalFieldsList$")).ToList())
                fields.Remove(key);
            foreach (var field in FormFields(additional))
                fields[field.Key] = field.Value;
            // Ticking Kind asks for Kind to be added as an extra column beside the lookup.
            fields["AdditiionalFieldsList$Kind_spbFieldCheck"] = "on";
            fields[Name(form, "DisplayName")] = "Product";
            // The three drop-downs get the values the script fills once the web and list are
            // chosen: the root web, Products and its Title column.
            fields[Name(form, "DropDownListSPWebs")] = RootWebId;
            fields[Name(form, "DropDownListSourceList")] = ProductsId;
            fields[Name(form, "DropDownListLookupField")] = "Title";
            fields[Name(form, "RemoveDuplicateItemsCheckBox")] = "on";
            fields[Name(form, "BtnOK")] = "OK";
            // Post turns automatic redirects off, so its result is the redirect target, the
            // settings page of Orders.
            Assert.EndsWith("/team/_layouts/listedit.aspx?List={" + OrdersId + "}", Post(page, fields));

            // The farm file is reloaded after the post, and only the fields of the Orders list are
            // searched.
            List<XElement> columns = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == OrdersId).Descendants("Field").ToList();
            XElement product = columns.Single(f => (string)f.Attribute("DisplayName") == "Product");
            Assert.Equal(CrossSiteType, (string)product.Attribute("Type"));
            Assert.Equal(RootWebId, (string)product.Attribute("WebId"));
            Assert.Equal("{" + ProductsId + "}", (string)product.Attribute("List"));
            Assert.Equal("Title", (string)product.Attribute("ShowField"));
            // Customization holds the editor's options as name;value pairs; here
            // RemoveDuplicateItems comes from the checkbox.
            Assert.Contains("RemoveDuplicateItems;TRUE", (string)product.Attribute("Customization"));
            // The extra column points back at the lookup through FieldRef, which holds the
            // lookup's ID without braces; Single fails if Kind was added twice or not at all.
            XElement kind = columns.Single(f => (string)f.Attribute("FieldRef") == ((string)product.Attribute("ID")).Trim('{', '}'));
            Assert.Equal("Kind", (string)kind.Attribute("ShowField"));
            Assert.Equal("TRUE", (string)kind.Attribute("ReadOnly"));
        }

        [Fact]
        public void CascadedLookupFilterSetOnFldEditWithItsEditor()
        {
            // City on Addresses is already a cascaded column in the farm, with one filter pair in
            // its Customization.
            string page = "_layouts/FldEdit.aspx?List=" + AddressesId + "&Field=City";
            string form = host.Get(page);
            Dictionary<string, string> fields = FormFields(form);
            Assert.Equal("City", fields[Name(form, "DisplayName")]);

            // The editor's script offers the source list's columns and this list's columns for each filter row.
            string offer = Regex.Match(form, "spbFilterInfo = (\\{.*?\\});").Groups[1].Value;
            // Before CurrentListParentFields come the source list's columns (the Country of
            // Cities) and after it this list's own; each is a First/Second pair of title and id.
            Assert.Contains("{\"First\":\"Country\",\"Second\":\"" + CityCountryId + "\"}", offer.Substring(0, offer.IndexOf("CurrentListParentFields")));
            Assert.Contains("{\"First\":\"Country\",\"Second\":\"" + AddressCountryId + "\"}", offer.Substring(offer.IndexOf("CurrentListParentFields")));
            // Filter row 0 ties the source column to this list's column by id, as the row's two
            // drop-downs would post them.
            fields["spbFilterField0"] = CityCountryId;
            fields["spbParentField0"] = AddressCountryId;
            fields[Name(form, "ShowEmptyValueWhenNoMatchCbx")] = "on";
            fields[Name(form, "BtnOK")] = "OK";
            Assert.EndsWith("/_layouts/listedit.aspx?List={" + AddressesId + "}", Post(page, fields));

            // Points the in-process object model at the repository's sites/hive folder before the
            // farm is opened; Dispose restores the old value.
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", System.IO.Path.Combine(RunningHost.RepositoryRoot, "sites", "hive"));
            // Opening the file the host wrote lets the saved field be read as its typed class
            // rather than as XML.
            SPFarm.Open(host.FarmPath);
            using (var site = new SPSite(host.Url))
            using (SPWeb web = site.OpenWeb())
            {
                // IsType fails unless the field comes back as CascadedLookup, so that its
                // FilterParentFields and flags can be read.
                var city = Assert.IsType<CascadedLookup.CascadedLookup>(web.Lists[new Guid(AddressesId)].Fields.GetFieldByInternalName("City"));
                // First is the source list's column and Second this list's; both come back as
                // Guids.
                Pair filter = Assert.Single(city.FilterParentFields);
                Assert.Equal(new Guid(CityCountryId), (Guid)filter.First);
                Assert.Equal(new Guid(AddressCountryId), (Guid)filter.Second);
                Assert.True(city.ShowEmptyWhenNoItemsMatch);
                Assert.Equal(new Guid(CitiesId), city.SourceList.ID);
            }
        }

        [Fact]
        public void CascadedColumnOnNewFormFindsItsParentsBoxBySharePointsId()
        {
            string form = host.Get("Lists/Addresses/NewForm.aspx");
            // The form's script data names the id of the field control for Country, and the
            // capture is that id.
            string parent = Regex.Match(form, "\"FieldInternalName\":\"Country\",\"FieldType\":\"choice\",\"FieldControlId\":\"([^\"]+)\"").Groups[1].Value;
            // SharePoint's client id for the choice box is the internal name, then the field's id,
            // then a trailing underscore.
            Assert.Equal("Country_" + AddressCountryId + "_", parent);
            // The form script narrows the choices when the box whose id starts so changes.
            Assert.Matches("<input[^>]*name=\"[^\"]*CompositeField_Country\\$[^\"]*\" id=\"" + Regex.Escape(parent), form);
        }

        [Fact]
        public void CrossSiteLookupColumnDeletedOnFldEdit()
        {
            string page = "team/_layouts/FldEdit.aspx?List=" + OrdersId + "&Field=OrderedProduct";
            string form = host.Get(page);
            Dictionary<string, string> fields = FormFields(form);
            // The delete button runs this confirmation in the browser; the post below is what
            // follows once it is accepted.
            Assert.Contains("if (!DeleteFieldConfirmation(0)) return false;", form);
            fields[Name(form, "BtnDelete")] = "Delete";
            Post(page, fields);
            // The check covers every Field in the farm, so no copy of the column may remain in any
            // list.
            Assert.DoesNotContain(XDocument.Load(host.FarmPath).Descendants("Field"), f => (string)f.Attribute("Name") == "OrderedProduct");
        }

        [Fact]
        public void CrossSiteLookupsExtraColumnIsKeptWhenSavedAgainOnFldEdit()
        {
            // Both saves must return the same Kind column id; a second save that made a new column
            // would also make the Single in SaveOrderedProductWithKind fail.
            string kind = SaveOrderedProductWithKind();
            Assert.Equal(kind, SaveOrderedProductWithKind());
        }

        /// <summary>Saves the Ordered product column on FldEdit.aspx with Kind chosen as an extra column; the id of that column.</summary>
        string SaveOrderedProductWithKind()
        {
            string page = "team/_layouts/FldEdit.aspx?List=" + OrdersId + "&Field=OrderedProduct";
            string form = host.Get(page);
            Dictionary<string, string> fields = FormFields(form);
            // Only the Kind box and the OK button are changed, and every other value is posted as
            // the page rendered it.
            fields["AdditiionalFieldsList$Kind_spbFieldCheck"] = "on";
            fields[Name(form, "BtnOK")] = "OK";
            Post(page, fields);
            // Single throws when no field, or more than one, shows Kind, so a duplicated extra
            // column fails here.
            return (string)XDocument.Load(host.FarmPath).Descendants("Field").Single(f => (string)f.Attribute("ShowField") == "Kind").Attribute("ID");
        }

        [Fact]
        public void CrossSiteLookupValueChosenOnEditFormIsSavedOnTheItem()
        {
            // Item 1 of Orders starts with no OrderedProduct value.
            string page = "team/Lists/Orders/EditForm.aspx?ID=1";
            string form = host.Get(page);
            Dictionary<string, string> fields = FormFields(form);
            // The picker's handler returns its choices as one string of title|id pairs, here the
            // two items of Products.
            string choices = host.Get("team/_layouts/ElriFen.CrossSiteLookup/LookupHander.ashx?SiteId=" + SiteId + "&WebId=" + RootWebId + "&ListId=" + ProductsId + "&LookupField=Title");
            Assert.Equal("Apple|1|Pear|2", choices);

            // The field control's script keeps the chosen item's id in its hidden input.
            fields[Name(form, "SPBDropdown$ctl00")] = "2";
            fields[Name(form, "SaveItem")] = "Save";
            Assert.EndsWith("/team/Lists/Orders/AllItems.aspx", Post(page, fields));

            // First is item 1 here, the item that was edited.
            XElement order = XDocument.Load(host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == OrdersId).Descendants("Item").First();
            // A lookup value is stored as id;#title, so choosing 2 stores "2;#Pear".
            Assert.Equal("2;#Pear", order.Elements("Value").Single(v => (string)v.Attribute("Name") == "OrderedProduct").Value);
            // Tags are replaced by spaces so that the label and the value, which sit in separate
            // cells, can be matched across whitespace.
            string shown = Regex.Replace(host.Get("team/Lists/Orders/DispForm.aspx?ID=1"), "<[^>]+>", " ");
            Assert.Matches("Ordered product\\s+Pear", shown);
        }

        [Fact]
        public void LookupValuesShownOnEditFormAreKeptWhenAnotherColumnIsSaved()
        {
            // Each case gives the list's path, an item id, the lookup column and the value the
            // farm already stores: a cross-site column on Orders and a cascaded one on Addresses.
            foreach (string[] value in new[] { new[] { "team/Lists/Orders", "2", "OrderedProduct", "1;#Apple" }, new[] { "Lists/Addresses", "1", "City", "1;#Lyon" } })
            {
                string page = value[0] + "/EditForm.aspx?ID=" + value[1];
                string form = host.Get(page);
                Dictionary<string, string> fields = FormFields(form);
                // The picker's hidden input carries the stored item id, and both stored values
                // start with id 1.
                Assert.Equal("1", fields[Name(form, "CompositeField_" + value[2] + "$ctl00$FormField$ctl00$ctl00$SPBDropdown$ctl00")]);
                // Substring(3) drops the "1;#" prefix, which works because the id is a single
                // digit: "1;#Apple" gives "Apple", the text the input shows.
                Assert.Equal(value[3].Substring(3), fields[Name(form, "CompositeField_" + value[2] + "$ctl00$FormField$ctl00$ctl00$SPBDropdown$DropDownInput")]);

                // Only Title is changed, so the lookup is posted exactly as the form rendered it.
                fields[Name(form, "CompositeField_Title$ctl00$FormField$ctl00$TextField")] = value[2] + " renamed";
                fields[Name(form, "SaveItem")] = "Save";
                Post(page, fields);
                // The item is found by its new title, which no other item carries.
                XElement item = XDocument.Load(host.FarmPath).Descendants("Item").Single(i => i.Elements("Value").Any(v => v.Value == value[2] + " renamed"));
                Assert.Equal(value[3], item.Elements("Value").Single(v => (string)v.Attribute("Name") == value[2]).Value);
            }
        }

        [Fact]
        public void SourceListPastTheThresholdShowsTheWarningInsteadOfThePickerButToFarmAdministrators()
        {
            string page = "team/Lists/Orders/EditForm.aspx?ID=2";
            // Sent directly rather than through the host so it can carry its own Basic
            // credentials, those of a domain user who is not in the farm's Administrators.
            var request = (HttpWebRequest)WebRequest.Create(host.Url + page);
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("ELRIFEN\\alice:any"));
            string throttled;
            using (WebResponse response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                throttled = reader.ReadToEnd();
            // The web application's MaxItemsPerThrottledOperation is 1 and Products holds two
            // items, so the limit is passed and the message quotes 1.
            Assert.Contains("The lookup list has more than 1 items; only some of them are shown.", throttled);
            Assert.DoesNotContain("SPBDropdown", throttled);

            // The host's own request carries no such header and gets the picker with no warning;
            // Farm makes the farm's default user its only administrator.
            string form = host.Get(page);
            Assert.DoesNotContain("The lookup list has more than", form);
            Assert.Contains("SPBDropdown", form);
        }

        [Fact]
        public void SiteActionEntryRegistersTheDatasheetScriptWhereItsFeatureIsActive()
        {
            string script = Encoded("RenderActiveX");
            string crossSiteAsLookup = "/" + string.Join("\\.", CrossSiteType.Split('.').Select(Encoded)) + "/g,\"" + Encoded("Lookup") + "\"";
            string grid = host.Get("team/Lists/Orders/Datasheet.aspx");
            // The script is registered on a GRID view and on AllItems.aspx when ShowInGrid=true
            // asks for the grid; it is not registered on the HTML view or when ShowInGrid=false
            // turns the grid off.
            Assert.Contains(script, grid);
            Assert.Contains(crossSiteAsLookup, grid);
            Assert.Contains(script, host.Get("team/Lists/Orders/AllItems.aspx?ShowInGrid=true"));
            Assert.DoesNotContain(script, host.Get("team/Lists/Orders/AllItems.aspx"));
            Assert.DoesNotContain(script, host.Get("team/Lists/Orders/Datasheet.aspx?ShowInGrid=false"));

            // The /sites/other collection has no Features in the farm, so its pages keep the Site
            // Actions menu but do not get the script.
            string elsewhere = host.Get("sites/other/Lists/Notes/Datasheet.aspx");
            Assert.Contains("Site Actions", elsewhere);
            Assert.DoesNotContain(script, elsewhere);
        }

        /// <summary>The text as CustomFieldUtility writes it in the page's script, each character as \uXXXX.</summary>
        static string Encoded(string text)
        {
            return string.Concat(text.Select(c => "\\u" + ((int)c).ToString("X4")));
        }

        /// <summary>The full name of the form's control whose name ends with that id.</summary>
        static string Name(string form, string id)
        {
            // Only names with a $ right before the id count, and the first match in the page wins;
            // with no match the result is an empty string. Names are HTML-decoded because the page
            // encodes them inside attributes.
            return WebUtility.HtmlDecode(Regex.Match(form, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"").Groups[1].Value);
        }

        /// <summary>The values a browser posts from the form: inputs (checked ones only for boxes and radios, no buttons)
        /// and the selected option of each select.</summary>
        static Dictionary<string, string> FormFields(string form)
        {
            var fields = new Dictionary<string, string>();
            // Attributes are read only in name="value" form, so single-quoted or bare attributes
            // are not seen.
            foreach (Match input in Regex.Matches(form, "<input([^>]*)>"))
            {
                var a = Regex.Matches(input.Groups[1].Value, "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                    .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
                // An input without a type counts as text, as it does in a browser.
                string type = a.ContainsKey("type") ? a["type"] : "text";
                if (!a.ContainsKey("name") || type == "submit" || ((type == "checkbox" || type == "radio") && !a.ContainsKey("checked")))
                    continue;
                // Without a value attribute, text and hidden inputs post an empty string and
                // checked boxes or radios post "on"; a later input with the same name overwrites
                // an earlier one.
                fields[a["name"]] = a.ContainsKey("value") ? a["value"] : type == "text" || type == "hidden" ? string.Empty : "on";
            }
            // Singleline lets the option list span lines, and the lazy body ends at the first
            // </select>.
            foreach (Match select in Regex.Matches(form, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                // The pattern expects selected before value, as the pages render it; otherwise the
                // first option is taken, as a browser does for a single select.
                Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (!option.Success)
                    option = Regex.Match(select.Groups[2].Value, "<option value=\"([^\"]*)\"");
                // A select with no options posts nothing.
                if (option.Success)
                    fields[WebUtility.HtmlDecode(select.Groups[1].Value)] = WebUtility.HtmlDecode(option.Groups[1].Value);
            }
            return fields;
        }

        string Post(string page, Dictionary<string, string> fields)
        {
            // Keys and values are percent-encoded for the application/x-www-form-urlencoded body.
            string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            return host.Post(page, "application/x-www-form-urlencoded", body, request => request.AllowAutoRedirect = false);
        }

        /// <summary>
        /// The root site collection's id, used by Farm and passed as SiteId to the picker's
        /// handler.
        /// </summary>
        const string SiteId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f004003";

        /// <summary>
        /// Builds the farm XML for the host's url. It holds a root site collection with two
        /// features active, with Products, Cities and Addresses on the root web and Orders on
        /// /team, and a second collection at /sites/other with no features.
        /// </summary>
        static string Farm(string url)
        {
            const string title = @"<Field ID=""{fa564e0f-0c70-4ab9-b863-0177e6ddd247}"" Name=""Title"" StaticName=""Title"" DisplayName=""Title"" Type=""Text"" />";
            // {0} is the first 35 characters of a GUID, and each view's digit completes it: the
            // prefix 6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040e with "1" gives the view id
            // 6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040e1.
            const string views = @"<Views>
              <View ID=""{0}1"" DisplayName=""All Items"" Url=""AllItems.aspx"" DefaultView=""TRUE"" Type=""HTML""><ViewFields><FieldRef Name=""Title"" /></ViewFields></View>
              <View ID=""{0}2"" DisplayName=""Datasheet"" Url=""Datasheet.aspx"" Type=""GRID""><ViewFields><FieldRef Name=""Title"" /></ViewFields></View>
            </Views>";
            // A MaxItemsPerThrottledOperation of 1 puts Products, with two items, past the
            // threshold. City's Customization separates the filter pair's two ids with an escaped
            // semicolon (\;) so they stay one value after the ParentFilterFields name. Orders item
            // 2 already points at Apple, and item 1 points at nothing.
            return @"<?xml version=""1.0"" encoding=""utf-8""?>
<Farm Id=""" + Guid.NewGuid() + @""" DefaultUser=""ELRIFEN\administrator"" Administrators=""ELRIFEN\administrator"">
  <WebApplication Id=""" + Guid.NewGuid() + @""" Name=""SharePoint"" Url=""" + url + @""" MaxItemsPerThrottledOperation=""1"">
    <Site Id=""" + SiteId + @""" Url=""/"" Owner=""ELRIFEN\administrator"">
      <Users><User ID=""1"" LoginName=""ELRIFEN\administrator"" Name=""Administrator"" IsSiteAdmin=""TRUE"" /></Users>
      <Features>
        <Feature Id=""700e6c97-c296-46c6-bafd-5838e860daa5"" Version=""4.2.508.0"" />
        <Feature Id=""d9afc374-ff3b-4cf9-8624-52045b8429f3"" Version=""4.2.508.0"" />
      </Features>
      <Web Id=""" + RootWebId + @""" Url=""/"" Title=""Root"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
        <List Id=""" + ProductsId + @""" Title=""Products"" Url=""Lists/Products"" BaseTemplate=""100"" BaseType=""0"" NextId=""3"">
          <Fields>" + title + @"<Field ID=""{0b0b0b0b-0000-4000-8000-000000004003}"" Name=""Kind"" StaticName=""Kind"" DisplayName=""Kind"" Type=""Text"" /></Fields>
          <Items>
            <Item ID=""1""><Value Name=""Title"">Apple</Value><Value Name=""Kind"">Fruit</Value></Item>
            <Item ID=""2""><Value Name=""Title"">Pear</Value><Value Name=""Kind"">Fruit</Value></Item>
          </Items>
        </List>
        <List Id=""" + CitiesId + @""" Title=""Cities"" Url=""Lists/Cities"" BaseTemplate=""100"" BaseType=""0"" NextId=""2"">
          <Fields>" + title + @"<Field ID=""{" + CityCountryId + @"}"" Name=""Country"" StaticName=""Country"" DisplayName=""Country"" Type=""Text"" /></Fields>
          <Items><Item ID=""1""><Value Name=""Title"">Lyon</Value><Value Name=""Country"">France</Value></Item></Items>
        </List>
        <List Id=""" + AddressesId + @""" Title=""Addresses"" Url=""Lists/Addresses"" BaseTemplate=""100"" BaseType=""0"" NextId=""2"">
          <Fields>" + title + @"
            <Field ID=""{" + AddressCountryId + @"}"" Name=""Country"" StaticName=""Country"" DisplayName=""Country"" Type=""Choice""><CHOICES><CHOICE>France</CHOICE><CHOICE>Germany</CHOICE></CHOICES></Field>
            <Field ID=""{0b0b0b0b-0000-4000-8000-000000004004}"" Name=""City"" StaticName=""City"" DisplayName=""City"" Type=""Rentanor.SharePoint.LookupPro.CascadedLookup"" List=""{" + CitiesId + @"}"" WebId=""" + RootWebId + @""" ShowField=""Title""
              Customization=""ParentFilterFields;" + CityCountryId + @"\;" + AddressCountryId + @""" />
          </Fields>
          <Items><Item ID=""1""><Value Name=""Title"">Home</Value><Value Name=""Country"">France</Value><Value Name=""City"">1;#Lyon</Value></Item></Items>
          " + string.Format(views, "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040e") + @"
        </List>
        <Web Id=""" + Guid.NewGuid() + @""" Url=""/team"" Title=""Team"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
          <List Id=""" + OrdersId + @""" Title=""Orders"" Url=""Lists/Orders"" BaseTemplate=""100"" BaseType=""0"" NextId=""3"">
            <Fields>" + title + @"
              <Field ID=""{0b0b0b0b-0000-4000-8000-000000004005}"" Name=""OrderedProduct"" StaticName=""OrderedProduct"" DisplayName=""Ordered product"" Type=""" + CrossSiteType + @""" List=""{" + ProductsId + @"}"" WebId=""" + RootWebId + @""" ShowField=""Title"" />
            </Fields>
            " + string.Format(views, "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040c") + @"
            <Items><Item ID=""1""><Value Name=""Title"">Order 1</Value></Item><Item ID=""2""><Value Name=""Title"">Order 2</Value><Value Name=""OrderedProduct"">1;#Apple</Value></Item></Items>
          </List>
        </Web>
      </Web>
    </Site>
    <Site Id=""" + Guid.NewGuid() + @""" Url=""/sites/other"" Owner=""ELRIFEN\administrator"">
      <Web Id=""" + Guid.NewGuid() + @""" Url=""/sites/other"" Title=""Other"" Language=""1033"" Locale=""1033"" UIVersion=""4"">
        <List Id=""" + Guid.NewGuid() + @""" Title=""Notes"" Url=""Lists/Notes"" BaseTemplate=""100"" BaseType=""0"" NextId=""1"">
          <Fields>" + title + @"</Fields>
          " + string.Format(views, "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f0040d") + @"
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }
    }
}
