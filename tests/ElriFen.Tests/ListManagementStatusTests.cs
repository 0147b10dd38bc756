/*
 * Writes a farm file with one document library and opens it, then builds an ASP.NET request for
 * that library's view page so the status commands have a current request and list to work from.
 * Each test constructs a command, calls Execute and parses the returned JSON string into a
 * dictionary to check Succeed, Message or the saved status fields. The status tests hand a
 * StatusManager over the web to QueryStatusCommand, which reads back what AddStatus stored.
 * Dispose clears the request and the AppDomain path data so that later tests start without them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Script.Serialization;
using ElriFen.ListManagement.Core.Status;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>024's status commands, which answer the list pages' AJAX calls with JSON, run in a request on a
    /// farm that the test writes: a document library with a folder that holds files (where the user, a reader of the
    /// site, may contribute) and an empty one.</summary>
    public class ListManagementStatusTests : IDisposable
    {
        /// <summary>
        /// Static, so every instance of the class uses one library ID; the farm's List element and
        /// the request's List query must carry the same value.
        /// </summary>
        private static readonly Guid LibraryId = Guid.NewGuid();
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "lm-status-farm-" + Guid.NewGuid().ToString("N") + ".xml");

        public ListManagementStatusTests()
        {
            // Item 1 (folder Contracts) has its own role assignment for user 7, while item 2
            // (Archive) has none and takes the web's. Items 3 and 4 sit in Contracts, so Contracts
            // holds two items and Archive none.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments><RoleAssignment Principal='7'><Binding RoleDefinition='1073741826'/></RoleAssignment></RoleAssignments>
        <List Id='" + LibraryId + @"' Title='Documents' Url='Shared Documents' BaseTemplate='101' BaseType='1' NextId='5'>
          <Fields>
            <Field ID='{1d22ea11-1e32-424e-89ab-9fedbadb6ce1}' Name='ID' StaticName='ID' DisplayName='ID' Type='Counter' ReadOnly='TRUE'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
          </Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"' FSObjType='1' Folder='' Name='Contracts'><Value Name='Title'>Contracts</Value>
              <RoleAssignments><RoleAssignment Principal='7'><Binding RoleDefinition='1073741827'/></RoleAssignment></RoleAssignments></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"' FSObjType='1' Folder='' Name='Archive'><Value Name='Title'>Archive</Value></Item>
            <Item ID='3' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder='Contracts' Name='a.txt'><Value Name='Title'>A</Value><File><Content>YQ==</Content></File></Item>
            <Item ID='4' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder='Contracts' Name='b.txt'><Value Name='Title'>B</Value><File><Content>Yg==</Content></File></Item>
          </Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmPath);
            // A request outside a web host: System.Web reads its configuration (JavaScriptSerializer does) from the
            // application's path, which a host would have set.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            // The List query, written with braces (format B), is the request's only reference to
            // the library. The response writes into a StringWriter, so its output goes nowhere.
            HttpContext.Current = new HttpContext(
                new HttpRequest("AllItems.aspx", "http://sp.test/Shared%20Documents/Forms/AllItems.aspx", "List=" + LibraryId.ToString("B")),
                new HttpResponse(new StringWriter()));
        }

        public void Dispose()
        {
            // Clears the static request context and the path data so that later tests do not run
            // against this request.
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData(".appPath", null);
            AppDomain.CurrentDomain.SetData(".appVPath", null);
            File.Delete(farmPath);
        }

        /// <summary>
        /// Execute returns its JSON as an object; the cast throws if it ever returns something
        /// other than a string.
        /// </summary>
        private static Dictionary<string, object> Json(object result)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>((string)result);
        }

        [Fact]
        public void FolderIsHaveItemAnswersWhetherTheFolderHoldsItems()
        {
            // Contracts holds a.txt and b.txt, so Succeed is true and Message carries the count as
            // a string.
            Dictionary<string, object> full = Json(new FolderIsHaveItemCommand("/Shared Documents/Contracts").Execute());
            Assert.Equal(true, full["Succeed"]);
            Assert.Equal("2", full["Message"]);

            // For the empty Archive the answer is Succeed false with Message 0, so false here
            // means no items, not an error.
            Dictionary<string, object> empty = Json(new FolderIsHaveItemCommand("/Shared Documents/Archive").Execute());
            Assert.Equal(false, empty["Succeed"]);
            Assert.Equal("0", empty["Message"]);

            // No path: the list's root folder, which holds the two folders (and, below them, the files).
            Dictionary<string, object> root = Json(new FolderIsHaveItemCommand(string.Empty).Execute());
            Assert.Equal(true, root["Succeed"]);
            Assert.Equal("2", root["Message"]);
        }

        [Fact]
        public void QueryStatusReadsBackTheSavedProgressOfAnOperation()
        {
            using (var site = new SPSite("http://sp.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                // Count 3 with ProcessedNum 1 and WriteStatus Failed reads back with IsFinished
                // true: a failed run counts as finished although only one of its three items was
                // processed.
                var status = new OperationStatus { Id = Guid.NewGuid(), Count = 3 };
                // AddStatus is called before ProcessedNum, the log entry and WriteStatus change,
                // and nothing saves again afterwards. The query below still expects those later
                // values, with no explicit save in between.
                new StatusManager(web).AddStatus(status);
                status.ProcessedNum = 1;
                status.Log(MessageCategory.Error, 4, "b.txt", "checked out by someone else");
                status.WriteStatus = ElriFen.ListManagement.Core.Status.ProcessStatus.Failed;

                Dictionary<string, object> saved = Json(new QueryStatusCommand(status.Id.ToString(), new StatusManager(web)).Execute());
                Assert.Equal(status.Id.ToString(), saved["Id"]);
                Assert.Equal(3, saved["Count"]);
                Assert.Equal(1, saved["ProcessedNum"]);
                Assert.Equal(true, saved["IsFinished"]);
                var message = (Dictionary<string, object>)Assert.Single((System.Collections.ArrayList)saved["messages"]);
                Assert.Equal("b.txt", message["FileName"]);

                // The statuses are kept in a list with this fixed title; the test expects it to be
                // hidden and to hold one item after one AddStatus.
                SPList statusList = web.Lists.TryGetList("GarriRex_Classifier_StatusList");
                Assert.True(statusList.Hidden);
                Assert.Equal(1, statusList.ItemCount);

                // A well-formed but unknown GUID and a string that is no GUID both answer Succeed
                // false; only the unknown GUID has a fixed message.
                Dictionary<string, object> unknown = Json(new QueryStatusCommand(Guid.NewGuid().ToString(), new StatusManager(web)).Execute());
                Assert.Equal(false, unknown["Succeed"]);
                Assert.Equal("Can not find the edit status.", unknown["Message"]);
                Dictionary<string, object> malformed = Json(new QueryStatusCommand("not-a-guid", new StatusManager(web)).Execute());
                Assert.Equal(false, malformed["Succeed"]);
                Assert.False(string.IsNullOrEmpty((string)malformed["Message"]));
            }
        }

        [Fact]
        public void ProgressIsSavedWhileTheOperationRuns()
        {
            using (var site = new SPSite("http://sp.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                var status = new OperationStatus { Id = Guid.NewGuid(), Count = 3 };
                new StatusManager(web).AddStatus(status);
                // Past the manager's 500 ms between saves.
                System.Threading.Thread.Sleep(600);
                status.ProcessedNum = 1;

                Dictionary<string, object> saved = Json(new QueryStatusCommand(status.Id.ToString(), new StatusManager(web)).Execute());
                Assert.Equal(1, saved["ProcessedNum"]);
                // WriteStatus is never set in this test, so the run reads back as unfinished.
                Assert.Equal(false, saved["IsFinished"]);
            }
        }

        [Fact]
        public void FolderIsHavePermissionAnswersForTheUsersRightsThere()
        {
            // Contracts carries its own role assignment for user 7, so add and edit succeed there.
            // Archive and the root (empty path) have only the web-level assignment and refuse add.
            // Delete is refused even in Contracts, and the ListManager keyword is refused at the
            // root.
            Assert.Equal(true, Json(new FolderIsHavePermissionCommand("/Shared Documents/Contracts", "add").Execute())["Succeed"]);
            Assert.Equal(true, Json(new FolderIsHavePermissionCommand("/Shared Documents/Contracts", "edit").Execute())["Succeed"]);
            Assert.Equal(false, Json(new FolderIsHavePermissionCommand("/Shared Documents/Archive", "add").Execute())["Succeed"]);
            Assert.Equal(false, Json(new FolderIsHavePermissionCommand("", "add").Execute())["Succeed"]);
            Assert.Equal(false, Json(new FolderIsHavePermissionCommand("", "ListManager").Execute())["Succeed"]);
            Assert.Equal(false, Json(new FolderIsHavePermissionCommand("/Shared Documents/Contracts", "delete").Execute())["Succeed"]);
        }
    }
}
