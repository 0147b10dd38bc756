/*
 * Starts an LDAP server with two user accounts and a group that holds both, on a farm of its own.
 * It then asks the user-and-group manager, through its AOP proxy, for the group's members. The
 * constructor opens the product database and sets the proxy's log before any proxy is created.
 * Dispose clears the directory variable, stops the server, removes its folder and deletes the
 * farm's folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ElriFen.EnterpriseSolution.BLL.Log;
using ElriFen.PermissionTracking.BLL.UserAndGroupModule;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// A domain group's members as the site's Check Members asks for them (DataGrid.asmx/GetDomainUsers, 027's manager),
    /// from the directory that ELRIFEN_LDAP names for the group's domain (slapd, as in the dead-account tests).
    /// </summary>
    public class PermissionManagerDomainGroupTests : IDisposable
    {
        /// <summary>
        /// The field initializer writes and opens this farm before the constructor body runs, so
        /// its SiteId and RootWebId are ready for the query.
        /// </summary>
        private readonly PermissionManagerFarm farm = new PermissionManagerFarm();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "slapd-" + Guid.NewGuid().ToString("N"));
        private readonly Process slapd;

        public PermissionManagerDomainGroupTests()
        {
            ProductDatabase.Open();
            AopProxyWrapper.Log = new SystemLog();
            // The LDIF holds two user records from Account and a group that lists both as members
            // by their full DNs. Records are separated by blank lines.
            slapd = DeadAccountTests.StartSlapd(folder, "PM", Account("dave") + Account("erin") +
                "dn: cn=staff,dc=pm,dc=test\nobjectClass: group\ncn: staff\nsAMAccountName: staff\nmember: cn=dave,dc=pm,dc=test\nmember: cn=erin,dc=pm,dc=test\n\n");
        }

        public void Dispose()
        {
            // This is cleared so that later tests in the process don't look up a directory whose
            // server is about to be stopped.
            Environment.SetEnvironmentVariable("ELRIFEN_LDAP", null);
            AopProxyWrapper.Log = null;
            slapd.Kill();
            // Waiting for exit frees the server's files before the recursive delete of its folder.
            slapd.WaitForExit();
            Directory.Delete(folder, true);
            farm.Dispose();
        }

        private static string Account(string name)
        {
            // The record ends with a blank line, which LDIF needs between records. cn, sn and
            // sAMAccountName all take the same name.
            return "dn: cn=" + name + ",dc=pm,dc=test\nobjectClass: user\ncn: " + name + "\nsn: " + name + "\nsAMAccountName: " + name + "\n\n";
        }

        [Fact]
        public void ADomainGroupsMembersComeFromItsDomainsDirectory()
        {
            IUserAndGroupManager manager = AopProxyWrapper.GetProxy<IUserAndGroupManager>(new UserAndGroupDataGridManager());

            // The PM prefix of the group name picks the directory started under the name PM; the
            // group is then expanded to its member accounts.
            var members = manager.GetDomainUsers(farm.SiteId, farm.RootWebId, SPUrlZone.Default, "PM\\staff").Items;

            // Members are sorted before the comparison, so the test doesn't depend on the order
            // the directory returns them. Each is shown as login plus display name.
            Assert.Equal(new[] { "PM\\dave:dave", "PM\\erin:erin" }, members.Select(m => m.LoginName + ":" + m.DisplayName).OrderBy(m => m));
        }
    }
}
