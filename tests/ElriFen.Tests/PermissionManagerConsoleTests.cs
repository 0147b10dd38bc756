using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// The Permission Manager console (Main.aspx and its Scripts/PermissionManager.js) in headless Chromium, driven over
    /// its DevTools protocol as a user clicks: sign in, open the scope tree down to a list, view its permissions.
    /// </summary>
    public class PermissionManagerConsoleTests : IClassFixture<PermissionManagerSiteServedTests.Site>
    {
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
                browser.Open(site.Host.Url + "Default.aspx");
                browser.WaitFor("!!document.querySelector('[id$=SignInButton]')");
                browser.Run("document.querySelector('[id$=UserNameTextBox]').value = 'ELRIFEN\\\\administrator';" +
                    "document.querySelector('[id$=PasswordTextBox]').value = 'pw';" +
                    "document.querySelector('[id$=SignInButton]').click()");
                browser.WaitFor("location.pathname.endsWith('/Main.aspx') && !!window.pm && !!document.querySelector('.pmTreeLabel')");
                browser.Run("window.label = t => Array.prototype.find.call(document.querySelectorAll('.pmTreeLabel'), a => a.textContent === t)");
                foreach (string node in new[] { "pm.res.Navigation_ManagePermission", "'SharePoint - 8080'", "'ElriFen'" })
                {
                    browser.WaitFor("!!label(" + node + ")");
                    browser.Run("label(" + node + ").previousSibling.click()");
                }
                browser.WaitFor("!!label('Tasks')");
                browser.Run("label('Tasks').click()");
                browser.WaitFor("!!document.querySelector('#ScopeGrid tr')");
                browser.Run("document.querySelector('[id$=_ViewPermissionButton]').click()");
                browser.WaitFor("!!document.getElementById('ViewPermissionDialog')");
                string permissions = (string)browser.Run("document.getElementById('ViewPermissionDialog').innerText");

                Assert.Contains("Tasks", permissions);
                Assert.Contains("ElriFen Owners\tSharePoint Group\tFull Control", permissions);
                Assert.Contains("ElriFen Visitors\tSharePoint Group\tRead", permissions);
            }
        }
    }
}
