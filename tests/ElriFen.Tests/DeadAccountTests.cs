using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ElriFen.EnterpriseSolution.BLL.Log;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.PermissionTracking.BLL.DeadUserModule;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using ElriFen.PermissionTracking.SystemInterface.DeadUserModule;
using Microsoft.SharePoint;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// 027's dead-account clean-up as the site's AccountManager service calls it, against OpenLDAP's slapd started on a
    /// free loopback port with a small directory of domain PM (dc=pm,dc=test), named to the code by the ELRIFEN_LDAP setting.
    /// </summary>
    public class DeadAccountTests : IDisposable
    {
        private readonly PermissionManagerFarm farm = new PermissionManagerFarm();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "slapd-" + Guid.NewGuid().ToString("N"));
        private readonly string sid = "S-1-5-21-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Process slapd;

        // The attributes and classes of Active Directory that the code reads, with their AD OIDs; objectCategory holds the
        // category's name, where AD keeps a DN that its server matches to "person"; objectSid the SID's text, where AD
        // keeps its binary form (and matches a filter's text to it).
        private const string Schema = @"
attributetype ( 1.2.840.113556.1.4.221 NAME 'sAMAccountName' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
attributetype ( 1.2.840.113556.1.4.8 NAME 'userAccountControl' EQUALITY integerMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.27 SINGLE-VALUE )
attributetype ( 1.2.840.113556.1.4.782 NAME 'objectCategory' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
attributetype ( 1.2.840.113556.1.4.146 NAME 'objectSid' EQUALITY caseIgnoreMatch SYNTAX 1.3.6.1.4.1.1466.115.121.1.15 SINGLE-VALUE )
objectclass ( 1.2.840.113556.1.5.9 NAME 'user' SUP organizationalPerson STRUCTURAL MAY ( sAMAccountName $ userAccountControl $ objectCategory $ objectSid ) )
objectclass ( 1.2.840.113556.1.5.8 NAME 'group' SUP top STRUCTURAL MUST cn MAY ( sAMAccountName $ member $ objectCategory $ objectSid ) )
";

        public DeadAccountTests()
        {
            ProductDatabase.Open();
            AopProxyWrapper.Log = new SystemLog();
            new UserProfile { Name = "PM\\admin", DisplayName = "admin", Sid = sid }.Save();

            // dave is enabled, erin disabled (userAccountControl bit 2), frank is not in the directory.
            slapd = StartSlapd(folder, "PM", Account("dave", 512) + Account("erin", 514) +
                "dn: cn=staff,dc=pm,dc=test\nobjectClass: group\ncn: staff\nsAMAccountName: staff\nobjectCategory: group\n\n");

            // Accounts of the site with a Windows SID (the manager passes over the short ones of built-in accounts).
            using (SPSite site = farm.OpenSite())
            {
                foreach (string login in new[] { "PM\\dave", "PM\\erin", "PM\\frank", "GONE\\gina" })
                {
                    site.RootWeb.SiteUsers.Add(login, "", login.Substring(login.IndexOf('\\') + 1), "");
                }
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ELRIFEN_LDAP", null);
            AopProxyWrapper.Log = null;
            if (!slapd.HasExited)
            {
                slapd.Kill();
                slapd.WaitForExit();
            }
            Directory.Delete(folder, true);
            farm.Dispose();
        }

        private static string Account(string name, int control)
        {
            return "dn: cn=" + name + ",dc=pm,dc=test\nobjectClass: user\ncn: " + name + "\nsn: " + name + "\nsAMAccountName: " + name +
                "\nobjectCategory: person\nuserAccountControl: " + control + "\n\n";
        }

        /// <summary>
        /// slapd on a free loopback port, its directory in folder: domain's naming context dc=domain,dc=test with the
        /// entries given (LDIF), named to the code for that domain by ELRIFEN_LDAP.
        /// </summary>
        internal static Process StartSlapd(string folder, string domain, string entries)
        {
            string dc = domain.ToLowerInvariant();
            Directory.CreateDirectory(Path.Combine(folder, "db"));
            File.WriteAllText(Path.Combine(folder, "ad.schema"), Schema);
            File.WriteAllText(Path.Combine(folder, "slapd.conf"), "include /etc/ldap/schema/core.schema\ninclude " + Path.Combine(folder, "ad.schema") +
                "\nmodulepath /usr/lib/ldap\nmoduleload back_mdb\ndatabase mdb\nsuffix \"dc=" + dc + ",dc=test\"\ndirectory " + Path.Combine(folder, "db") + "\nmaxsize 10485760\n");
            File.WriteAllText(Path.Combine(folder, "domain.ldif"), "dn: dc=" + dc + ",dc=test\nobjectClass: dcObject\nobjectClass: organization\no: " + domain +
                "\ndc: " + dc + "\n\n" + entries);
            Run(folder, "/usr/sbin/slapadd", "-f slapd.conf -l domain.ldif").WaitForExit();

            int port = FreePort();
            Process slapd = Run(folder, "/usr/sbin/slapd", "-d 0 -f slapd.conf -h ldap://127.0.0.1:" + port + "/");
            WaitForPort(port);
            Environment.SetEnvironmentVariable("ELRIFEN_LDAP", domain + "=127.0.0.1:" + port + "/dc=" + dc + ",dc=test");
            return slapd;
        }

        private static Process Run(string folder, string program, string arguments)
        {
            return Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = folder, UseShellExecute = false });
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitForPort(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            throw new TimeoutException("slapd did not start on port " + port);
        }

        private static string[] Logins(SPSite site)
        {
            return site.RootWeb.SiteUsers.Cast<SPUser>().Select(u => u.LoginName).ToArray();
        }

        [Fact]
        public void DeletedAndDisabledAccountsAreFoundInTheDirectoryAndRemovedFromTheSite()
        {
            IDeadUserManager manager = AopProxyWrapper.GetProxy<IDeadUserManager>(new DeadUserManager());

            // The unreachable domain GONE is passed over, as are the built-in accounts with short SIDs (PM\alice ...).
            var dead = manager.GetSiteCollectionDeadUsers(farm.SiteId, true, true).OrderBy(u => u.LoginName).ToList();
            Assert.Equal(new[] { "PM\\erin:Disabled", "PM\\frank:Deleted" }, dead.Select(u => u.LoginName + ":" + u.UserType));

            // Without the deleted ones only the directory's disabled accounts are asked for.
            DeadUserInfo disabled = Assert.Single(manager.GetSiteCollectionDeadUsers(farm.SiteId, false, true));
            Assert.Equal("PM\\erin", disabled.LoginName);

            int logId = manager.RemoveSiteCollectionDeadUsers(farm.SiteId, new List<string> { "PM\\erin", "PM\\frank" }, sid, "Root");
            using (SPSite site = farm.OpenSite())
            {
                Assert.Contains("PM\\dave", Logins(site));
                Assert.DoesNotContain("PM\\erin", Logins(site));
                Assert.DoesNotContain("PM\\frank", Logins(site));
            }
            OperationLogInfo log = OperationLogInfo.GetOperationLogInfo(logId);
            Assert.Equal(OperationLogType.DeadUser, log.OperationLogType);
            Assert.Equal("PM\\admin", log.Operator);
            Assert.Equal(new[] { "PM\\erin", "PM\\frank" }, PermissionOperationLogDetailInfo.GetPermissionOperationLogDetailInfos(log, OperationResultType.Successful)
                .Select(d => d.AccountName).OrderBy(n => n));
        }
    }
}
