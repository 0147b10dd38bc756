/*
 * Drives the permission product on farms written as XML to temporary files, one per test instance.
 * PermissionBoostTests opens its farm in-process. It stores rules built from PermissionSettingPart
 * objects, either as workflow association data or as root folder properties, and checks them
 * through item role assignments, workflow state, ProjectGlobal, PermissionAssigner and
 * ViewSelectorAddPoint. PermissionBoostBatchPageTests runs a separate host process on a free
 * loopback port against its own farm file and posts to the batch pages over HTTP. Between a
 * StopHost and the next StartHost it reopens the farm file to inspect the items the host changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElriFen.PermissionBoost;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Workflow;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>Permission Boost (008) on a list of a farm the test writes: the permission workflow sets an added item's
    /// permissions from the list's rule (and ends in error when the rule can't be worked out); the column and view settings hide a column and a view from the people a rule
    /// names (as the form and view-selector delegate controls ask them) and from no one else.</summary>
    public class PermissionBoostTests : IDisposable
    {
        /// <summary>
        /// Id of the workflow template written into the farm; AssociateItemRule looks the template
        /// up by this same id.
        /// </summary>
        private const string PermissionWorkflowId = "3B20B9A3-1998-447a-BC9E-A578530DB05D";
        private const int ContributeId = 1073741827;
        /// <summary>
        /// Each instance gets its own farm file, and xunit builds a new instance for every test, so
        /// tests never see one another's associations, rules or items.
        /// </summary>
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "pboost-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly Guid listId = Guid.NewGuid();
        private readonly SPSite site;
        private readonly SPWeb web;
        private readonly SPList list;

        public PermissionBoostTests()
        {
            // Only CONTOSO\bob has a web role binding; the rule tests give CONTOSO\ann roles
            // through the rules alone. The list starts with items 1 to 3, so the first added item
            // gets id 4.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WorkflowTemplates>
    <WorkflowTemplate Id='" + PermissionWorkflowId + @"' Name='Permission Workflow' CodeBesideClass='ElriFen.PermissionBoost.PermissionWorkflow' CodeBesideAssembly='ElriFen' />
  </WorkflowTemplates>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
      </Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments><RoleAssignment Principal='8'><Binding RoleDefinition='1073741826'/></RoleAssignment></RoleAssignments>
        <List Id='" + listId + @"' Title='Staff' Url='Lists/Staff' BaseTemplate='100' BaseType='0' NextId='4'>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Salary' StaticName='Salary' DisplayName='Salary' Type='Number'/>
          </Fields>
          <Views>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='Lists/Staff/AllItems.aspx' DefaultView='TRUE'/>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='Payroll' Url='Lists/Staff/Payroll.aspx'/>
          </Views>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Dana</Value><Value Name='Salary'>100</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Eli</Value><Value Name='Salary'>200</Value></Item>
            <Item ID='3' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Fay</Value><Value Name='Salary'>300</Value></Item>
          </Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmPath);
            site = new SPSite("http://sp.test/");
            web = site.RootWeb;
            // site, web and list stay open for the whole test; several tests still open a separate
            // SPSite to read back what was saved.
            list = web.Lists[listId];
        }

        public void Dispose()
        {
            // The site is disposed before its farm file is deleted.
            site.Dispose();
            File.Delete(farmPath);
        }

        /// <summary>
        /// Builds an enabled part of the given type that names one login and holds one grant unit.
        /// For example, ItemPermission with CONTOSO\ann gives the part the name "ItemPermission for
        /// CONTOSO\ann".
        /// </summary>
        private static PermissionSettingPart Part(PermissionSettingType type, string login, PermissionGrantUnit unit)
        {
            PermissionSettingPart part = new PermissionSettingPart(Guid.NewGuid(), type);
            part.Name = type + " for " + login;
            part.Enabled = true;
            part.IncludePeoples.Peoples.Add(login);
            part.PermissionGrantSetting.PermissionGrantUnits.Add(unit);
            return part;
        }

        /// <summary>
        /// Wraps the parts in one enabled PermissionSetting and serializes it. The same string
        /// serves as workflow association data and as a root folder property value.
        /// </summary>
        private static string Data(params PermissionSettingPart[] parts)
        {
            PermissionAssociationDataV1 data = new PermissionAssociationDataV1();
            data.PermissionSetting2 = new PermissionSetting();
            data.PermissionSetting2.Enabled = true;
            data.PermissionSetting2.PermissionParts.AddRange(parts);
            return data.Serialize();
        }

        /// <summary>
        /// An empty condition leaves EnableCondition false. Any other text turns it on; for example
        /// "[Gone] &gt; 5" sets EnableCondition to true with that text as the condition.
        /// </summary>
        private void AssociateItemRule(string login, string role, string condition = "")
        {
            PermissionGrantUnit unit = new PermissionGrantUnit();
            unit.EnableItemPermission = true;
            unit.ItemPermissionRoleNames.Add(role);
            unit.EnableCondition = condition != "";
            unit.Condition = condition;
            SPWorkflowTemplate template = web.WorkflowTemplates[new Guid(PermissionWorkflowId)];
            // The list is passed as both the task list and the history list of the association.
            SPWorkflowAssociation association = SPWorkflowAssociation.CreateListAssociation(template, "Permission", list, list);
            // AutoStartCreate makes the workflow start when an item is added, which is what the
            // item tests' item.Update() relies on.
            association.AutoStartCreate = true;
            association.AssociationData = Data(Part(PermissionSettingType.ItemPermission, login, unit));
            list.WorkflowAssociations.Add(association);
            list.Update();
        }

        /// <summary>
        /// Returns the names of the role definitions bound directly to the given login on the item,
        /// so a user whose permissions come only from a group or from inheritance gets an empty
        /// array.
        /// </summary>
        private static string[] Roles(SPListItem item, string login)
        {
            return item.RoleAssignments.Cast<SPRoleAssignment>()
                .Where(a => a.Member is SPUser && ((SPUser)a.Member).LoginName == login)
                .SelectMany(a => a.RoleDefinitionBindings.Cast<SPRoleDefinition>().Select(d => d.Name)).ToArray();
        }

        [Fact]
        public void AnItemAddedToAListWithARuleGetsTheRulesPermissions()
        {
            // With no condition, the rule grants Contribute to CONTOSO\ann on every added item.
            AssociateItemRule(@"CONTOSO\ann", "Contribute");

            SPListItem item = list.Items.Add();
            item["Title"] = "Gus";
            item.Update();

            // Reads the item through a new SPSite, not through the object the test updated, so the
            // assertions see the stored role assignments.
            SPListItem stored = new SPSite("http://sp.test/").RootWeb.Lists[listId].GetItemById(item.ID);
            Assert.True(stored.HasUniqueRoleAssignments);
            Assert.Equal(new[] { "Contribute" }, Roles(stored, @"CONTOSO\ann"));
            // The item no longer inherits, and CONTOSO\bob's web binding is not among its own
            // assignments, so he keeps neither a role on it nor View permission.
            Assert.Empty(Roles(stored, @"CONTOSO\bob"));
            Assert.True(stored.DoesUserHavePermissions(web.EnsureUser(@"CONTOSO\ann"), SPBasePermissions.EditListItems));
            Assert.False(stored.DoesUserHavePermissions(web.EnsureUser(@"CONTOSO\bob"), SPBasePermissions.ViewListItems));
        }

        [Fact]
        public void AnItemWhoseRuleCannotBeWorkedOutEndsItsWorkflowInError()
        {
            // The rule's condition names a column that the list no longer has.
            AssociateItemRule(@"CONTOSO\ann", "Contribute", "[Gone] > 5");

            SPListItem item = list.Items.Add();
            item["Title"] = "Gus";
            item.Update();

            // The item is read through a new SPSite so its workflow state is the stored one.
            SPListItem stored = new SPSite("http://sp.test/").RootWeb.Lists[listId].GetItemById(item.ID);
            // Single also requires that exactly one workflow ran on the item.
            Assert.Equal(SPWorkflowState.Terminated, stored.Workflows.Cast<SPWorkflow>().Single().InternalState);
        }

        [Fact]
        public void AnItemAddedToAListWithoutARuleKeepsTheListsPermissions()
        {
            // No association exists here, so adding the item starts no workflow.
            SPListItem item = list.Items.Add();
            item["Title"] = "Gus";
            item.Update();

            // Unique role assignments would mean something broke the item's inheritance from the
            // list.
            Assert.False(list.GetItemById(item.ID).HasUniqueRoleAssignments);
        }

        [Fact]
        public void AColumnRuleHidesTheColumnFromThePeopleItNamesOnly()
        {
            // Only the display form gets a field setting; Salary is Invisible there.
            FormPermissionSetting form = new FormPermissionSetting();
            form.DisplayFormFieldPermissionSettings.Add(new FieldPermissionSetting("Salary", PermissionLevel.Invisible));
            PermissionGrantUnit unit = new PermissionGrantUnit();
            unit.EnableColumnPermission = true;
            unit.FormPermission = form;
            list.RootFolder.Properties[PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_PERMISSION_SETTING] =
                Data(Part(PermissionSettingType.FormPermission, @"CONTOSO\ann", unit));
            list.RootFolder.Update();

            // The setting is read back through ProjectGlobal from a freshly opened list, so it
            // comes from the saved property and not from the objects built above.
            PermissionSetting setting = ProjectGlobal.GetColumnPermissionSetting(new SPSite("http://sp.test/").RootWeb.Lists[listId]);
            SPListItem item = list.GetItemById(1);
            SPUser ann = web.EnsureUser(@"CONTOSO\ann");
            SPUser bob = web.EnsureUser(@"CONTOSO\bob");
            // Salary is hidden from CONTOSO\ann on the display form, Title is not named in the
            // rule and stays readable, and CONTOSO\bob is not named at all.
            Assert.False(PermissionAssigner.CanReadFieldInForm(setting, item, "Salary", ann, SPControlMode.Display));
            Assert.True(PermissionAssigner.CanReadFieldInForm(setting, item, "Title", ann, SPControlMode.Display));
            Assert.True(PermissionAssigner.CanReadFieldInForm(setting, item, "Salary", bob, SPControlMode.Display));
        }
    
        [Fact]
        public void AReadOnlyColumnKeepsItsValueWhenThePersonTheRuleNamesEditsItAndTakesAnotherPersonsEdit()
        {
            FormPermissionSetting form = new FormPermissionSetting();
            // Salary is Read on the edit form for CONTOSO\ann; nothing is set for the display
            // form.
            form.EditFormFieldPermissionSettings.Add(new FieldPermissionSetting("Salary", PermissionLevel.Read));
            PermissionGrantUnit unit = new PermissionGrantUnit();
            unit.EnableColumnPermission = true;
            unit.FormPermission = form;
            list.RootFolder.Properties[PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_PERMISSION_SETTING] =
                Data(Part(PermissionSettingType.FormPermission, @"CONTOSO\ann", unit));
            list.RootFolder.Update();
            // The event receiver is registered on the list; it is what holds Salary back on
            // updates.
            ColumnPermissionEventReceiver.EnsureEventHandler(list);
            SPUserToken ann = web.EnsureUser(@"CONTOSO\ann").UserToken;
            SPUserToken bob = web.EnsureUser(@"CONTOSO\bob").UserToken;

            // The site is opened with CONTOSO\ann's token, so the update runs as her.
            using (SPSite annSite = new SPSite("http://sp.test/", ann))
            {
                SPListItem item = annSite.RootWeb.Lists[listId].GetItemById(1);
                item["Salary"] = 999;
                item["Title"] = "Dana B";
                item.Update();
            }
            SPListItem afterAnn = new SPSite("http://sp.test/").RootWeb.Lists[listId].GetItemById(1);
            // Her Salary change (999) is dropped and the stored 100 stays, while the Title change
            // in the same update is kept.
            Assert.Equal(100, Convert.ToInt32(afterAnn["Salary"]));
            Assert.Equal("Dana B", afterAnn["Title"]);

            // The same change made with CONTOSO\bob's token is kept, because the rule does not
            // name him.
            using (SPSite bobSite = new SPSite("http://sp.test/", bob))
            {
                SPListItem item = bobSite.RootWeb.Lists[listId].GetItemById(1);
                item["Salary"] = 999;
                item.Update();
            }
            // Convert.ToInt32 compares the number whatever numeric type the Number field returns.
            Assert.Equal(999, Convert.ToInt32(new SPSite("http://sp.test/").RootWeb.Lists[listId].GetItemById(1)["Salary"]));
        }

        [Fact]
        public void AViewRuleHidesTheViewFromThePeopleItNamesOnly()
        {
            // The part is built here without the Part helper, because a view rule keeps its units
            // in ViewPermissionSetting.ViewPermissionUnits and not in PermissionGrantUnits.
            PermissionSettingPart part = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.ViewPermission);
            part.Name = "Payroll for Ann";
            part.Enabled = true;
            part.IncludePeoples.Peoples.Add(@"CONTOSO\ann");
            ViewPermissionSettingUnit payrollUnit = new ViewPermissionSettingUnit();
            payrollUnit.ViewName = "Payroll";
            // Invisible on Payroll only; All Items has no unit, so the rule leaves it alone.
            payrollUnit.PermissionLevel = PermissionLevel.Invisible;
            part.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Add(payrollUnit);
            list.RootFolder.Properties[PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_VIEW_PERMISSION_SETTING] = Data(part);
            list.RootFolder.Update();

            // The list is reopened, so both the setting and the views come from what was saved.
            SPList stored = new SPSite("http://sp.test/").RootWeb.Lists[listId];
            PermissionSetting setting = ProjectGlobal.GetViewPermissionSetting(stored);
            SPUser ann = web.EnsureUser(@"CONTOSO\ann");
            SPUser bob = web.EnsureUser(@"CONTOSO\bob");
            // UserCanSeeNormalView answers for one view, one setting and one user: false only for
            // Payroll with CONTOSO\ann.
            Assert.False(ViewSelectorAddPoint.UserCanSeeNormalView(stored.Views["Payroll"], setting, ann));
            Assert.True(ViewSelectorAddPoint.UserCanSeeNormalView(stored.Views["All Items"], setting, ann));
            Assert.True(ViewSelectorAddPoint.UserCanSeeNormalView(stored.Views["Payroll"], setting, bob));
        }
    }

    /// <summary>008's batch pages served by the host on a farm the test writes: the batch apply grants a role on every
    /// item, the batch form's Run goes on to the inherit restore, which gives each item with unique permissions back
    /// its list's (fifty items a page), both end on the list settings, and both refuse once the batch product's trial
    /// is over.</summary>
    public class PermissionBoostBatchPageTests : IDisposable
    {
        /// <summary>
        /// Id of the batch product's license collection, which the trial test ages.
        /// </summary>
        private static readonly Guid BatchFeatureId = new Guid("5E57F1C3-07DD-42a9-9942-87B037AD97B7");
        /// <summary>
        /// Folder of the feature's application pages; every batch page request starts with it.
        /// </summary>
        private const string Layouts = "/_layouts/ElriFen.PermissionBoost.ColumnViewPermission/";
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "pboost-batch-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly Guid listId = Guid.NewGuid();
        /// <summary>
        /// The free port chosen in the constructor. The farm's web application URL includes it, so
        /// the host serves the farm's own address.
        /// </summary>
        private readonly int port;
        private System.Diagnostics.Process host;

        public PermissionBoostBatchPageTests()
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped right
            // away so the host can bind that port itself.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Only CONTOSO\bob has a web binding. Items 1 to 3 start out inheriting from the list,
            // and NextId 4 makes the next added item id 4.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://127.0.0.1:" + port + @"/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
      </Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments><RoleAssignment Principal='8'><Binding RoleDefinition='1073741826'/></RoleAssignment></RoleAssignments>
        <List Id='" + listId + @"' Title='Staff' Url='Lists/Staff' BaseTemplate='100' BaseType='0' NextId='4'>
          <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Dana</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Eli</Value></Item>
            <Item ID='3' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Fay</Value></Item>
          </Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
        }

        public void Dispose()
        {
            // Kills a host that is still running before the farm file it uses is deleted.
            StopHost();
            File.Delete(farmPath);
        }

        /// <summary>
        /// Finds the folder holding ElriFen.sln by walking up from the assembly folder and then
        /// from the working folder. GetDirectoryName returns null at a drive or file system root,
        /// which ends a walk; when both walks fail the test stops with DirectoryNotFoundException.
        /// </summary>
        private static string RepositoryRoot()
        {
            // The test assembly's own folder (xunit may run a shadow copy), else the working folder.
            foreach (string start in new[] { Path.GetDirectoryName(new Uri(typeof(PermissionBoostBatchPageTests).Assembly.CodeBase).LocalPath), Directory.GetCurrentDirectory() })
            {
                for (string folder = start; folder != null; folder = Path.GetDirectoryName(folder))
                {
                    if (File.Exists(Path.Combine(folder, "ElriFen.sln")))
                        return folder;
                }
            }
            throw new DirectoryNotFoundException("ElriFen.sln");
        }

        private void StartHost()
        {
            string root = RepositoryRoot();
            // Host.exe runs under mono with three arguments: the farm file, the sites/sharepoint
            // folder and the port.
            System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + Path.Combine(root, "host/bin/Debug/Host.exe") + "\" \"" + farmPath + "\" \"" + Path.Combine(root, "sites/sharepoint") + "\" " + port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            // MONO_IOMAP=all has Mono tolerate differences in path case and separators when the
            // host opens files.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            host = System.Diagnostics.Process.Start(start);
            // Standard error is drained by an empty handler, so the host never blocks writing to a
            // full pipe.
            host.ErrorDataReceived += (sender, e) => { };
            host.BeginErrorReadLine();
            string line;
            // Blocks until the host prints a line starting with "Serving". A null line means the
            // output ended first, and the assertion then fails the test instead of letting the
            // requests run against no host.
            while ((line = host.StandardOutput.ReadLine()) != null && !line.StartsWith("Serving"))
            {
            }
            Assert.NotNull(line);
        }

        private void StopHost()
        {
            // Kills only a host that is still running and waits for it to exit, so its port and
            // the farm file are free. host is set to null, so calling again, as Dispose does, does
            // nothing.
            if (host != null && !host.HasExited)
            {
                host.Kill();
                host.WaitForExit();
            }
            host = null;
        }

        private string Get(string pathAndQuery, string user)
        {
            return Send(pathAndQuery, null, user);
        }

        /// <summary>GET, or POST of the form fields when given, as the user (Basic header): the status and where the
        /// page sends the browser.</summary>
        private string Send(string pathAndQuery, string form, string user)
        {
            // pathAndQuery starts with a slash, because it is appended directly to the port.
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://127.0.0.1:" + port + pathAndQuery);
            request.AllowAutoRedirect = false;
            request.Timeout = 120000;
            // The password is always "any"; only the user name varies between calls.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":any"));
            // A non-null form is sent as the urlencoded body of a POST; with null the request
            // stays a GET.
            if (form != null)
            {
                byte[] body = System.Text.Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            System.Net.HttpWebResponse response;
            // Error statuses throw WebException; the catch takes the response from the exception
            // so the status still comes back as text.
            try
            {
                response = (System.Net.HttpWebResponse)request.GetResponse();
            }
            catch (System.Net.WebException e)
            {
                response = (System.Net.HttpWebResponse)e.Response;
            }
            // Only the status and Location are returned, without the body. For example "302
            // /_layouts/listedit.aspx?List=..." or "200 " when there is no Location.
            using (response)
                return (int)response.StatusCode + " " + response.Headers["Location"];
        }

        private SPList OpenList()
        {
            // Opens the farm from its file again, so the list shows what the host process saved
            // before it was stopped.
            SPFarm.Open(farmPath);
            return new SPSite("http://127.0.0.1:" + port + "/").RootWeb.Lists[listId];
        }

        private static string[] Roles(SPListItem item, string login)
        {
            return item.RoleAssignments.Cast<SPRoleAssignment>()
                .Where(a => a.Member is SPUser && ((SPUser)a.Member).LoginName == login)
                .SelectMany(a => a.RoleDefinitionBindings.Cast<SPRoleDefinition>().Select(d => d.Name)).ToArray();
        }

        /// <summary>
        /// Serializes an enabled ItemPermission part that grants one role to one login with the
        /// given batch type. The XML is percent-encoded so it can be the value of AssociationData
        /// in a urlencoded body.
        /// </summary>
        private static string BatchPart(string login, string role, PermissionBatchType type)
        {
            PermissionSettingPart part = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.ItemPermission);
            part.Enabled = true;
            part.PermissionBatchType = type;
            part.IncludePeoples.Peoples.Add(login);
            PermissionGrantUnit unit = new PermissionGrantUnit();
            unit.EnableItemPermission = true;
            unit.ItemPermissionRoleNames.Add(role);
            part.PermissionGrantSetting.PermissionGrantUnits.Add(unit);
            return Uri.EscapeDataString(ElriFen.Util.Xml.XmlSerializerT<PermissionSettingPart>.Serialize(part));
        }

        [Fact]
        public void TheBatchApplyGrantsTheRoleOnEveryItemAndTheInheritRestoreTakesUniquePermissionsAway()
        {
            StartHost();
            // The apply page answers a successful POST by redirecting to the list settings page.
            string applied = Send(Layouts + "PermissionBatchApplyForm.aspx?List=" + listId, "AssociationData=" +
                BatchPart(@"CONTOSO\ann", "Contribute", PermissionBatchType.AddPermission), @"CONTOSO\admin");
            Assert.Equal("302 /_layouts/listedit.aspx?List=" + listId, applied);
            // The host is stopped before the farm file is reopened and read.
            StopHost();

            SPList list = OpenList();
            foreach (int id in new[] { 1, 2, 3 })
            {
                SPListItem item = list.GetItemById(id);
                Assert.True(item.HasUniqueRoleAssignments);
                Assert.Equal(new[] { "Contribute" }, Roles(item, @"CONTOSO\ann"));
                // Every item now has its own assignments: Contribute for CONTOSO\ann, plus the
                // Read role the test expects for CONTOSO\bob.
                Assert.Equal(new[] { "Read" }, Roles(item, @"CONTOSO\bob"));
            }

            StartHost();
            // An empty __EVENTTARGET plus the button's name and value make the post count as a
            // click on the Run button, which leads on to the inherit page.
            string run = Send(Layouts + "PermissionBatchForm.aspx?List=" + listId, "__EVENTTARGET=&InheritPermissionButton=Run", @"CONTOSO\admin");
            Assert.Equal("302 " + Layouts + "PermissionInheritApplyForm.aspx?List=" + listId, run);
            // Substring(4) drops "302 " and keeps the Location, so the inherit page is requested
            // exactly where Run sent the browser.
            Assert.Equal("302 /_layouts/listedit.aspx?List=" + listId, Get(run.Substring(4), @"CONTOSO\admin"));
            StopHost();

            list = OpenList();
            foreach (int id in new[] { 1, 2, 3 })
            {
                SPListItem item = list.GetItemById(id);
                // After the restore each item inherits again, and no role is bound directly to
                // CONTOSO\ann.
                Assert.False(item.HasUniqueRoleAssignments);
                Assert.Empty(Roles(item, @"CONTOSO\ann"));
            }
        }

        [Fact]
        public void TheInheritPageGoesOnWithTheItemsAfterTheFiftiethOnItsOwnPage()
        {
            // Items 4 to 51 are added with the host stopped, so the list holds 51 items.
            SPList list = OpenList();
            for (int i = 4; i <= 51; i++)
            {
                SPListItem item = list.AddItem();
                item["Title"] = "Item " + i;
                item.Update();
            }

            StartHost();
            // The first request handles indexes 0 to 49 (fifty items) and sends the browser on
            // with FromIndex=50 for the one item that is left.
            Assert.Equal("302 " + Layouts + "PermissionInheritApplyForm.aspx?List=" + listId + "&FromIndex=50",
                Get(Layouts + "PermissionInheritApplyForm.aspx?List=" + listId, @"CONTOSO\admin"));
            StopHost();
        }

        [Fact]
        public void TheBatchPagesRefuseOnceTheTrialIsOver()
        {
            // The farm is opened in-process before the host starts; the license and the unique
            // item are saved to the file the host then reads.
            SPFarm.Open(farmPath);
            using (SPSite site = new SPSite("http://127.0.0.1:" + port + "/"))
            {
                // Item 1 gets unique permissions, so a refused inherit restore shows as item 1
                // still not inheriting.
                site.RootWeb.Lists[listId].GetItemById(1).BreakRoleInheritance(true);
                // VerifyLicense runs once through the batch product's license utility before the
                // installation date is changed.
                ProjectGlobal.GetLicenseUtility(site.RootWeb, PermissionProductType.PermissionBatch).VerifyLicense();
            }
            ElriFen.License.FeatureLicenseCollection licences = ElriFen.License.FeatureLicenseManager.GetLicenseCollectionFromFarm(BatchFeatureId);
            // The installation date is set 31 days before today, and the test expects the trial to
            // be over by then.
            licences.ProductInstallationDate = DateTime.Today.AddDays(-31);
            licences.SaveToFarm();

            StartHost();
            string inherit = Get(Layouts + "PermissionInheritApplyForm.aspx?List=" + listId, @"CONTOSO\admin");
            string apply = Send(Layouts + "PermissionBatchApplyForm.aspx?List=" + listId, "AssociationData=" +
                BatchPart(@"CONTOSO\ann", "Contribute", PermissionBatchType.AddPermission), @"CONTOSO\admin");
            StopHost();

            // Neither page sends the browser on to the list settings page.
            Assert.DoesNotContain("listedit.aspx", inherit);
            Assert.DoesNotContain("listedit.aspx", apply);
            SPList list = OpenList();
            // Item 1 keeps its unique permissions, so the restore did nothing. Item 2 still
            // inherits and has no roles for CONTOSO\ann, so the apply did nothing either.
            Assert.True(list.GetItemById(1).HasUniqueRoleAssignments);
            Assert.False(list.GetItemById(2).HasUniqueRoleAssignments);
            Assert.Empty(Roles(list.GetItemById(2), @"CONTOSO\ann"));
        }
    }
}
