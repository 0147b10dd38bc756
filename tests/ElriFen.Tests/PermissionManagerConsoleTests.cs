/*
 * Drives the Permission Manager console in a browser, using a Browser per test against the site
 * that the shared Site fixture hosts. PickTasks is the common path: it signs in through the form,
 * opens a navigation section, expands the scope tree down to the Tasks list and selects it, and
 * each test then works on that selection. Every click waits first on a JavaScript condition,
 * because the tree, grids and dialogs fill in asynchronously. xUnit shares the class fixture
 * across these tests, so any change a test makes to the site stays for the tests after it.
 */
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// The Permission Manager console (Main.aspx and its Scripts/PermissionManager.js) in headless Chromium, driven over
    /// its DevTools protocol as a user clicks: sign in, open the scope tree down to a list, view its permissions.
    /// </summary>
    public class PermissionManagerConsoleTests : IClassFixture<PermissionManagerSiteServedTests.Site>
    {
        /// <summary>
        /// This is the single Site instance that xUnit shares across the class; its Host.Url is the
        /// base for every page the browser opens.
        /// </summary>
        private readonly PermissionManagerSiteServedTests.Site site;

        public PermissionManagerConsoleTests(PermissionManagerSiteServedTests.Site site)
        {
            this.site = site;
        }

        [Fact]
        public void PickingAListInTheScopeTreeShowsItsPermissions()
        {
            using (var browser = new Browser())
            {
                // The View Permission button is clicked only once the scope grid has a row, which
                // shows the selected list has loaded.
                PickTasks(browser, "manage");
                browser.WaitFor("!!document.querySelector('#ScopeGrid tr')");
                browser.Click("document.querySelector('[id$=_ViewPermissionButton]')");
                browser.WaitFor("!!document.getElementById('ViewPermissionDialog')");
                // innerText joins table cells with tabs, which is why the expected rows below use
                // \t between name, type and level.
                string permissions = (string)browser.Run("document.getElementById('ViewPermissionDialog').innerText");

                Assert.Contains("Tasks", permissions);
                Assert.Contains("ElriFen Owners\tSharePoint Group\tFull Control", permissions);
                Assert.Contains("ElriFen Visitors\tSharePoint Group\tRead", permissions);
            }
        }

        /// <summary>Signs in with the keyboard and mouse, opens a section of the console and picks the Tasks list in its tree.</summary>
        private void PickTasks(Browser browser, string section)
        {
            // Sign-in goes through the real form in the browser, so each test gets its own session
            // cookie rather than the fixture's.
            browser.Open(site.Host.Url + "Default.aspx");
            browser.Type("document.querySelector('[id$=UserNameTextBox]')", @"ELRIFEN\administrator");
            browser.Type("document.querySelector('[id$=PasswordTextBox]')", "pw");
            browser.Click("document.querySelector('[id$=SignInButton]')");
            // This waits for three things: the redirect to Main.aspx, the console's global pm
            // object, and at least one tree label. Clicks that come earlier would find no tree.
            browser.WaitFor("location.pathname.endsWith('/Main.aspx') && !!window.pm && !!document.querySelector('.pmTreeLabel')");
            // This defines two page helpers. label(t) returns the first tree label whose text is
            // exactly t. button(t) returns the last dialog button with text t, so when dialogs
            // stack, the newest one's button is the one used.
            browser.Run("window.label = t => Array.prototype.find.call(document.querySelectorAll('.pmTreeLabel'), a => a.textContent === t);" +
                "window.button = t => Array.prototype.filter.call(document.querySelectorAll('.pmDialog button'), b => b.textContent === t).pop()");
            // The section word is matched as a substring of the navigation link's onclick handler,
            // for example manage or search.
            browser.Click("document.querySelector('#Navigation a[onclick*=" + section + "]')");
            // The first node is a resource expression that the page evaluates; the other two are
            // quoted literals. Each level is expanded by clicking the element just before its
            // label, and the loop waits for that label before clicking it.
            foreach (string node in new[] { "pm.res.Navigation_ManagePermission", "'SharePoint - 8080'", "'ElriFen'" })
            {
                browser.WaitFor("!!label(" + node + ")");
                browser.Click("label(" + node + ").previousSibling");
            }
            // Tasks is a leaf of the expanded tree, so its label itself is clicked to select it
            // rather than expanded.
            browser.WaitFor("!!label('Tasks')");
            browser.Click("label('Tasks')");
        }

        [Fact]
        public void ASearchOnAListSendsTheListsLevelAndThePermissionTypeChosen()
        {
            using (var browser = new Browser())
            {
                PickTasks(browser, "search");
                // This wraps XMLHttpRequest.send so every request body the script posts is also
                // pushed into window.sent, where the test can read it after the search.
                browser.Run("window.sent = []; var send = XMLHttpRequest.prototype.send; XMLHttpRequest.prototype.send = function (body) { sent.push(body); return send.apply(this, arguments); }");
                browser.Type("document.getElementById('SearchAccount')", "alice");
                browser.Click("document.getElementById('SearchUniqueOnly')");
                browser.Click("document.querySelector('#SearchSection button')");
                // SharePoint's content database (SQL Server) is not here: the search answers no rows.
                browser.WaitFor("!!document.querySelector('#SearchGrid table')");
                // This keeps only the bodies that carry searchParemeterForJson, parses the last
                // one and returns that field, which is itself a JSON string.
                string search = (string)browser.Run("sent.filter(b => /searchParemeterForJson/.test(b)).map(b => JSON.parse(b).searchParemeterForJson).pop()");

                // This ID must be the Tasks list's ID in the site's farm file, the same value as
                // ListId in the served-site tests.
                Assert.Contains("\"ListId\":\"6f2c1a0e-1d4b-4c55-9a0e-3b1e2f001009\"", search);
                Assert.Contains("\"SearchPermissionLevel\":\"List\",\"PermissionType\":\"OnlyUniquePermission\"", search);
                Assert.Equal("No Data Message", browser.Run("document.querySelector('#SearchGrid table').rows[1].textContent"));
            }
        }

        [Fact]
        public void BreakingAndRestoringAListsInheritanceSetsItsRowsUniqueFlag()
        {
            using (var browser = new Browser())
            {
                PickTasks(browser, "manage");
                // The list's inheritance is broken and then restored, so it ends as it began for
                // the other tests that share the fixture.
                foreach (string option in new[] { "BreakInherit", "Inherit" })
                {
                    browser.Click("document.querySelector('[id$=_ChangeInheritanceButton]')");
                    browser.WaitFor("!!document.getElementById('" + option + "')");
                    browser.Click("document.getElementById('" + option + "')");
                    browser.Click("button(pm.res.Dialog_BreakInheritance_Yes)");
                    browser.WaitFor("!!button(pm.res.Dialog_ResultDetail_Close)");
                    browser.Click("button(pm.res.Dialog_ResultDetail_Close)");

                    // A later Grant asks to break the inheritance only where the list inherits.
                    Assert.Equal(option == "BreakInherit", browser.Run("pm.node.row.HasUniquePermission"));
                }
            }
        }
    }
}
