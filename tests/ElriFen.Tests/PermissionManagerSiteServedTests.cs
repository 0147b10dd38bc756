/*
 * Tests the Permission Manager site as a real host serves it, sending plain HTTP requests with a
 * cookie container in place of a browser. The nested Site fixture creates a PostgreSQL database
 * for the run, points the host's connection setting at it, starts the host on the site's own farm
 * file and signs in the administrator once. The tests then reuse those cookies for pages, .asmx
 * calls, uploads and exports, and repeat calls with an empty container to check refusal. Send,
 * Form and Upload build every request, and Field and Name read the WebForms values that postbacks
 * need.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Npgsql;
using OfficeOpenXml;
using ElriFen.EnterpriseSolution.DAL;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// The Permission Manager site served by the host (sites/permissionmanager) as a browser reaches it: the sign-in
    /// form of Default.aspx, then the pages and the .asmx services with the session and SecurableSid cookies it set,
    /// and without them. The farm is the site's own (App_Data/farm.xml, with Central Administration), the database one
    /// of the test's own (ELRIFEN_DB of the host); ELRIFEN\administrator is the default user of Configuration/Update.xml.
    /// </summary>
    public class PermissionManagerSiteServedTests : IClassFixture<PermissionManagerSiteServedTests.Site>
    {
        /// <summary>
        /// These IDs must match the site collection, root web and Tasks list in the site's
        /// App_Data/farm.xml; the tests only read them and never create these objects.
        /// </summary>
        private const string SiteId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001007";
        private const string WebId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001008";
        private const string ListId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001009";

        /// <summary>
        /// The class fixture shared by this class and the console tests. Its constructor order
        /// matters: the database is created first, the connection setting is pointed at it before
        /// the host starts, and only then does the administrator sign in.
        /// </summary>
        public sealed class Site : IDisposable
        {
            /// <summary>
            /// Twelve lowercase hex digits after a letter prefix give a new database name each run
            /// that is also a valid unquoted PostgreSQL identifier.
            /// </summary>
            private readonly string database = "elrifen_site_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            /// <summary>
            /// The current value is kept so Dispose can restore it. If it was unset, the restore
            /// clears the variable again.
            /// </summary>
            private readonly string saved = Environment.GetEnvironmentVariable(DatabaseStarter.ConnectionSetting);
            public readonly RunningHost Host;
            public readonly CookieContainer Cookies = new CookieContainer();

            public Site()
            {
                Execute("CREATE DATABASE " + database);
                Environment.SetEnvironmentVariable(DatabaseStarter.ConnectionSetting,
                    new NpgsqlConnectionStringBuilder(DatabaseStarter.ConnectionString) { Database = database }.ConnectionString);
                // The farm file's fixed URL is replaced with the one the host actually listens on,
                // so the managed web application's URL and port match the running host.
                Host = new RunningHost(url => File.ReadAllText(Path.Combine(RunningHost.RepositoryRoot, "sites", "permissionmanager", "App_Data", "farm.xml"))
                    .Replace("http://127.0.0.1:8080/", url), "permissionmanager");
                // These cookies carry the administrator session that most tests use.
                SignIn(this, @"ELRIFEN\administrator", Cookies);
            }

            public void Dispose()
            {
                Host.Dispose();
                Environment.SetEnvironmentVariable(DatabaseStarter.ConnectionSetting, saved);
                // Pooled connections would keep sessions open on the database; clearing the pools
                // first, and WITH (FORCE), let the DROP succeed.
                NpgsqlConnection.ClearAllPools();
                Execute("DROP DATABASE IF EXISTS " + database + " WITH (FORCE)");
            }
        }

        private readonly Site site;

        public PermissionManagerSiteServedTests(Site site)
        {
            this.site = site;
        }

        private static Reply SignIn(Site site, string login, CookieContainer cookies)
        {
            // A GET comes first because the postback needs the form's current __VIEWSTATE.
            string form = Send(site.Host.Url + "Default.aspx", null, cookies).Body;
            // If the page has no __VIEWSTATE field, the group is empty and an empty view state is
            // posted.
            string viewState = Regex.Match(form, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            // Posting the SignInButton name and value tells WebForms which button raised the
            // postback; the password is the same for every login.
            return Send(site.Host.Url + "Default.aspx", Form("__VIEWSTATE", viewState, "UserNameTextBox", login,
                "PasswordTextBox", "pw", "SignInButton", "Sign In"), cookies);
        }

        [Fact]
        public void AnAdministratorOfTheFarmSignsInAndOthersAreRefused()
        {
            // A refused sign-in shows the form again with text in its message label, so the label
            // must be present but not empty.
            var refused = SignIn(site, @"ELRIFEN\alice", new CookieContainer());
            Assert.Contains("MessageLabel\">", refused.Body);
            Assert.DoesNotContain("MessageLabel\"></span>", refused.Body);

            // A new sign-in renews the administrator's token: the fixture's session takes the new cookies.
            var signedIn = SignIn(site, @"ELRIFEN\administrator", site.Cookies);
            // Send never follows redirects, so a successful sign-in shows up as 302 Found with a
            // Location ending in /Main.aspx.
            Assert.Equal(HttpStatusCode.Found, signedIn.Status);
            Assert.EndsWith("/Main.aspx", signedIn.Location);
        }

        [Fact]
        public void TheMainPageShowsItsToolbarsAndTheTrialToASignedInAdministratorOnly()
        {
            string main = Send(site.Host.Url + "Main.aspx", null, site.Cookies).Body;
            // Each toolbar's container must be rendered with its id for the signed-in
            // administrator.
            foreach (string toolbar in new[] { "ManagementToolbar", "SearchToolbar", "SharePointGroupsToolbar", "AllUsersToolbar", "MemberShiperToolbar", "DomainGroupsToolbar" })
                Assert.Contains("id=\"" + toolbar + "\"", main);
            Assert.Matches("overflow:hidden;\">\\s*Grant Permission\\s*</div>", main);
            Assert.Contains("Logon User: ELRIFEN\\administrator", main);
            Assert.Contains("window.permissionManagerLicenseInfo = {\"IsValid\":true,", main);
            // The farm has Column View Permission 4: the console offers its CVP section.
            Assert.Contains("id=\"IsCVP4Existing\" value=\"True\"", main);
            // The SecurableSid token is Base64 of UTF-8 text that begins with the login and a |
            // separator.
            string token = Regex.Match(main, "id=\"SecurableSid\" value=\"([^\"]*)\"").Groups[1].Value;
            Assert.StartsWith(@"ELRIFEN\administrator|", Encoding.UTF8.GetString(Convert.FromBase64String(token)));

            // With no session cookies, Main.aspx answers 302 and sends the browser back to the
            // sign-in page.
            var anonymous = Send(site.Host.Url + "Main.aspx", null, new CookieContainer());
            Assert.Equal(HttpStatusCode.Found, anonymous.Status);
            Assert.EndsWith("/Default.aspx", anonymous.Location);
        }

        [Fact]
        public void EachServiceAnswersASignedInSessionAndRefusesOthers()
        {
            // Each service's method group as the page's script calls it: HTTP POST of the parameters, or JSON for the
            // services whose methods return objects (DataGrid, CVPManager: ASP.NET's script handler).
            var calls = new[]
            {
                new[] { "SystemUserManager.asmx/GetAllSystemUsers", "", "\"IsDefaultAdmin\":true" },
                new[] { "LogManager.asmx/GetOperationLogInfo", Form("pageIndex", "1", "pageItemAccount", "10"), "<string" },
                new[] { "PermissionManager.asmx/GetNormalString", Form("base64String", Convert.ToBase64String(Encoding.UTF8.GetBytes("abc"))), ">abc<" },
                new[] { "SearchManager.asmx/ResolvePrincipal", Form("webAppId", "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001006", "siteId", SiteId, "names", @"ELRIFEN\alice", "principalType", "1"), "alice" },
                new[] { "LicenseManager.asmx/GetLicenseStatus", "", "\"IsProductExpirationDateExpired\":false" },
                new[] { "AccountManager.asmx/GetDeadUser", Form("siteId", SiteId, "isDelete", "true", "isDisabled", "true"), "<string xmlns=\"http://tempuri.org/\">[" },
                new[] { "DataGrid.asmx/GetSharePointGroups", "{\"siteId\":\"" + SiteId + "\",\"webId\":\"" + WebId + "\",\"zone\":\"Default\",\"showAllGroups\":true}", "ElriFen Members" },
                new[] { "CVPManager.asmx/GetLists", "{\"siteId\":\"" + SiteId + "\",\"webId\":\"" + WebId + "\"}", "{\"Id\":\"" + ListId + "\",\"Title\":\"Tasks\"}" },
            };
            // Each call is made twice. With the fixture's session it must return 200 and contain
            // the expected fragment. With an empty cookie container it must return 500.
            foreach (string[] call in calls)
            {
                var reply = Send(site.Host.Url + "Services/" + call[0], call[1], site.Cookies);
                // The failure message carries the method and the reply body, so a broken service
                // shows its own error.
                Assert.True(reply.Status == HttpStatusCode.OK, call[0] + "\n" + reply.Body);
                Assert.Contains(call[2], reply.Body);
                var refused = Send(site.Host.Url + "Services/" + call[0], call[1], new CookieContainer());
                Assert.Equal(HttpStatusCode.InternalServerError, refused.Status);
                // The refusal text depends on how the call is sent. A JSON body goes through
                // ASP.NET's script handler, which reports the message text. A form post reports
                // the exception type's name.
                Assert.Contains(call[1].StartsWith("{") ? "Invalid Authorization" : "InvalidAuthorizationException", refused.Body);
            }
        }

        [Fact]
        public void TheGroupAndPartLookupsRefuseACallWithoutASession()
        {
            // This JSON fragment has no braces. Each call appends its own properties after a
            // leading comma, and the braces are added when sending.
            string web = "\"siteId\":\"" + SiteId + "\",\"webId\":\"" + WebId + "\"";
            foreach (string[] call in new[]
            {
                new[] { "PermissionManager.asmx/GetWebGroups", "" },
                new[] { "SearchManager.asmx/GetGroupsFromUser", ",\"name\":\"ELRIFEN\\\\alice\"" },
                new[] { "CVPManager.asmx/GetColumnPermissionPartById", ",\"partId\":\"" + Guid.NewGuid() + "\",\"listId\":\"" + ListId + "\"" },
            })
            {
                // The body starts with {, so Send sends it as JSON. Without cookies, every one of
                // these lookups must refuse.
                var refused = Send(site.Host.Url + "Services/" + call[0], "{" + web + call[1] + "}", new CookieContainer());
                Assert.True(refused.Status == HttpStatusCode.InternalServerError, call[0] + "\n" + refused.Body);
                Assert.Contains("Invalid Authorization", refused.Body);
            }
        }

        [Fact]
        public void UsersAndGroupsAreExportedToExcelForASignedInSession()
        {
            // The export page returns the workbook's raw bytes, which EPPlus reads from a memory
            // stream.
            using (var groups = new ExcelPackage(new MemoryStream(Send(site.Host.Url + "Export/ExportSharepointGroups.aspx?siteId=" + SiteId + "&webId=" + WebId, null, site.Cookies).Bytes)))
            {
                ExcelWorksheet sheet = groups.Workbook.Worksheets["SharepointGroups"];
                // Three data rows starting at row 2 are read, with the group name in column 1 and
                // the member login in column 3; Contains keeps the row order free.
                var rows = Enumerable.Range(2, 3).Select(row => sheet.Cells[row, 1].Text + "|" + sheet.Cells[row, 3].Text).ToArray();
                Assert.Contains(@"ElriFen Members|ELRIFEN\alice", rows);
                Assert.Contains(@"ElriFen Visitors|ELRIFEN\bob", rows);
            }

            // paramJson is a JSON object passed as a form value, so Form URL-escapes it whole.
            string node = Form("paramJson", "{\"type\":\"SiteExportAllUsersNodeType\",\"siteId\":\"" + SiteId + "\",\"webId\":\"" + WebId + "\",\"urlZone\":\"Default\"}");
            var users = Send(site.Host.Url + "Export/UserAndGroup.ManagerExportExcel.aspx", node, site.Cookies);
            Assert.Contains("filename=\"ElriFen_All Users.xlsx\"", users.Disposition);
            using (var package = new ExcelPackage(new MemoryStream(users.Bytes)))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets.Single();
                // The user names start at row 4 and are sorted before the comparison, so the
                // export's row order doesn't matter.
                var names = Enumerable.Range(4, 3).Select(row => sheet.Cells[row, 1].Text).ToArray();
                Assert.Equal(new[] { @"administrator(ELRIFEN\administrator)", @"alice(ELRIFEN\alice)", @"bob(ELRIFEN\bob)" }, names.OrderBy(n => n).ToArray());
            }
            // The search results' workbook: its header rows (the rows come from SharePoint's content database, not here).
            var search = Send(site.Host.Url + "Export/UserAndGroup.ExportSearchUser.aspx", Form("paramJson", "{\"SiteId\":\"" + SiteId + "\"}"), site.Cookies);
            // Only the header cell is checked: row 3, column 2 holds the account name title even
            // when there are no result rows.
            using (var package = new ExcelPackage(new MemoryStream(search.Bytes)))
                Assert.Equal("Account Name", package.Workbook.Worksheets.Single().Cells[3, 2].Text);
            // Without a session the export manager's AuthenticationInterceptor refuses.
            var refused = Send(site.Host.Url + "Export/UserAndGroup.ManagerExportExcel.aspx", node, new CookieContainer());
            // The export page lets the interceptor's exception through as a 500 whose body names
            // AuthenticationException.
            Assert.Equal(HttpStatusCode.InternalServerError, refused.Status);
            Assert.Contains("AuthenticationException", refused.Body);
        }

        [Fact]
        public void APermissionSetIsExportedAsSpbUploadedAndImportedOntoTheList()
        {
            // One list descriptor in a JSON array. For the query it is Base64-encoded and then
            // URL-escaped, since Base64 may hold +, / and =.
            string item = "[{\"ItemType\":\"List\",\"Id\":\"" + ListId + "\",\"SiteId\":\"" + SiteId + "\",\"WebId\":\"" + WebId + "\",\"UrlZone\":\"Default\",\"Title\":\"Tasks\"}]";
            var export = Send(site.Host.Url + "ExportImportModule/ExportPermissionSetsForm.aspx?Items=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(item))), null, site.Cookies);
            Assert.Contains("_PermissionSettings.spb", export.Disposition);
            // The .spb file is ASCII Base64 of UTF-8 text, so it is decoded twice before looking
            // for a group name.
            Assert.Contains("ElriFen Members", Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.ASCII.GetString(export.Bytes))));

            // With no fields given, Upload sends one field named name holding the file name, next
            // to the file part.
            string uploaded = Upload("ExportImportModule/UploadHandler.ashx", "Tasks_PermissionSettings.spb", export.Bytes);
            // The handler replies with the name it stored the file under. The preview, the import
            // and the cleanup all use that name.
            string serverFile = Regex.Match(uploaded, "serverFileName:\"([^\"]+)\"").Groups[1].Value;
            Assert.EndsWith(".spb", serverFile);
            // The finally block removes the stored upload even when an assertion fails, so the
            // folder doesn't grow across runs.
            try
            {
                var preview = Send(site.Host.Url + "Services/PermissionManager.asmx/GetImportFileProview", Form("fileName", serverFile), site.Cookies);
                Assert.Contains("ElriFen Members", preview.Body);
                // isReplace true asks the import to replace the list's permissions with the set's.
                var imported = Send(site.Host.Url + "Services/PermissionManager.asmx/ImportPermissionSets", Form("serverFileName", serverFile, "isReplace", "true", "items", item), site.Cookies);
                Assert.True(imported.Status == HttpStatusCode.OK, imported.Body);
                // The reply is an XML string element; the number inside must be positive for the
                // import to count as applied.
                Assert.True(int.Parse(Regex.Match(imported.Body, ">(\\d+)</string>").Groups[1].Value) > 0, imported.Body);
                // The list's own permissions, written back to the host's farm file: its inheritance broken, the set's members in.
                XElement tasks = XDocument.Load(site.Host.FarmPath).Descendants("List").Single(l => (string)l.Attribute("Id") == ListId);
                Assert.Contains(tasks.Element("RoleAssignments").Elements("RoleAssignment"), a => (string)a.Attribute("Principal") == "5");
                // A repeat import with no session must be refused with the authorization exception
                // in the body.
                Assert.Contains("InvalidAuthorizationException", Send(site.Host.Url + "Services/PermissionManager.asmx/ImportPermissionSets",
                    Form("serverFileName", serverFile, "isReplace", "true", "items", item), new CookieContainer()).Body);
            }
            finally
            {
                File.Delete(Path.Combine(RunningHost.RepositoryRoot, "sites", "permissionmanager", "ExportImportModule", "UploadPermissionSetsData", serverFile));
            }
        }

        [Fact]
        public void AColumnPermissionPartIsSavedListedExportedAndImportedBack()
        {
            string list = "\"siteId\":\"" + SiteId + "\",\"webId\":\"" + WebId + "\",\"listId\":\"" + ListId + "\"";
            // The part is nested JSON. The doubled backslashes in C# become one escaped backslash
            // in JSON, which is one backslash in the login.
            var saved = Send(site.Host.Url + "Services/CVPManager.asmx/SaveColumnPermissionConfPart", "{" + list + ",\"permissionConfPart\":{\"Name\":\"Owner hidden\"," +
                "\"IncludePeoples\":{\"Principals\":[\"ELRIFEN\\\\bob\"]},\"PermissionGrants\":[{\"FormPermission\":{\"ViewFormFieldPermissionSettings\":" +
                "[{\"FieldName\":\"Owner\",\"FieldPermissionType\":\"Hidden\"}]}}]}}", site.Cookies);
            Assert.Contains("\"succeed\":true", saved.Body);

            string mainForm = site.Host.Url + "CVP/PermissionPart/ColumnPermissionMainForm.aspx?List=" + ListId;
            // The part's ID is read from its link on the list's main form; the pattern needs a
            // 36-character GUID followed by the part's name.
            string partId = Regex.Match(Send(mainForm, null, site.Cookies).Body, "ID=([0-9a-f-]{36})\">Owner hidden</a>").Groups[1].Value;
            Assert.NotEmpty(partId);
            // Opening the part page with its ID must show it in edit mode.
            Assert.Contains("isEdit:true", Send(site.Host.Url + "CVP/PermissionPart/ColumnPermissionPart.aspx?Site=" + SiteId + "&Web=" + WebId + "&List=" + ListId + "&ID=" + partId, null, site.Cookies).Body);

            var export = Send(site.Host.Url + "CVP/Export/ExportPermission.aspx?Site=" + SiteId + "&Web=" + WebId + "&List=" + ListId + "&Type=Column", null, site.Cookies);
            Assert.Contains("Column permission", export.Disposition);
            // The part is deleted so the import below can be seen to bring it back. Finding the
            // same ID afterwards shows the import keeps part IDs.
            Send(site.Host.Url + "Services/CVPManager.asmx/DeleteColumnPermissionConfPart", "{" + list + ",\"partId\":\"" + partId + "\"}", site.Cookies);
            Assert.DoesNotContain("Owner hidden", Send(mainForm, null, site.Cookies).Body);

            string uploaded = Upload("CVP/Import/UploadHandler.ashx", "tasks.xml", export.Bytes);
            string serverFile = Regex.Match(uploaded, "serverFileName:\"([^\"]+)\"").Groups[1].Value;
            try
            {
                // ASP.NET script services wrap the result as {"d": ...}, so a successful import is
                // exactly {"d":true}.
                var imported = Send(site.Host.Url + "Services/CVPManager.asmx/ImportColumnPermission", "{" + list + ",\"fileName\":\"" + serverFile + "\"}", site.Cookies);
                Assert.Equal("{\"d\":true}", imported.Body);
                Assert.Contains("ID=" + partId + "\">Owner hidden</a>", Send(mainForm, null, site.Cookies).Body);

                // The same file through the import page's own form.
                Send(site.Host.Url + "Services/CVPManager.asmx/DeleteColumnPermissionConfPart", "{" + list + ",\"partId\":\"" + partId + "\"}", site.Cookies);
                // This is the same file, posted through the import page's WebForms form instead of
                // the service.
                string importPage = "CVP/Import/ImportPermission.aspx?Site=" + SiteId + "&Web=" + WebId + "&List=" + ListId + "&Type=Column";
                string form = Send(site.Host.Url + importPage, null, site.Cookies).Body;
                // The upload control and OK button have generated names, found with Name. The view
                // state is read from the page just fetched.
                string reply = Upload(importPage, "tasks.xml", export.Bytes, Name(form, "ConfigFileUpload"), "__VIEWSTATE", Field(form, "__VIEWSTATE"), Name(form, "OKButton"), "OK");
                Assert.Contains("window.contextSetting = { success: true, upload: true };", reply);
                Assert.Contains("ID=" + partId + "\">Owner hidden</a>", Send(mainForm, null, site.Cookies).Body);
            }
            finally
            {
                // The import handler stores uploads under Temp/CVPImport, and both imports used
                // this one file.
                File.Delete(Path.Combine(RunningHost.RepositoryRoot, "sites", "permissionmanager", "Temp", "CVPImport", serverFile));
            }
        }

        [Fact]
        public void TheImportPageTakesAFileWhoseRootFollowsItsDeclarationOnTheSameLine()
        {
            string query = "?Site=" + SiteId + "&Web=" + WebId + "&List=" + ListId + "&Type=Column";
            // The export is UTF-16, so it is decoded with Encoding.Unicode before checking that it
            // starts with the XML declaration.
            string file = Encoding.Unicode.GetString(Send(site.Host.Url + "CVP/Export/ExportPermission.aspx" + query, null, site.Cookies).Bytes);
            Assert.StartsWith("<?xml", file);
            string form = Send(site.Host.Url + "CVP/Import/ImportPermission.aspx" + query, null, site.Cookies).Body;
            // The regex removes the whitespace between the declaration and the root element, so
            // the root follows ?> on the same line. The text is then re-encoded as UTF-16 to match
            // the export.
            string reply = Upload("CVP/Import/ImportPermission.aspx" + query, "tasks.xml", Encoding.Unicode.GetBytes(Regex.Replace(file, @"\?>\s+<", "?><")),
                Name(form, "ConfigFileUpload"), "__VIEWSTATE", Field(form, "__VIEWSTATE"), Name(form, "OKButton"), "OK");
            Assert.Contains("window.contextSetting = { success: true, upload: true };", reply);
        }

        [Fact]
        public void TheConditionDialogOffersTheListsColumnsAndTestsAConditionsSyntax()
        {
            string page = site.Host.Url + "CVP/PermissionPart/ConditionPage.aspx?Site=" + SiteId + "&Web=" + WebId + "&List=" + ListId;
            string form = Send(page, null, site.Cookies).Body;
            Assert.Contains(">Owner (Single line of text)</option>", form);
            // The editor prefix is the column picker's full name with its last segment removed;
            // the callback's field names are built from it.
            string editor = Name(form, "ColumnPicker").Replace("$ColumnPicker", "");

            // This posts an ASP.NET client callback. __CALLBACKID names the editor control,
            // __CALLBACKPARAM asks it to Test, and the hidden fields tell it which site, web and
            // list the condition applies to.
            Func<string, string> test = condition => Send(page, Form("__VIEWSTATE", Field(form, "__VIEWSTATE"), "__CALLBACKID", editor, "__CALLBACKPARAM", "Test",
                editor + "$ConditionTextBox", condition, editor + "$SiteIDHiddenField", SiteId, editor + "$WebIDHiddenField", WebId,
                editor + "$ListIDHiddenField", ListId), site.Cookies).Body;
            Assert.Contains("\"result\": \"True\"", test("[Owner] == \"alice\""));
            // A condition naming an unknown column returns False, with that column's name as the
            // message.
            Assert.Contains("{\"result\": \"False\", \"message\": \"Nope\"}", test("[Nope] == 1"));
        }

        [Fact]
        public void TheDefaultAdministratorAddsAndDeletesAnAdministrator()
        {
            string page = site.Host.Url + "ManageAdminModule/ManageAdmin.aspx";
            string form = Send(page, null, site.Cookies).Body;
            // The name box and the Add button both have generated names, so they are found on the
            // fetched form; the button's name and value mark it as the one clicked.
            var added = Send(page, Form("__VIEWSTATE", Field(form, "__VIEWSTATE"), Name(form, "UserNameTextBox"), @"ELRIFEN\bob",
                Name(form, "AddButton"), "Add"), site.Cookies).Body;
            Assert.Contains("class=\"admin\">ELRIFEN\\bob<", added);

            // The pattern reads the delete button's postback target from its __doPostBack call,
            // whether the quote is written raw or HTML-encoded as &#39;.
            string target = Regex.Match(added, "__doPostBack\\((?:&#39;|')([^'&]+DeleteButton)").Groups[1].Value;
            // This posts back as the button would, using __EVENTTARGET and the view state of the
            // page just returned, not the first one.
            var deleted = Send(page, Form("__VIEWSTATE", Field(added, "__VIEWSTATE"), "__EVENTTARGET", target, "__EVENTARGUMENT", ""), site.Cookies).Body;
            Assert.DoesNotContain("ELRIFEN\\bob", deleted);
            Assert.Contains("class=\"admin\">ELRIFEN\\administrator<", deleted);

            // Without a session the page sends to the sign-in.
            Assert.Equal(HttpStatusCode.Found, Send(page, null, new CookieContainer()).Status);
        }

        [Fact]
        public void TheWebApplicationGridListsTheManagedWebApplicationWithItsPortButNotCentralAdministration()
        {
            // nodeJson is a JSON string that itself contains JSON, hence the escaped quotes inside
            // it.
            var grid = Send(site.Host.Url + "Services/DataGrid.asmx/GetTreeNodeItems", "{\"nodeJson\":\"{\\\"type\\\":\\\"WebApplicationTitle\\\"}\"}", site.Cookies);
            Assert.True(grid.Status == HttpStatusCode.OK, grid.Body);
            var serializer = new JavaScriptSerializer();
            // This deserializes twice. The outer reply's d property is a string, and parsing that
            // string gives the object whose Items are the grid rows.
            var items = (System.Collections.IEnumerable)serializer.Deserialize<Dictionary<string, object>>(
                (string)serializer.Deserialize<Dictionary<string, object>>(grid.Body)["d"])["Items"];
            // Assert.Single requires exactly one row, so Central Administration must not appear in
            // the grid.
            var row = (Dictionary<string, object>)Assert.Single(items.Cast<object>());
            Assert.Equal("SharePoint - 8080", row["Name"]);
            // The port must be the one the host actually got, because the fixture rewrote the
            // farm's URL to it.
            Assert.Equal(new Uri(site.Host.Url).Port, row["Port"]);
        }

        [Fact]
        public void AFormsUsersGroupsComeFromTheFormsClaimServiceOfTheManagedWebApplication()
        {
            // A claims-encoded forms login, which names the provider after the prefix.
            const string erin = "i:0#.f|fbamembers|erin";
            string service = site.Host.Url + "Services/PermissionManager.asmx/";
            // The user is added to a group first, and the finally block removes it from the site
            // collection, so the shared fixture ends unchanged.
            Send(service + "AddUsersToSharePointGroup", Form("siteId", SiteId, "webId", WebId, "groupName", "ElriFen Members", "memberJsons", "[\"" + erin + "\"]"), site.Cookies);
            try
            {
                var groups = Send(site.Host.Url + "Services/SearchManager.asmx/GetGroupsFromUser", "{\"siteId\":\"" + SiteId + "\",\"webId\":\"" + WebId + "\",\"name\":\"" + erin + "\"}", site.Cookies);
                Assert.Contains("\"SharePointGroups\":[{\"LoginName\":\"ElriFen Members\"", groups.Body);
            }
            finally
            {
                Send(service + "DeleteUsersFromSiteCollection", Form("siteId", SiteId, "webId", WebId, "userJsons", "[\"" + erin + "\"]"), site.Cookies);
            }
        }

        /// <summary>
        /// Returns the value attribute of the element with that id, or an empty string if there is
        /// none; the attributes must appear in the order id then value.
        /// </summary>
        private static string Field(string html, string name)
        {
            return Regex.Match(html, "id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value;
        }

        /// <summary>
        /// Returns the first name attribute that ends with id. WebForms adds naming-container
        /// prefixes, so a suffix match finds the control.
        /// </summary>
        private static string Name(string html, string id)
        {
            return Regex.Match(html, "name=\"([^\"]*" + id + ")\"").Groups[1].Value;
        }

        /// <summary>A multipart POST of a file (field fileField) and the other fields given by name and value, as a browser's upload.</summary>
        private string Upload(string path, string fileName, byte[] content, string fileField = "file", params string[] fields)
        {
            // A new GUID makes a boundary that cannot occur in the uploaded content.
            string boundary = "----pm" + Guid.NewGuid().ToString("N");
            var head = new StringBuilder();
            // With no extra fields given, a single field named name carries the file name.
            if (fields.Length == 0)
                fields = new[] { "name", fileName };
            // fields holds name and value pairs, so each part takes two entries; an odd count
            // would make the loop read past the end of the array.
            for (int i = 0; i < fields.Length; i += 2)
                head.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i] + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
            // Only the part headers are text. The file's bytes are written raw after them, so
            // binary content is not re-encoded.
            head.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fileField + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            var body = new MemoryStream();
            byte[] bytes = Encoding.UTF8.GetBytes(head.ToString());
            body.Write(bytes, 0, bytes.Length);
            body.Write(content, 0, content.Length);
            // The closing boundary ends with --, which marks the end of the multipart body.
            bytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            body.Write(bytes, 0, bytes.Length);
            return Send(site.Host.Url + path, body.ToArray(), "multipart/form-data; boundary=" + boundary, site.Cookies).Body;
        }

        /// <summary>
        /// Joins name and value pairs with &amp; and URL-escapes only the values; the names are
        /// written as given.
        /// </summary>
        private static string Form(params string[] pairs)
        {
            var form = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
                form.Append(i == 0 ? "" : "&").Append(pairs[i]).Append('=').Append(Uri.EscapeDataString(pairs[i + 1]));
            return form.ToString();
        }

        private class Reply
        {
            public HttpStatusCode Status;
            public byte[] Bytes;
            public string Body;
            public string Location;
            public string Disposition;
        }

        private static Reply Send(string url, string form, CookieContainer cookies)
        {
            // A body that begins with { is sent as JSON; anything else is sent as a URL-encoded
            // form. A null form means a GET.
            string type = form != null && form.StartsWith("{") ? "application/json; charset=utf-8" : "application/x-www-form-urlencoded";
            return Send(url, form == null ? null : Encoding.UTF8.GetBytes(form), type, cookies);
        }

        /// <summary>
        /// Redirects are not followed, so tests can check 302 and Location. Error statuses arrive
        /// as a WebException with a response and are returned like any other reply. Failures with
        /// no response, such as a timeout or a refused connection, are thrown.
        /// </summary>
        private static Reply Send(string url, byte[] body, string contentType, CookieContainer cookies)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = false;
            request.UserAgent = "Mozilla/5.0";
            // The timeout is 120000 ms, or two minutes, to allow for slow first requests to the
            // host.
            request.Timeout = 120000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var bytes = new MemoryStream())
            {
                // The whole body is buffered so both a byte copy and a text copy can be returned.
                response.GetResponseStream().CopyTo(bytes);
                return new Reply
                {
                    Status = response.StatusCode,
                    Bytes = bytes.ToArray(),
                    Body = Encoding.UTF8.GetString(bytes.ToArray()),
                    Location = response.Headers["Location"],
                    Disposition = response.Headers["Content-Disposition"] ?? "",
                };
            }
        }

        /// <summary>
        /// Runs one statement on its own connection. CREATE and DROP DATABASE cannot run inside a
        /// transaction block, and ExecuteNonQuery here opens none.
        /// </summary>
        private static void Execute(string sql)
        {
            using (var connection = new NpgsqlConnection(DatabaseStarter.ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }
    }
}
