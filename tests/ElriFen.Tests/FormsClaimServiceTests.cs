// 019's forms-claims service on a forms-authentication web application (claims, the zone's membership and role
// providers; the roles come from the test's role provider, set as ASP.NET's role manager would read it from
// web.config, which xunit's domain under Mono does not): a forms user ensured
// on the site keeps his claim login, so his forms roles, and the SharePoint groups they are members of, are among
// his groups.
using System;
using System.IO;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Web.Configuration;
using System.Web.Security;
using ElriFen.EnterpriseSolution.Services.Services;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    public class FormsClaimServiceTests
    {
        /// <summary>The role provider "fbaroles": erin is in the role accounting.</summary>
        public class Roles : RoleProvider
        {
            public override string ApplicationName { get; set; }
            public override string[] GetRolesForUser(string username) { return username == "erin" ? new[] { "accounting" } : new string[0]; }
            public override bool IsUserInRole(string username, string roleName) { return GetRolesForUser(username).Contains(roleName); }
            public override bool RoleExists(string roleName) { return roleName == "accounting"; }
            public override void AddUsersToRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
            public override void CreateRole(string roleName) { throw new NotSupportedException(); }
            public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) { throw new NotSupportedException(); }
            public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
            public override string[] GetAllRoles() { throw new NotSupportedException(); }
            public override string[] GetUsersInRole(string roleName) { throw new NotSupportedException(); }
            public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        }

        [Fact]
        public void AFormsUsersRolesAndTheirGroupsAreAmongHisGroups()
        {
            Guid siteId = Guid.NewGuid(), webId = Guid.NewGuid();
            string path = Path.Combine(Path.GetTempPath(), "forms-claims-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='Extranet' Url='http://127.0.0.1:8219/' UseClaimsAuthentication='TRUE'>
    <IisSettings Zone='Default' MembershipProvider='fbamembers' RoleProvider='fbaroles'/>
    <Site Id='" + siteId + @"' Url='/'>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='5' LoginName='c:0-.f|fbaroles|accounting' Name='accounting' IsDomainGroup='TRUE'/>
      </Users>
      <Groups><Group ID='6' Name='Ledger Members' Owner='1'><Member ID='5'/></Group></Groups>
      <Web Id='" + webId + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'/>
    </Site>
  </WebApplication>
</Farm>");
            try
            {
                var roleManager = new RoleManagerSection { Enabled = true };
                roleManager.Providers.Add(new ProviderSettings("fbaroles", typeof(Roles).AssemblyQualifiedName));
                typeof(System.Web.Security.Roles).GetField("config", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, roleManager);
                SPFarm.Open(path);
                var groups = new FormsClaimProviderServices().GetGroupsFromUser(siteId, webId, "i:0#.f|fbamembers|erin");

                Assert.Contains(groups, g => g.LoginName == "c:0-.f|fbaroles|accounting");
                Assert.Contains(groups, g => g.LoginName == "Ledger Members");
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
