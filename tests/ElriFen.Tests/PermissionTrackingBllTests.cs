/*
 * Drives the permission-tracking business managers end to end on a SharePoint farm. Each test
 * wraps a manager in AopProxyWrapper.GetProxy and hands it JSON rows that name a scope, plus the
 * operator's SID. It then reads the farm back through SPSite, and the operation log back through
 * its entity classes. The constructor sets up state that every test shares: the run's database,
 * the static interceptor log and an operator profile with a fresh SID. The assertions expect the
 * farm's starting content: a Tasks list on a team web that inherits its permissions, and a Root
 * Members group holding Contribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Castle.ActiveRecord;
using ElriFen.Core.Aop.DependencyInjection;
using ElriFen.EnterpriseSolution.BLL.Log;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.PermissionTracking.BLL.ChangeInheritanceModule;
using ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule;
using ElriFen.PermissionTracking.BLL.ExportImportModule;
using ElriFen.PermissionTracking.BLL.GroupModule;
using ElriFen.PermissionTracking.BLL.PermissionLevelModule;
using ElriFen.PermissionTracking.BLL.RelationshipReportModule;
using ElriFen.PermissionTracking.BLL.TreeModule;
using ElriFen.PermissionTracking.SystemInterface.CloneAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.CriteriaExpressionModule;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.PermissionTracking.SystemInterface.GroupModule;
using ElriFen.PermissionTracking.SystemInterface.RelationshipReportModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using Microsoft.SharePoint.Administration;
using ElriFen.PermissionTracking.BLL.GrantAccountPermissionModule;
using ElriFen.PermissionTracking.BLL.OperationLogModule;
using ElriFen.PermissionTracking.BLL.PermissionSetModule;
using ElriFen.PermissionTracking.BLL.RemovePermissionModule;
using ElriFen.PermissionTracking.Core.Aop.AopProxy;
using ElriFen.PermissionTracking.SystemInterface.ChangeInheritanceModule;
using ElriFen.PermissionTracking.SystemInterface.GrantAccountPermissionModule;
using ElriFen.PermissionTracking.SystemInterface.OperationLogModule;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.RemovePermissionModule;
using ElriFen.PermissionTracking.SystemInterface.ViewPermissionModule;
using Microsoft.SharePoint;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// 027's managers as the Permission Manager site calls them: proxied with 028's interceptors (AopProxyWrapper), on a
    /// farm the test writes and a database of the test run; the operator is a UserProfile row found by its SID.
    /// </summary>
    public class PermissionTrackingBllTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a farm of its own, and
        /// Dispose releases it; the database, unlike the farm, lives for the whole run.
        /// </summary>
        private readonly PermissionManagerFarm farm = new PermissionManagerFarm();
        /// <summary>
        /// A SID made unique for each instance, for example "S-1-5-21-3f2a9c1b" from the first
        /// eight hex digits of a new GUID. Profiles saved by earlier tests stay in the shared
        /// database, so a fixed SID could match more than one UserProfile row.
        /// </summary>
        private readonly string sid = "S-1-5-21-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public PermissionTrackingBllTests()
        {
            // Creates and initialises the database only on the first call in the run, through
            // ProductDatabase's Lazy; later constructors reuse it.
            ProductDatabase.Open();
            // The proxies' interceptors write through this static property, so it must be set
            // before any GetProxy call in the tests.
            AopProxyWrapper.Log = new SystemLog();
            // The managers resolve the operator of their log entries from this SID, which is why
            // OperationLogsAreWrittenReadAndCleared expects the name "PM\admin".
            new UserProfile { Name = "PM\\admin", DisplayName = "admin", Sid = sid }.Save();
        }

        public void Dispose()
        {
            // The log is static, so it is cleared here to keep it from outliving this test
            // instance.
            AopProxyWrapper.Log = null;
            farm.Dispose();
        }

        /// <summary>
        /// Builds one data-grid row as the site posts it, with ItemType List and the site id taken
        /// from the farm. The title is inserted as given, with no JSON escaping.
        /// </summary>
        private string ListRowJson(Guid webId, Guid listId, string title)
        {
            return "{\"ItemType\":\"List\",\"Id\":\"" + listId + "\",\"SiteId\":\"" + farm.SiteId + "\",\"WebId\":\"" + webId + "\",\"UrlZone\":\"Default\",\"Title\":\"" + title + "\"}";
        }

        /// <summary>
        /// ChangeInheritance takes parsed rows rather than the JSON text; JavaScriptSerializer
        /// turns each JSON object into a Dictionary&lt;string, object&gt;.
        /// </summary>
        private IList<object> Items(string json)
        {
            return new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<List<object>>(json);
        }

        /// <summary>
        /// The Tasks list lives on the team web, not on the root web, so the web is opened by its
        /// id first.
        /// </summary>
        private SPList Tasks(SPSite site)
        {
            return site.OpenWeb(farm.TeamWebId).Lists[farm.TasksId];
        }

        /// <summary>
        /// Gathers the names of every role definition bound to assignments whose member login
        /// matches, ignoring case. A group's assignment matches on the group's name, and an account
        /// with no assignment gives an empty array, which Assert.Empty checks.
        /// </summary>
        private static string[] Levels(SPSecurableObject securable, string login)
        {
            return securable.RoleAssignments.Cast<SPRoleAssignment>()
                .Where(a => string.Equals(a.Member.LoginName, login, StringComparison.OrdinalIgnoreCase))
                .SelectMany(a => a.RoleDefinitionBindings.Cast<SPRoleDefinition>().Select(d => d.Name)).ToArray();
        }

        [Fact]
        public void InheritanceIsBrokenAndRestoredOnAList()
        {
            // Calls go through the proxy so the interceptors run around the manager as they do on
            // the site.
            IChangeInheritanceManager manager = AopProxyWrapper.GetProxy<IChangeInheritanceManager>(new ChangeInheritanceManager());
            var items = Items("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]");

            // The flag true breaks inheritance, and the result is the id of the operation log row.
            // On failure, the assertion message lists every system log entry, to show why no row
            // was written.
            int logId = manager.ChangeInheritance(items, true, sid);
            Assert.True(logId > 0, string.Join("\n", ElriFen.EnterpriseSolution.DAL.Entities.LogModule.LogInfo.GetAllLogInfos().Select(l => l.Content)));
            using (SPSite site = farm.OpenSite())
            {
                SPList tasks = Tasks(site);
                // Breaking inheritance must give the list its own role assignments.
                Assert.True(tasks.HasUniqueRoleAssignments);
                // The inherited assignments are copied when the inheritance is broken.
                Assert.Equal(new[] { "Contribute" }, Levels(tasks, "Root Members"));
            }
            // The log row written for the call records its kind as ChangeInheritance.
            Assert.Equal(OperationLogType.ChangeInheritance, OperationLogInfo.GetOperationLogInfo(logId).OperationLogType);

            // With false the same rows get their inheritance back, and the list's own assignments
            // are dropped.
            manager.ChangeInheritance(items, false, sid);
            using (SPSite site = farm.OpenSite())
            {
                Assert.False(Tasks(site).HasUniqueRoleAssignments);
            }
        }

        [Fact]
        public void APermissionLevelIsGrantedToAnAccountAndRemovedAgain()
        {
            // The grant manager is given its own SystemLog and an inheritance manager.
            IGrantAccountPermissionManager grant = AopProxyWrapper.GetProxy<IGrantAccountPermissionManager>(
                new GrantAccountPermissionManager(new SystemLog(), new ChangeInheritanceManager()));
            string items = "[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]";
            // The account to grant, given by login and SID, as the site's people picker would pass
            // it.
            var carol = new List<PrincipalProfile> { new PrincipalProfile("PM\\carol", "S-1-5-21-7") };
            // The site breaks the inheritance of the selected scopes before it grants on them.
            AopProxyWrapper.GetProxy<IChangeInheritanceManager>(new ChangeInheritanceManager()).ChangeInheritance(Items(items), true, sid);

            // A direct grant of Contribute, named by id and display name, with an empty group
            // list, because GrantType.Directly adds no group membership.
            grant.GrantAccountPermission(items, GrantType.Directly, carol, new List<PermissionLevelInfo> { new PermissionLevelInfo(1073741827, "Contribute") }, new List<GroupProfile>(), sid);

            using (SPSite site = farm.OpenSite())
            {
                SPList tasks = Tasks(site);
                // The granted account now holds exactly the one level on the list.
                Assert.Equal(new[] { "Contribute" }, Levels(tasks, "PM\\carol"));
            }

            // A fresh proxy, since removal goes through its own manager.
            IRemovePermissionManager remove = AopProxyWrapper.GetProxy<IRemovePermissionManager>(new RemovePermissionManager());
            // The two flags are the reverse of those in the group-removal tests below. Here the
            // account's direct level goes, as the next assertions check.
            remove.RemoveUserPermission(items, false, true, carol, sid);
            using (SPSite site = farm.OpenSite())
            {
                Assert.Empty(Levels(Tasks(site), "PM\\carol"));
                // The group assignment copied when inheritance was broken must survive removing
                // the account.
                Assert.Equal(new[] { "Contribute" }, Levels(Tasks(site), "Root Members"));
            }
        }

        [Fact]
        public void OperationLogsAreWrittenReadAndCleared()
        {
            // Log-clearing manager, used both before and after the operation under test.
            IOperationLogManager logs = AopProxyWrapper.GetProxy<IOperationLogManager>(new OperationLogManager());
            // The database is shared by the whole run, so the logs of earlier tests are cleared
            // first or the count below would include them.
            logs.ClearAllLogs();
            IChangeInheritanceManager manager = AopProxyWrapper.GetProxy<IChangeInheritanceManager>(new ChangeInheritanceManager());
            manager.ChangeInheritance(Items("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]"), true, sid);

            // Page 0 with room for 10 entries; ItemCount 1 means the inheritance change wrote
            // exactly one log row.
            PageInfo page = logs.GetPageItemInfo(0, 10);
            Assert.Equal(1, page.ItemCount);
            PageItemInfo entry = Assert.Single(page.PageItemInfos);
            // The operator is shown by the profile's name, found from the SID passed to the
            // manager.
            Assert.Equal("PM\\admin", entry.Operator);

            logs.ClearAllLogs();
            // After clearing, the same query counts no rows.
            Assert.Equal(0, logs.GetPageItemInfo(0, 10).ItemCount);
        }

        /// <summary>
        /// Gives a login one level directly on a list, working on the farm itself and bypassing the
        /// managers, to set up a test's starting state.
        /// </summary>
        private void GiveDirectly(Guid listId, Guid webId, string login, string level)
        {
            using (SPSite site = farm.OpenSite())
            using (SPWeb web = site.OpenWeb(webId))
            {
                SPList list = web.Lists[listId];
                // Only a list that still inherits is broken, so a second call does not copy the
                // assignments again.
                if (!list.HasUniqueRoleAssignments)
                {
                    // true copies the inherited assignments, which keeps Root Members' Contribute
                    // on the list; several tests assert that it is still there.
                    list.BreakRoleInheritance(true);
                }
                // EnsureUser adds the login to the site's users when it is missing, so the
                // assignment has a principal to point at.
                var assignment = new SPRoleAssignment(web.EnsureUser(login));
                assignment.RoleDefinitionBindings.Add(web.RoleDefinitions[level]);
                list.RoleAssignments.Add(assignment);
            }
        }

        [Fact]
        public void AnAccountsDirectPermissionsAndGroupsAreClonedToAnother()
        {
            // The source account gets Read directly on Tasks; it also belongs to Root Members, as
            // the group assertion below relies on.
            GiveDirectly(farm.TasksId, farm.TeamWebId, "PM\\alice", "Read");
            // This manager takes the operator's SID as a property rather than as a call argument.
            var manager = new CloneAccountPermissionManager(new SystemLog()) { Sid = sid };
            // The SID-carrying instance is wrapped after the property is set.
            ICloneAccountPermissionManager clone = AopProxyWrapper.GetProxy<ICloneAccountPermissionManager>(manager);

            // Clones from the source account onto one target over the Tasks row, with flags true,
            // true, false. The assertions show that both the direct level and the group membership
            // reach the target.
            clone.CloneAccountPermisson("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]", true, true, false,
                new PrincipalProfile("PM\\alice", "S-1-5-21-2"), new List<PrincipalProfile> { new PrincipalProfile("PM\\carol", "S-1-5-21-7") });

            using (SPSite site = farm.OpenSite())
            {
                Assert.Equal(new[] { "Read" }, Levels(Tasks(site), "PM\\carol"));
                // The target was added to the source's site group, not only given its levels.
                Assert.Contains(site.RootWeb.SiteGroups["Root Members"].Users.Cast<SPUser>(), u => u.LoginName == "PM\\carol");
            }
            // Exactly one ClonePermission log row is written, and it carries the operator's name.
            Assert.Single(OperationLogInfo.GetOperationLogInfos(OperationLogType.ClonePermission), l => l.Operator == "PM\\admin");
        }

        [Fact]
        public void APermissionSetIsExportedAndImportedOnAnotherList()
        {
            // An account with a direct level on Tasks, so that the export has a principal of its
            // own to carry.
            GiveDirectly(farm.TasksId, farm.TeamWebId, "PM\\carol", "Read");
            IPermissionExportManager export = AopProxyWrapper.GetProxy<IPermissionExportManager>(new PermissionExportManager());
            // The export gives XML text that names each principal and level on the selected
            // scopes.
            string xml = export.GetExportSerializedString("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]");
            Assert.Contains("PM\\carol", xml);
            string file = System.IO.Path.Combine(farm.Folder, "tasks.spb");
            // The import reads a file holding the XML as Base64 of its UTF-8 bytes, the form
            // written here.
            System.IO.File.WriteAllText(file, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xml)));

            IPermissionImportManager import = AopProxyWrapper.GetProxy<IPermissionImportManager>(new PermissionImportManager(new ChangeInheritanceManager()));
            // GetPermissionSets reads the file back into principal and level pairs without
            // changing the farm.
            Assert.Contains(import.GetPermissionSets(file), p => p.PricipleName == "PM\\carol" && p.Permission == "Read");
            import.ImportPermissionSets(file, true, "[" + ListRowJson(farm.RootWebId, farm.DocumentsId, "Documents").Replace("\"List\"", "\"List\"") + "]", sid);

            using (SPSite site = farm.OpenSite())
            {
                SPList documents = site.RootWeb.Lists[farm.DocumentsId];
                // Importing with the flag true left the target list with its own role assignments.
                Assert.True(documents.HasUniqueRoleAssignments);
                // The account's Read from the Tasks list now stands on the Documents list in the
                // root web.
                Assert.Equal(new[] { "Read" }, Levels(documents, "PM\\carol"));
            }
        }

        [Fact]
        public void PermissionLevelsOfTheSiteAndOfAGroupAreListed()
        {
            IPermissionLevelManager levels = AopProxyWrapper.GetProxy<IPermissionLevelManager>(new PermissionLevelManager());

            // Lists the site's levels in the Default zone; the Contribute entry carries the id
            // used by the grant tests.
            List<PermissionLevelInfo> all = levels.GetAllPermissionLevels(farm.SiteId, farm.RootWebId, SPUrlZone.Default);
            Assert.Contains(all, l => l.DisplayName == "Contribute" && l.Id == 1073741827);
            // Reads a group's levels by the group's name on the root web; Root Members holds
            // Contribute alone.
            Assert.Equal(new[] { "Contribute" }, levels.GetGroupPermissionLevels(farm.SiteId, farm.RootWebId, "Root Members").Select(l => l.DisplayName).ToArray());
            // Maps a level id back to its name.
            Assert.Equal("Read", levels.GetPermissionLevelName(farm.SiteId, farm.RootWebId, 1073741826, SPUrlZone.Default));
            // 42 is an id with no level on this site, so the answer is false.
            Assert.False(levels.IsPermissionLevelExists(farm.SiteId, farm.RootWebId, 42, SPUrlZone.Default));
        }

        [Fact]
        public void GroupsAreCreatedAndTheirMembersAddedAndRemoved()
        {
            IGroupManager groups = AopProxyWrapper.GetProxy<IGroupManager>(new GroupManager());
            // Creates a group with a description, an owner given as a LoginName and PrincialType
            // dictionary, and one member. Its levels are given as Id and DisplayName dictionaries,
            // so the new group gets Read on the web.
            groups.CreateSharePointGroup(farm.SiteId, farm.RootWebId, "Auditors", "Reads everything",
                new Dictionary<string, string> { { "LoginName", "PM\\admin" }, { "PrincialType", "1" } }, new List<string> { "PM\\bob" },
                new List<Dictionary<string, string>> { new Dictionary<string, string> { { "Id", "1073741826" }, { "DisplayName", "Read" } } }, sid);

            IGroupMemberManager members = AopProxyWrapper.GetProxy<IGroupMemberManager>(new GroupMemberManager());
            // A second member is added to the existing group through the member manager.
            members.AddUsersToSharePointGroup(farm.SiteId, farm.RootWebId, "Auditors", new List<string> { "PM\\carol" }, sid);
            using (SPSite site = farm.OpenSite())
            {
                SPGroup auditors = site.RootWeb.SiteGroups["Auditors"];
                // Sorted, because the order of the group's Users is not what the test checks.
                Assert.Equal(new[] { "PM\\bob", "PM\\carol" }, auditors.Users.Cast<SPUser>().Select(u => u.LoginName).OrderBy(n => n).ToArray());
                // The group's level is bound on the root web itself, under the group's name.
                Assert.Equal(new[] { "Read" }, Levels(site.RootWeb, "Auditors"));
            }

            // Only the named member leaves; the group and its other member stay.
            members.DeleteUsersFromSharePointGroup(farm.SiteId, farm.RootWebId, "Auditors", new List<string> { "PM\\bob" }, sid);
            using (SPSite site = farm.OpenSite())
            {
                Assert.Equal(new[] { "PM\\carol" }, site.RootWeb.SiteGroups["Auditors"].Users.Cast<SPUser>().Select(u => u.LoginName).ToArray());
            }
        }

        [Fact]
        public void TheScopeTreeListsASitesSubSitesAndLists()
        {
            // Tree manager whose proxy expands the nodes the scope tree asks for.
            ITreeManager tree = AopProxyWrapper.GetProxy<ITreeManager>(new TreeManager(100));
            // The root web as the tree's client would send it: ids as strings, type as the enum's
            // name, and the URL zone.
            var root = new TreeNode { id = farm.RootWebId.ToString(), webId = farm.RootWebId.ToString(), siteId = farm.SiteId.ToString(), type = TreeNodeType.Web.ToString(), urlZone = "Default", label = "Root" };

            // Expands one level below the root web.
            List<TreeNode> children = tree.GetChildrenNodes(root, TreeType.Scope);

            // The root web's own lists appear directly as children, with their list ids.
            Assert.Contains(children, n => n.label == "Documents" && n.listId == farm.DocumentsId.ToString());
            // Sub-sites are not listed directly; they sit under a single AllSubSites node, which
            // is expanded next.
            TreeNode subSites = Assert.Single(children, n => n.type == TreeNodeType.AllSubSites.ToString());
            // Expanding that node gives the team web with its web id.
            Assert.Contains(tree.GetChildrenNodes(subSites, TreeType.Scope), n => n.label == "Team" && n.webId == farm.TeamWebId.ToString());
        }

        [Fact]
        public void TheRelationshipReportListsWhoHasWhichLevelOnAScope()
        {
            // A direct level, so the report has an account row as well as the inherited group row.
            GiveDirectly(farm.TasksId, farm.TeamWebId, "PM\\carol", "Read");
            // The report manager for a single selected scope.
            IPermissionRelationshipReportManager report = AopProxyWrapper.GetProxy<IPermissionRelationshipReportManager>(new SingleScopeRelationshipReportManager());

            // One list scope with empty account and level criteria and PermissionInheritance.All,
            // so every principal with a level on Tasks is reported.
            System.Data.DataTable table = report.GetRelationshipReport(
                new List<ScopeCriteria> { new ScopeCriteria(TreeNodeType.List, farm.SiteId, farm.TeamWebId, farm.TasksId) },
                new List<AccountCriteria>(), new List<PermissionLevelCriteria>(), PermissionInheritance.All, "PM\\admin", SPUrlZone.Default);

            Assert.NotNull(table);
            var rows = table.Rows.Cast<System.Data.DataRow>().ToList();
            // Rows are matched on their cell values, whatever the table's column names and order.
            Assert.Contains(rows, r => r.ItemArray.Contains("PM\\carol") && r.ItemArray.Contains("Read"));
            // The group assignment copied when inheritance broke also shows in the report.
            Assert.Contains(rows, r => r.ItemArray.Contains("Root Members") && r.ItemArray.Contains("Contribute"));
        }

        [Fact]
        public void TheRelationshipReportOfAnAccountAndAGroupWithoutALevelThereListsTheAccount()
        {
            GiveDirectly(farm.TasksId, farm.TeamWebId, "PM\\carol", "Read");
            using (SPSite site = farm.OpenSite())
            {
                // A site group with no level anywhere on Tasks, made only to be named as a
                // criterion.
                site.RootWeb.SiteGroups.Add("Auditors", site.RootWeb.SiteUsers["PM\\admin"], null, "");
            }
            IPermissionRelationshipReportManager report = AopProxyWrapper.GetProxy<IPermissionRelationshipReportManager>(new SingleScopeRelationshipReportManager());

            // An account criterion and a group criterion together; the group has no level on the
            // list, yet the account's row must still appear.
            System.Data.DataTable table = report.GetRelationshipReport(
                new List<ScopeCriteria> { new ScopeCriteria(TreeNodeType.List, farm.SiteId, farm.TeamWebId, farm.TasksId) },
                new List<AccountCriteria> { new AccountCriteria("PM\\carol", false), new AccountCriteria("Auditors", true) },
                new List<PermissionLevelCriteria>(), PermissionInheritance.All, "PM\\admin", SPUrlZone.Default);

            Assert.Contains(table.Rows.Cast<System.Data.DataRow>(), r => r.ItemArray.Contains("PM\\carol") && r.ItemArray.Contains("Read"));
        }

        [Fact]
        public void RemovingAUserFromHisGroupsKeepsTheGroupsAndTheirOtherMembers()
        {
            using (SPSite site = farm.OpenSite())
            {
                // A second member joins Root Members, so the test can show that removal leaves the
                // group and its other members in place.
                site.RootWeb.SiteGroups["Root Members"].AddUser(site.RootWeb.SiteUsers["PM\\bob"]);
            }
            // Manager used to take the account out of its site groups.
            IRemovePermissionManager remove = AopProxyWrapper.GetProxy<IRemovePermissionManager>(new RemovePermissionManager());

            // The flags true, false take the account out of its site groups instead of removing
            // direct levels.
            remove.RemoveUserPermission("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]", true, false,
                new List<PrincipalProfile> { new PrincipalProfile("PM\\alice", "S-1-5-21-2") }, sid);

            using (SPSite site = farm.OpenSite())
            {
                // The removed account belongs to no group afterwards.
                Assert.Equal(0, site.RootWeb.SiteUsers["PM\\alice"].Groups.Count);
                // Root Members keeps only the member added above.
                Assert.Equal(new[] { "PM\\bob" }, site.RootWeb.SiteGroups["Root Members"].Users.Cast<SPUser>().Select(u => u.LoginName).ToArray());
                // Three site groups remain, the count the farm starts with, so no group was
                // deleted along with the membership.
                Assert.Equal(3, site.RootWeb.SiteGroups.Count);
            }
        }

        [Fact]
        public void RemovingAUserFromHisGroupsReachesEachSelectedSiteCollection()
        {
            // A second site collection is added to the saved farm file, with the same account as a
            // group member there.
            Guid twoSiteId = Guid.NewGuid(), twoWebId = Guid.NewGuid();
            string path = Path.Combine(farm.Folder, "farm.xml");
            var xml = XDocument.Load(path);
            // The new Site element brings its own root web, its users (including the account by
            // its SID) and a group holding user 2.
            xml.Root.Element("WebApplication").Add(XElement.Parse("<Site Id='" + twoSiteId + "' Url='/sites/two' Owner='PM\\admin'><Web Id='" + twoWebId + "' Url='/sites/two' Title='Two' />"
                + "<Users><User ID='1' LoginName='PM\\admin' Name='admin' IsSiteAdmin='TRUE' Sid='S-1-5-21-1' /><User ID='2' LoginName='PM\\alice' Name='alice' Sid='S-1-5-21-2' /></Users>"
                + "<Groups><Group ID='3' Name='Two Members' Owner='1'><Member ID='2' /></Group></Groups></Site>"));
            xml.Save(path);
            // Reloads the farm from the changed file so that new SPSite(twoSiteId) below can find
            // the second site.
            SPFarm.Open(path);
            IRemovePermissionManager remove = AopProxyWrapper.GetProxy<IRemovePermissionManager>(new RemovePermissionManager());

            // Two rows: the Tasks list and a SiteCollection row for the new site. Each site
            // collection the rows reach must lose the account from its groups.
            remove.RemoveUserPermission("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + ",{\"ItemType\":\"" + DataGridItemType.SiteCollection + "\",\"Id\":\"" + twoSiteId + "\",\"SiteId\":\"" + twoSiteId
                + "\",\"WebId\":\"" + twoWebId + "\",\"UrlZone\":\"Default\",\"Title\":\"Two\"}]", true, false,
                new List<PrincipalProfile> { new PrincipalProfile("PM\\alice", "S-1-5-21-2") }, sid);

            using (SPSite site = farm.OpenSite())
                Assert.Equal(0, site.RootWeb.SiteUsers["PM\\alice"].Groups.Count);
            // The second site is opened by its id rather than through the farm helper, which opens
            // the first site.
            using (SPSite site = new SPSite(twoSiteId))
                Assert.Equal(0, site.RootWeb.SiteUsers["PM\\alice"].Groups.Count);
        }

        [Fact]
        public void AGroupAmongTheAccountsDoesNotStopTheOthersLeavingTheirGroups()
        {
            // Manager used for a removal whose account list mixes a group with a user.
            IRemovePermissionManager remove = AopProxyWrapper.GetProxy<IRemovePermissionManager>(new RemovePermissionManager());

            // The first principal is a group given by name with an empty SID; the user after it
            // must still leave its groups.
            remove.RemoveUserPermission("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]", true, false,
                new List<PrincipalProfile> { new PrincipalProfile("Root Visitors", ""), new PrincipalProfile("PM\\alice", "S-1-5-21-2") }, sid);

            using (SPSite site = farm.OpenSite())
            {
                Assert.Equal(0, site.RootWeb.SiteUsers["PM\\alice"].Groups.Count);
            }
        }

        [Fact]
        public void AGroupGivenALevelOnTheListAloneIsExportedAndImportedUnderItsOwnName()
        {
            using (SPSite site = farm.OpenSite())
            {
                // "Members" is a part of "Root Members", and the team web (which inherits) gives it nothing.
                site.RootWeb.SiteGroups.Add("Members", site.RootWeb.SiteUsers["PM\\admin"], null, "");
                // The list leaves inheritance, keeping its copied assignments, and the group gets
                // Read on this list alone.
                SPList tasks = Tasks(site);
                tasks.BreakRoleInheritance(true);
                var assignment = new SPRoleAssignment(site.RootWeb.SiteGroups["Members"]);
                assignment.RoleDefinitionBindings.Add(site.RootWeb.RoleDefinitions["Read"]);
                tasks.RoleAssignments.Add(assignment);
            }
            // Exports the Tasks list's role assignments.
            string xml = AopProxyWrapper.GetProxy<IPermissionExportManager>(new PermissionExportManager()).GetExportSerializedString("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]");
            string file = System.IO.Path.Combine(farm.Folder, "tasks.spb");
            // The import file is written as Base64 of the XML's UTF-8 bytes.
            System.IO.File.WriteAllText(file, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xml)));

            // The import must bind the level to the group by its own name, not to the group whose
            // name contains it.
            AopProxyWrapper.GetProxy<IPermissionImportManager>(new PermissionImportManager(new ChangeInheritanceManager()))
                .ImportPermissionSets(file, true, "[" + ListRowJson(farm.RootWebId, farm.DocumentsId, "Documents") + "]", sid);

            using (SPSite site = farm.OpenSite())
            {
                SPList documents = site.RootWeb.Lists[farm.DocumentsId];
                // Only the group's own Read is on Documents, not Root Members' Contribute.
                Assert.Equal(new[] { "Read" }, Levels(documents, "Members"));
                // Root Members keeps the Contribute it had before the import.
                Assert.Equal(new[] { "Contribute" }, Levels(documents, "Root Members"));
            }
        }

        [Fact]
        public void ADeletedGroupsRoleAssignmentsGoWithItAndItsScopesPermissionSetsImportAfterwards()
        {
            GiveDirectly(farm.TasksId, farm.TeamWebId, "PM\\carol", "Read");
            IGroupManager groups = AopProxyWrapper.GetProxy<IGroupManager>(new GroupManager());
            // Deletes Root Visitors, named by id 6 and name.
            groups.DeleteSharePointGroup(farm.SiteId, farm.RootWebId, new List<Dictionary<string, string>> { new Dictionary<string, string> { { "Id", "6" }, { "Name", "Root Visitors" } } }, sid);
            // The saved farm file keeps no role assignment whose principal is id 6, so the group's
            // assignments left with it.
            Assert.DoesNotContain(System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(farm.Folder, "farm.xml")).Descendants("RoleAssignment"), a => (string)a.Attribute("Principal") == "6");

            // Export after the deletion, so that no assignment to the removed group remains in the
            // exported set.
            string xml = AopProxyWrapper.GetProxy<IPermissionExportManager>(new PermissionExportManager()).GetExportSerializedString("[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]");
            string file = System.IO.Path.Combine(farm.Folder, "tasks.spb");
            System.IO.File.WriteAllText(file, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xml)));
            IPermissionImportManager import = AopProxyWrapper.GetProxy<IPermissionImportManager>(new PermissionImportManager(new ChangeInheritanceManager()));
            // The import gives its log id as a string.
            int logId = int.Parse(import.ImportPermissionSets(file, true, "[" + ListRowJson(farm.RootWebId, farm.DocumentsId, "Documents") + "]", sid));

            // Every detail row of that import succeeded; none failed over the deleted group.
            Assert.All(OperationLogInfo.GetOperationLogInfo(logId).OperationLogDetailInfos, d => Assert.Equal(OperationResultType.Success, d.ResultType));
            using (SPSite site = farm.OpenSite())
            {
                SPList documents = site.RootWeb.Lists[farm.DocumentsId];
                Assert.Equal(new[] { "Read" }, Levels(documents, "PM\\carol"));
                Assert.Equal(new[] { "Contribute" }, Levels(documents, "Root Members"));
            }
        }

        [Fact]
        public void APermissionSetIsEditedAndDeletedWithTheirLogDetails()
        {
            // The permission-set manager edits and deletes one principal's levels on selected
            // scopes.
            IPermissionSetManager sets = AopProxyWrapper.GetProxy<IPermissionSetManager>(new PermissionSetManager());
            string item = "[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]";

            // Replaces the group's levels on Tasks with Read alone; Contribute goes.
            int edited = sets.EditPermissionSets(item, "Root Members", new List<PermissionLevelInfo> { new PermissionLevelInfo(1073741826, "Read") }, sid, true);
            using (SPSite site = farm.OpenSite())
            {
                Assert.Equal(new[] { "Read" }, Levels(Tasks(site), "Root Members"));
            }
            // Deletes the group's levels on Tasks.
            int deleted = sets.DeletePermissionSets(item, "Root Members", sid, true);
            using (SPSite site = farm.OpenSite())
            {
                // No level is left for the group on the list.
                Assert.Empty(Levels(Tasks(site), "Root Members"));
            }

            // Both calls return log ids, and each log has exactly one detail, naming the group it
            // acted on.
            foreach (int logId in new[] { edited, deleted })
            {
                Assert.True(logId > 0);
                var detail = Assert.Single(OperationLogInfo.GetOperationLogInfo(logId).OperationLogDetailInfos);
                Assert.Equal("Root Members", detail.AccountName);
            }
        }

        [Fact]
        public void AGrantsDetailsAreReadBackForItsLogsDetailDialog()
        {
            // Grant proxy whose log details are read back further down.
            IGrantAccountPermissionManager grant = AopProxyWrapper.GetProxy<IGrantAccountPermissionManager>(
                new GrantAccountPermissionManager(new SystemLog(), new ChangeInheritanceManager()));
            string items = "[" + ListRowJson(farm.TeamWebId, farm.TasksId, "Tasks") + "]";
            // Inheritance is broken first, as the site does before a grant.
            AopProxyWrapper.GetProxy<IChangeInheritanceManager>(new ChangeInheritanceManager()).ChangeInheritance(Items(items), true, sid);

            // The grant gives its log id as a string.
            int logId = int.Parse(grant.GrantAccountPermission(items, GrantType.Directly, new List<PrincipalProfile> { new PrincipalProfile("PM\\carol", "S-1-5-21-7") },
                new List<PermissionLevelInfo> { new PermissionLevelInfo(1073741826, "Read") }, new List<GroupProfile>(), sid));

            // Reads the log's details as the settings center's detail dialog shows them.
            var details = AopProxyWrapper.GetProxy<IOperationDetailLogManager>(new OperationDetailLogManager()).GetSettingsCenterPermissionOperationLogDetails(logId);
            // One granted account on one scope gives one detail row.
            var entry = Assert.Single(details.Items.Cast<PermissionOperationDetail>());
            Assert.Equal("PM\\carol", entry.AccountName);
            // The scope is shown by the row's title.
            Assert.Equal("Tasks", entry.Scope);
        }
    }
}
