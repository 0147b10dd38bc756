// Permission Boost (008) on SharePoint's list pages served by the host, with its feature ElriFen.PermissionBoost.ColumnViewPermission
// active (SiteActionAddPoint in the site actions menu, ViewSelectorAddPoint in the view selector): a column rule hides
// a field on the display form from the person it names and shows it read-only on her edit form, a view rule hides a view
// from the view selector (and sends her from its page to the next view, with none of the view in the reply), and a
// read-only view with hidden action menu entries shows her its toolbar without New and those entries; others see all.
// The version history hides the column's values in every version from her, and the new view page does not offer the
// column to her and leaves the stored default view as it was. A column rule made on the column permission pages hides
// the column from the person it names; the rule form serves the scripts it includes and sets up its column pickers,
// which keep the columns a browser posts.
// The column permission page shows the list's title as text.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElriFen.PermissionBoost;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Each test gets a new host, whose farm already carries the column rule and the view rule for
    /// the user with ID 7. The user with ID 8 holds the same role binding, so any difference
    /// between their replies comes from the rules alone.
    /// </summary>
    public class PermissionBoostListPageTests : IDisposable
    {
        const string FeatureId = "0f7d993f-10c2-47c2-bc60-42324c30ba2f";
        /// <summary>
        /// The same ID is used in the farm text, in the rules saved on the list and in the pages'
        /// List= query strings.
        /// </summary>
        static readonly Guid ListId = new Guid("5b2c1a0e-1d4b-4c55-9a0e-3b1e2f0008b1");

        /// <summary>
        /// The host calls Farm with its own URL, so the web application's Url in the farm matches
        /// the address the requests go to.
        /// </summary>
        readonly RunningHost host = new RunningHost(Farm);

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>The farm with Ann's rules saved on the list by 008's own setting classes.</summary>
        static string Farm(string url)
        {
            // The farm is written to a temporary file, opened, and given its rules through 008's
            // classes. It is read back only after RootFolder.Update, so the text returned to the
            // host already holds the saved rules.
            string path = Path.Combine(Path.GetTempPath(), "pboost-pages-" + Guid.NewGuid().ToString("N") + ".xml");
            // The list title's &, < and > are checked as text on the column permission page. Item
            // 1's current Salary is 4321, and its version 1.0 holds 1234, so every test can tell
            // shown values from hidden ones by those numbers.
            File.WriteAllText(path, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='" + FeatureId + @"' Version='1.0.0.0'/></Features>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
      </Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments>
          <RoleAssignment Principal='7'><Binding RoleDefinition='1073741827'/></RoleAssignment>
          <RoleAssignment Principal='8'><Binding RoleDefinition='1073741827'/></RoleAssignment>
        </RoleAssignments>
        <List Id='" + ListId + @"' Title='Staff &amp; Pay &lt;draft&gt;' Url='Lists/Staff' BaseTemplate='100' BaseType='0' NextId='2'>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Salary' StaticName='Salary' DisplayName='Salary' Type='Number'/>
          </Fields>
          <Views>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='AllItems.aspx' DefaultView='TRUE'><ViewFields><FieldRef Name='Title'/></ViewFields></View>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='Payroll' Url='Payroll.aspx'><ViewFields><FieldRef Name='Title'/><FieldRef Name='Salary'/></ViewFields></View>
          </Views>
          <Items><Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Dana</Value><Value Name='Salary'>4321</Value><Value Name='_UIVersionString'>2.0</Value>
            <Version Label='1.0' Created='2020-01-31T08:00:00Z' CreatedBy='1;#Admin'><Value Name='Title'>Dana</Value><Value Name='Salary'>1234</Value></Version></Item></Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(path);
            using (SPSite site = new SPSite(url))
            {
                SPList list = site.RootWeb.Lists[ListId];

                // Column rule: Salary is invisible on the display form and read-only on the edit
                // form.
                FormPermissionSetting form = new FormPermissionSetting();
                form.DisplayFormFieldPermissionSettings.Add(new FieldPermissionSetting("Salary", PermissionLevel.Invisible));
                form.EditFormFieldPermissionSettings.Add(new FieldPermissionSetting("Salary", PermissionLevel.Read));
                PermissionGrantUnit unit = new PermissionGrantUnit();
                unit.EnableColumnPermission = true;
                unit.FormPermission = form;
                PermissionSettingPart column = Part(PermissionSettingType.FormPermission);
                column.PermissionGrantSetting.PermissionGrantUnits.Add(unit);

                // View rule: Payroll is invisible, and All Items stays visible but loses its
                // export-to-spreadsheet and RSS menu entries.
                PermissionSettingPart view = Part(PermissionSettingType.ViewPermission);
                ViewPermissionSettingUnit payroll = new ViewPermissionSettingUnit();
                payroll.ViewName = "Payroll";
                payroll.PermissionLevel = PermissionLevel.Invisible;
                view.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Add(payroll);
                ViewPermissionSettingUnit all = new ViewPermissionSettingUnit();
                all.ViewName = "All Items";
                all.HideActionSetting.HideExportToSpreadsheetMenuItem = true;
                all.HideActionSetting.HideViewRssFeedMenuItem = true;
                view.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Add(all);

                // Each part is serialized on its own and stored under its own key on the list's
                // root folder. Update stores both.
                list.RootFolder.Properties[PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_PERMISSION_SETTING] = Data(column);
                list.RootFolder.Properties[PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_VIEW_PERMISSION_SETTING] = Data(view);
                list.RootFolder.Update();
            }
            string text = File.ReadAllText(path);
            File.Delete(path);
            return text;
        }

        /// <summary>
        /// Makes an enabled part with a fresh ID that includes only the user with ID 7's login.
        /// </summary>
        static PermissionSettingPart Part(PermissionSettingType type)
        {
            PermissionSettingPart part = new PermissionSettingPart(Guid.NewGuid(), type);
            part.Name = type + " for Ann";
            part.Enabled = true;
            part.IncludePeoples.Peoples.Add(@"CONTOSO\ann");
            return part;
        }

        /// <summary>
        /// Wraps a single part in an enabled PermissionSetting, which is the serialized form that
        /// is stored on the root folder.
        /// </summary>
        static string Data(PermissionSettingPart part)
        {
            PermissionAssociationDataV1 data = new PermissionAssociationDataV1();
            data.PermissionSetting2 = new PermissionSetting();
            data.PermissionSetting2.Enabled = true;
            data.PermissionSetting2.PermissionParts.Add(part);
            return data.Serialize();
        }

        /// <summary>GET as the user (Basic header, user name only): the status, the redirect's location and the body.</summary>
        string Get(string path, string user)
        {
            return Get(host, path, user);
        }

        /// <summary>
        /// This static overload takes the host, so the test that starts its own host can use it
        /// too.
        /// </summary>
        static string Get(RunningHost on, string path, string user)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(on.Url + path);
            // Redirects are not followed, so a test can assert on the 302 status and its Location.
            request.AllowAutoRedirect = false;
            request.Timeout = 120000;
            // The password part is arbitrary. The host takes the user from the name before the
            // colon.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":any"));
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                // Error statuses throw a WebException, and its Response is read, so the status and
                // body of a 4xx or 5xx reply are still returned.
                response = (HttpWebResponse)e.Response;
            }
            // The first line is the numeric status, a space and the Location header (empty when
            // there is none). Everything after the first line break is the body.
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return (int)response.StatusCode + " " + response.Headers["Location"] + "\n" + reader.ReadToEnd();
        }

        [Fact]
        public void TheDisplayFormHidesTheColumnFromThePersonTheRuleNamesOnly()
        {
            // Dana is the item's Title and 4321 its Salary. The named user must see the first
            // value and not the second, while the other user sees both.
            string ann = Get("Lists/Staff/DispForm.aspx?ID=1", @"CONTOSO\ann");
            string bob = Get("Lists/Staff/DispForm.aspx?ID=1", @"CONTOSO\bob");

            Assert.StartsWith("200", ann);
            Assert.Contains("Dana", ann);
            Assert.DoesNotContain("4321", ann);
            Assert.Contains("Dana", bob);
            Assert.Contains("4321", bob);
        }

        [Fact]
        public void TheViewSelectorHidesTheViewFromThePersonTheRuleNamesOnly()
        {
            // Payroll.aspx is the hidden view's link in the view selector. AllItems.aspx must
            // remain so that the page itself still renders for the named user.
            string ann = Get("Lists/Staff/AllItems.aspx", @"CONTOSO\ann");
            string bob = Get("Lists/Staff/AllItems.aspx", @"CONTOSO\bob");

            Assert.StartsWith("200", ann);
            Assert.DoesNotContain("Payroll.aspx", ann);
            Assert.Contains("Payroll.aspx", bob);
            Assert.Contains("AllItems.aspx", ann);
            // Opening the hidden view directly sends the named user to All Items with a 302, and
            // that reply must not include the view's salary data.
            string sent = Get("Lists/Staff/Payroll.aspx", @"CONTOSO\ann");
            Assert.StartsWith("302 ", sent);
            Assert.Contains("/Lists/Staff/AllItems.aspx", sent.Split('\n')[0]);
            Assert.DoesNotContain("4321", sent);
        }

        [Fact]
        public void TheToolbarLacksTheActionsAViewRuleHidesAndAReadOnlyViewsNewForThePersonItNamesOnly()
        {
            // Both users open the same view. The element IDs end in a quote so that each one
            // matches a whole ID.
            string ann = Get("Lists/Staff/AllItems.aspx", @"CONTOSO\ann");
            string bob = Get("Lists/Staff/AllItems.aspx", @"CONTOSO\bob");

            foreach (string entry in new[] { "_NewMenu\"", "_ActionsMenu_ExportToSpreadsheet\"", "_ActionsMenu_ViewRSS\"" })
            {
                Assert.DoesNotContain(entry, ann);
                Assert.Contains(entry, bob);
            }
            // Subscribe still shows for the named user, so the menu is rendered and only the
            // chosen entries are gone.
            Assert.Contains("_ActionsMenu_SubscribeButton\"", ann);
        }

        // A view rule's redirect (Response.End, caught by 008's catch-all) after the rule was saved in the host's life
        // leaves the host answering the next pages, for anyone.
        [Fact]
        public void TheHostAnswersEveryPageAfterAViewRulesRedirect()
        {
            // OK on the unchanged view permission form saves the view rule again while the host
            // runs and returns to list settings. Then the same redirect is asked for.
            string main = host.Get(PermissionBoostForms.Layouts + "ViewPermissionMainForm.aspx?List=" + ListId);
            Assert.Equal("/_layouts/listedit.aspx?List=" + ListId, PermissionBoostForms.PostBack(host, main, "OKButton", "OK"));
            Assert.StartsWith("302 ", Get("Lists/Staff/Payroll.aspx", @"CONTOSO\ann"));

            // After that redirect, both users must still get normal pages from the same host.
            Assert.Contains("Dana", Get("Lists/Staff/Payroll.aspx", @"CONTOSO\bob"));
            Assert.Contains("Dana", Get("Lists/Staff/AllItems.aspx", @"CONTOSO\ann"));
        }

        [Fact]
        public void TheEditFormShowsAReadOnlyColumnAsTextToThePersonTheRuleNamesOnly()
        {
            // The edit form has no Salary input (title="Salary") for the named user, yet its value
            // 4321 still appears as text.
            string ann = Get("Lists/Staff/EditForm.aspx?ID=1", @"CONTOSO\ann");
            string bob = Get("Lists/Staff/EditForm.aspx?ID=1", @"CONTOSO\bob");

            Assert.StartsWith("200", ann);
            Assert.Contains("title=\"Title\"", ann);
            Assert.DoesNotContain("title=\"Salary\"", ann);
            Assert.Contains(">4321<", ann);
            Assert.Contains("title=\"Salary\"", bob);
        }

        [Fact]
        public void TheVersionHistoryHidesTheColumnsValuesFromThePersonTheRuleNamesOnly()
        {
            // The version history lists version 1.0 for the named user but neither the current
            // 4321 nor the older 1234.
            string page = "_layouts/Versions.aspx?list=" + ListId + "&ID=1";
            string ann = Get(page, @"CONTOSO\ann");
            string bob = Get(page, @"CONTOSO\bob");

            Assert.StartsWith("200", ann);
            Assert.Contains(">1.0<", ann);
            Assert.Contains("Dana", ann);
            Assert.DoesNotContain("4321", ann);
            Assert.DoesNotContain("1234", ann);
            Assert.Contains("4321", bob);
            Assert.Contains("1234", bob);
        }

        [Fact]
        public void TheNewViewPageOffersTheColumnToEveryoneButThePersonTheRuleNames()
        {
            // Each column on the new view page is offered as an input whose value is the column's
            // internal name.
            string page = "_layouts/ViewNew.aspx?List=" + ListId;
            string ann = Get(page, @"CONTOSO\ann");
            string bob = Get(page, @"CONTOSO\bob");

            Assert.StartsWith("200", ann);
            Assert.Contains("value=\"Title\"", ann);
            Assert.DoesNotContain("value=\"Salary\"", ann);
            Assert.Contains("value=\"Salary\"", bob);
        }

        // The page takes the column out of the stored default view while it runs and puts it back when it unloads.
        [Fact]
        public void TheNewViewPageLeavesTheDefaultViewsColumnsAsTheyWere()
        {
            // A separate host whose default view, All Items as the first View, also holds Salary.
            // The named user's visit to ViewNew drops Salary from that view only while the page
            // runs.
            using (RunningHost own = new RunningHost(url =>
            {
                XDocument farm = XDocument.Parse(Farm(url));
                farm.Descendants("View").First().Element("ViewFields").Add(new XElement("FieldRef", new XAttribute("Name", "Salary")));
                return farm.ToString();
            }))
            {
                Assert.DoesNotContain("value=\"Salary\"", Get(own, "_layouts/ViewNew.aspx?List=" + ListId, @"CONTOSO\ann"));

                // The other user's All Items still shows 4321 afterwards, so the stored default
                // view kept the column.
                Assert.Contains("4321", Get(own, "Lists/Staff/AllItems.aspx", @"CONTOSO\bob"));
            }
        }

        [Fact]
        public void AColumnRuleMadeOnTheSettingsPagesHidesTheColumnFromThePersonItNames()
        {
            // The main form's add button opens an empty part form. Name, person, display-form
            // picker and OK are posted together, which returns to the main form listing the new
            // part. OK there saves it.
            string main = host.Get(PermissionBoostForms.Layouts + "ColumnPermissionMainForm.aspx?List=" + ListId);
            string part = PermissionBoostForms.PostBack(host, main, "__EVENTTARGET", "PermissionMainControl$AddFormPermissionButton");
            main = PermissionBoostForms.PostBack(host, part, "PermissionPartControl$PartNameTextBox", "Salary hidden from Bob",
                "PermissionPartControl$IncludePeopleSelectionControl$PeopleRecipientControl$PeopleEditor", @"CONTOSO\bob",
                "PermissionPartControl$PermissionGrantControl$PermissionGrantUnit_0$FormPermissionControl$DisplayFormGroupPicker$ItemPicker_data", "Salary",
                "OKButton", "OK");
            Assert.Contains("Salary hidden from Bob", main);
            Assert.Equal("/_layouts/listedit.aspx?List=" + ListId, PermissionBoostForms.PostBack(host, main, "OKButton", "OK"));

            // The new part names only the user with ID 8, so the admin, whom no rule names, still
            // sees the value.
            Assert.DoesNotContain("4321", Get("Lists/Staff/DispForm.aspx?ID=1", @"CONTOSO\bob"));
            Assert.Contains("4321", Get("Lists/Staff/DispForm.aspx?ID=1", @"CONTOSO\admin"));
        }

        [Fact]
        public void TheColumnPermissionPageShowsTheListsTitleAsText()
        {
            string main = host.Get(PermissionBoostForms.Layouts + "ColumnPermissionMainForm.aspx?List=" + ListId);
            // The title's &, < and > appear as entities exactly once inside the link, so the title
            // is encoded as text, neither rendered as markup nor encoded twice.
            Assert.Contains(">Staff &amp; Pay &lt;draft&gt;</a>", main);
        }

        [Fact]
        public void TheColumnRuleFormServesItsScriptsAndItsPickersKeepThePostedColumns()
        {
            string main = host.Get(PermissionBoostForms.Layouts + "ColumnPermissionMainForm.aspx?List=" + ListId);
            string part = PermissionBoostForms.PostBack(host, main, "__EVENTTARGET", "PermissionMainControl$AddFormPermissionButton");
            // Each script the part form includes must be served. Attribute values are HTML-decoded
            // first. A rooted src loses its leading slash because the host's URL already ends in
            // one, and a relative src is resolved against the layouts folder.
            foreach (Match script in Regex.Matches(part, "<script[^>]* src=\"([^\"]+)\""))
            {
                string src = WebUtility.HtmlDecode(script.Groups[1].Value);
                Assert.StartsWith("200", Get(src.StartsWith("/") ? src.Substring(1) : PermissionBoostForms.Layouts + src, @"CONTOSO\admin"));
            }
            Assert.Contains("GipInitializeGroup(", part);
            Assert.Contains("DoubleGroupedItemPicker_Initialize(", part);

            // A browser posts the picker's hidden field with its line ends as CRLF.
            string picker = "PermissionPartControl$PermissionGrantControl$PermissionGrantUnit_0$FormPermissionControl$DisplayFormGroupPicker$";
            // Both columns must come back as separate options. A value left as "Salary\r" would
            // not match value="Salary".
            part = PermissionBoostForms.PostBack(host, part, picker + "ItemPicker_data", "Salary\r\nTitle");
            // Takes the inner HTML of the display-form picker's result list. Singleline lets the
            // match span the options' line breaks.
            string result = Regex.Match(part, "<select[^>]*id=\"[^\"]*DisplayFormGroupPicker_ResultList\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
            Assert.Contains("value=\"Salary\"", result);
            Assert.Contains("value=\"Title\"", result);
        }
    }
}
