using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using ElriFen.EnterpriseSolution;
using ElriFen.EnterpriseSolution.BLL.ServerModule;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.Services;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// The Permission Manager site (016): its sign-in in a request of the site, the managers from the site's
    /// Configuration.xml (read from a copy of sites/permissionmanager with the test's default user), on a farm the test
    /// writes and the product database of the run.
    /// </summary>
    [Collection("PermissionManagerWebSite")]
    public class PermissionManagerWebSiteTests : IDisposable
    {
        private static readonly Guid WebApplicationId = Guid.NewGuid();
        private static readonly Guid SiteId = Guid.NewGuid();
        private static readonly Guid RootWebId = Guid.NewGuid();
        private static readonly Guid DocumentsId = Guid.NewGuid();
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "pmsite-" + Guid.NewGuid().ToString("N"));
        private static readonly object Started = Start();

        public PermissionManagerWebSiteTests()
        {
            ProductDatabase.Open();
            WriteFarm();
        }

        public void Dispose()
        {
            HttpContext.Current = null;
        }

        /// <summary>The site's web root: its Configuration.xml, and an Update.xml naming the farm's PM\admin as the default user.</summary>
        private static object Start()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Configuration"));
            string site = Path.Combine(RunningHost.RepositoryRoot, "sites", "permissionmanager");
            File.Copy(Path.Combine(site, "Configuration.xml"), Path.Combine(Root, "Configuration.xml"));
            File.WriteAllText(Path.Combine(Root, "Configuration", "Update.xml"),
                File.ReadAllText(Path.Combine(site, "Configuration", "Update.xml")).Replace(@"ELRIFEN\administrator", @"PM\admin"));
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Directory.Delete(Root, true);
            // The serializer's defaults are read outside a request, as in a hosted site's first request.
            HttpContext.Current = null;
            new System.Web.Script.Serialization.JavaScriptSerializer();
            // The site's objects from its Configuration.xml, as the first request of the site reads them.
            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Root);
            try
            {
                IocContext.GetInstance(null);
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
            return null;
        }

        private static void WriteFarm()
        {
            string path = Path.Combine(Root, "farm.xml");
            File.WriteAllText(path, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='PM\admin' Administrators='PM\admin' BuildVersion='14.0.0.0' LogLocation='" + Path.Combine(Root, "LOGS") + @"'>
  <Servers><Server Id='" + Guid.NewGuid() + @"' Name='WFE1' Role='WebFrontEnd' /></Servers>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='Central Administration' Url='http://ca.test/' Administration='TRUE'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/' Owner='PM\admin'><Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Central Administration' /></Site>
  </WebApplication>
  <WebApplication Id='" + WebApplicationId + @"' Name='SharePoint - pm' Url='http://pm.test/'>
    <Site Id='" + SiteId + @"' Url='/' Owner='PM\admin'>
      <Web Id='" + RootWebId + @"' Url='/' Title='Root' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments>
          <RoleAssignment Principal='4'><Binding RoleDefinition='1073741829' /></RoleAssignment>
          <RoleAssignment Principal='5'><Binding RoleDefinition='1073741826' /></RoleAssignment>
        </RoleAssignments>
        <List Id='" + DocumentsId + @"' Title='Documents' Url='Documents' BaseTemplate='101' BaseType='1' NextId='2'>
          <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
          <Views><View ID='" + Guid.NewGuid() + @"' DisplayName='All Documents' Url='Documents/Forms/AllItems.aspx' DefaultView='TRUE'/></Views>
        </List>
      </Web>
      <Users>
        <User ID='1' LoginName='PM\admin' Name='Ada Admin' Email='admin@pm.test' IsSiteAdmin='TRUE' Sid='S-1-5-21-1' />
        <User ID='2' LoginName='PM\alice' Name='Alice' Email='alice@pm.test' Sid='S-1-5-21-2' />
      </Users>
      <Groups>
        <Group ID='4' Name='Root Owners' Description='Full control' Owner='1'><Member ID='1' /></Group>
        <Group ID='5' Name='Root Visitors' Description='Read' Owner='1'><Member ID='2' /></Group>
      </Groups>
      <RoleDefinitions>
        <RoleDefinition ID='1073741829' Name='Full Control' Type='Administrator' BasePermissions='FullMask' Order='1' />
        <RoleDefinition ID='1073741826' Name='Read' Type='Reader' BasePermissions='ViewListItems, OpenItems, ViewVersions, ViewFormPages, Open, ViewPages, BrowseUserInfo' Order='128' />
      </RoleDefinitions>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(path);
        }

        /// <summary>A request of the site at the path, with a session and the cookies given.</summary>
        private static HttpContext Request(string path, params HttpCookie[] cookies)
        {
            // Cookies are made outside a request: ASP.NET reads their defaults from the web configuration of a hosted site only.
            HttpContext.Current = null;
            cookies = cookies.Concat(new[] { new HttpCookie(LanguageManage.CookieName, "en-US") }).ToArray();
            var context = new HttpContext(new HttpRequest(path, "http://127.0.0.1/" + path, string.Empty), new HttpResponse(new StringWriter()));
            foreach (HttpCookie cookie in cookies)
                context.Request.Cookies.Add(cookie);
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }

        private static void SignIn(string loginName, string password)
        {
            HttpContext context = HttpContext.Current;
            HttpContext.Current = null;
            try
            {
                AdministratorSignIn.SignIn(context, @"PM\admin", loginName, password);
            }
            finally
            {
                HttpContext.Current = context;
            }
        }

        [Fact]
        public void SignInSetsTheSessionAndTheCookieOfTheAdministrator()
        {
            Request("Default.aspx");
            Assert.Throws<InVaildUserOrPwdException>(() => SignIn(@"PM\nobody", "secret"));
            Assert.Throws<InVaildUserOrPwdException>(() => SignIn(@"PM\admin", ""));
            // alice is a Windows account of the farm but no administrator of the site (the default one is PM\admin).
            Assert.Throws<NonAdminException>(() => SignIn(@"PM\alice", "secret"));

            HttpContext context = Request("Default.aspx");
            SignIn(@"PM\admin", "secret");

            Assert.Equal("S-1-5-21-1", context.Session[SessionParams.Sid]);
            Assert.Equal(@"PM\admin", context.Session[SessionParams.UserLoginName]);
            string[] cookie = Encoding.UTF8.GetString(Convert.FromBase64String(context.Response.Cookies["SecurableSid"].Value)).Split('|');
            Assert.Equal(@"PM\admin", cookie[0]);
            var users = (IUser)IocContext.GetInstance(context.Server).ApplicationContext[IocParams.UserManager];
            Assert.Equal("S-1-5-21-1", users.GetSid(@"PM\admin", cookie[1]));
            var admins = (IAdmin)IocContext.GetInstance(context.Server).ApplicationContext[IocParams.AdminManager];
            Assert.True(admins.GetUser("S-1-5-21-1").IsDefaultAdmin);

            // A second sign-in gives a new token: the first one no longer opens the services.
            Request("Default.aspx");
            SignIn(@"PM\admin", "secret");
            Assert.Equal(string.Empty, users.GetSid(@"PM\admin", cookie[1]));
        }
    }
}
