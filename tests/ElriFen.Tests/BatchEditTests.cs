// Batch Edit (023) on a farm the test writes: the edit of several items at once (EditSelectedItemAction), the edit
// with a bulk check-in of checked-out documents (EditSelectedItemAndCheckInAction), the order of chained column copies,
// and the auto-complete of text columns (AutoCompleteFacade, ColumnsValueFilter) in the trial and after it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using ElriFen.License;
using ElriFen.ListManagement.AutoComplete.BL;
using ElriFen.ListManagement.AutoComplete.Model;
using ElriFen.ListManagement.BatchEdit;
using ElriFen.ListManagement.BatchEdit.Action;
using ElriFen.ListManagement.Core.Status;
using ProjectGlobal = ElriFen.ListManagement.BatchEdit.ProjectGlobal;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Each test edits or reads the list or the library through the product's classes and then
    /// rereads the items from the farm with a fresh SPSite, so the assertions see what was saved
    /// rather than the objects the action held.
    /// </summary>
    public class BatchEditTests : IDisposable
    {
        /// <summary>
        /// Static, so every instance in the run writes the same list, library, web and lookup-list
        /// ids into its own farm file.
        /// </summary>
        private static readonly Guid ListId = Guid.NewGuid();
        private static readonly Guid LibraryId = Guid.NewGuid();
        private static readonly Guid ClientsWebId = Guid.NewGuid();
        private static readonly Guid ClientsId = Guid.NewGuid();
        private const string Url = "http://127.0.0.1:8080/";
        /// <summary>
        /// A new file per instance (per test), so tests that change items or the license never see
        /// each other's farm.
        /// </summary>
        private readonly string farmFile = Path.Combine(Path.GetTempPath(), "batchedit-farm-" + Guid.NewGuid().ToString("N") + ".xml");

        public BatchEditTests()
        {
            // A user value in SharePoint's "id;#name" form, pointing at site user 1, used as
            // Author and Editor of every list item.
            string admin = "1;#administrator";
            var items = new StringBuilder();
            // Two titles begin with "Al" and one of them occurs twice, so the auto-complete test
            // can expect two distinct values for the prefix "Al".
            string[] names = { "Alpha", "Alpine", "Beta", "Alpha" };
            for (int id = 1; id <= 4; id++)
            {
                // Item n gets Code "Cn", Status Open, Modified Old and a Client lookup "1;#…" to
                // item 1 of the lookup list in the /clients web.
                items.Append("<Item ID='" + id + "' UniqueId='" + Guid.NewGuid() + "'><Value Name='Title'>" + names[id - 1] + "</Value>" +
                    "<Value Name='Status'>Open</Value><Value Name='Code'>C" + id + "</Value><Value Name='Client'>1;#Acme</Value>" +
                    "<Value Name='Modified'>" + Old + "</Value><Value Name='Editor'>" + admin + "</Value><Value Name='Author'>" + admin + "</Value></Item>");
            }
            var files = new StringBuilder();
            for (int id = 1; id <= 4; id++)
            {
                // Every file in the library starts checked out (online) by user 1, with Status
                // Draft and the base64 of "text n" as content.
                files.Append("<Item ID='" + id + "' UniqueId='" + Guid.NewGuid() + "' FSObjType='0' Folder='' Name='doc" + id + ".txt'>" +
                    "<Value Name='Title'>Doc " + id + "</Value><Value Name='Status'>Draft</Value>" +
                    "<File CheckedOutBy='1;#administrator' CheckOutType='Online'><Content>" + Convert.ToBase64String(Encoding.UTF8.GetBytes("text " + id)) + "</Content></File></Item>");
            }
            // Code is read-only, so a value given for it must not be written; the same fields
            // serve both lists, and only the list gets the Client lookup, added by the Replace on
            // "</Fields>".
            string fields = "<Fields><Field ID='" + Guid.NewGuid() + "' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>" +
                "<Field ID='" + Guid.NewGuid() + "' Name='Status' StaticName='Status' DisplayName='Status' Type='Text'/>" +
                "<Field ID='" + Guid.NewGuid() + "' Name='Code' StaticName='Code' DisplayName='Code' Type='Text' ReadOnly='TRUE'/></Fields>";
            string fieldRefs = "<FieldRefs><FieldRef Name='Title'/><FieldRef Name='Status'/><FieldRef Name='Code'/></FieldRefs>";
            // The feature is defined and activated on the site under ProjectGlobal.FeatureId,
            // which the license check reads; both users are site admins.
            File.WriteAllText(farmFile, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='ELRIFEN\administrator' Administrators='ELRIFEN\administrator'>
  <FeatureDefinitions><FeatureDefinition Id='" + ProjectGlobal.FeatureId + @"' Name='ElriFen.ListManagement.BatchEdit' Title='Bulk Properties Editor' Scope='Site' Version='3.10.1.901' /></FeatureDefinitions>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint - 8080' Url='" + Url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/' Owner='ELRIFEN\administrator'>
      <Features><Feature Id='" + ProjectGlobal.FeatureId + @"' Version='3.10.1.901'/></Features>
      <Users><User ID='1' LoginName='ELRIFEN\administrator' Name='administrator' IsSiteAdmin='TRUE'/><User ID='2' LoginName='ELRIFEN\carol' Name='carol' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home'>
        <List Id='" + ListId + @"' Title='Requests' Url='Lists/Requests' BaseTemplate='100' BaseType='0' EnableVersioning='TRUE' NextId='5'>
          " + fields.Replace("</Fields>", "<Field ID='" + Guid.NewGuid() + "' Name='Client' StaticName='Client' DisplayName='Client' Type='Lookup' WebId='" + ClientsWebId + "' List='" + ClientsId.ToString("B") + "' ShowField='Title'/></Fields>") + @"
          <ContentTypes><ContentType ID='0x0100A1' Name='Request'>" + fieldRefs + @"</ContentType></ContentTypes>
          <Items>" + items + @"</Items>
        </List>
        <List Id='" + LibraryId + @"' Title='Documents' Url='Documents' BaseTemplate='101' BaseType='1' EnableVersioning='TRUE' ForceCheckout='TRUE' NextId='5'>
          " + fields + @"
          <ContentTypes><ContentType ID='0x0101A1' Name='Paper'>" + fieldRefs + @"</ContentType></ContentTypes>
          <Items>" + files + @"</Items>
        </List>
        <Web Id='" + ClientsWebId + @"' Url='/clients' Title='Clients'>
          <List Id='" + ClientsId + @"' Title='Clients' Url='Lists/Clients' BaseTemplate='100' BaseType='0' NextId='2'>
            <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
            <Items><Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Acme</Value></Item></Items>
          </List>
        </Web>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            // Loads the farm just written, so every later new SPSite(Url) resolves against it.
            SPFarm.Open(farmFile);
            // ASP.NET's HttpRuntime reads the application's physical and virtual path from these
            // AppDomain keys when no web host has set them.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        public void Dispose()
        {
            // HttpContext.Current and AppDomain data are process-wide, so they are reset here to
            // keep one test's request and paths out of the next.
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData(".appPath", null);
            AppDomain.CurrentDomain.SetData(".appVPath", null);
            File.Delete(farmFile);
        }

        // The request of a page of the product on the list, as the user named.
        private static HttpRequest Request(Guid listId, string query, string user)
        {
            // The list id goes in braced GUID form ("B") and is followed by the test's own query,
            // such as "items=1|2|3", which selects item ids separated by "|".
            var request = new HttpRequest("BatchEdit.aspx", Url + "_layouts/15/ElriFen.ListManagement.BatchEdit/BatchEdit.aspx",
                "List=" + listId.ToString("B") + "&" + query);
            // Installing the context here is what SPContext.Current.List, used by several tests,
            // resolves the List parameter from.
            HttpContext.Current = new HttpContext(request, new HttpResponse(new StringWriter()));
            // The identity carries the login exactly as the site's users list has it, with no
            // roles.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(user), new string[0]);
            return request;
        }

        /// <summary>
        /// The Modified value of every list item; tests compare the stored text against it to tell
        /// whether an edit moved the modification date.
        /// </summary>
        private const string Old = "2020-01-31T08:00:00Z";

        // The list as its page has it: on a site opened for the request's user (the edit runs on a thread of its own).
        private static SPList ListAs(string user, Guid listId)
        {
            // The user's token comes from the site users by login, and the second SPSite is opened
            // with it so the list is read as that user.
            SPUserToken token = new SPSite(Url).RootWeb.SiteUsers[user].UserToken;
            return new SPSite(Url, token).RootWeb.Lists[listId];
        }

        private static string Stored(SPListItem item, string field)
        {
            string xml = item.Xml;
            // Reads the raw ows_ attribute from the item's XML, so a date compares as stored text
            // rather than as a converted value; if the attribute is absent it falls back to the
            // item's indexer.
            var match = System.Text.RegularExpressions.Regex.Match(xml, "ows_" + field + "='([^']*)'");
            return match.Success ? match.Groups[1].Value : Convert.ToString(item[field]);
        }

        private static void WaitUntilFinished(OperationStatus status)
        {
            // Polls at most 200 times with 50 ms between checks, so an edit gets about 10 seconds
            // before the assertion fails.
            for (int i = 0; i < 200 && !status.IsFinished; i++)
                Thread.Sleep(50);
            Assert.True(status.IsFinished, "the edit did not finish");
        }

        private static SPListItem Item(Guid listId, int id)
        {
            return new SPSite(Url).RootWeb.Lists[listId].GetItemById(id);
        }

        [Fact]
        public void ThreeSelectedItemsGetTheValuesAsTheUserWhoEditsThemAndReadOnlyColumnsStay()
        {
            HttpRequest request = Request(ListId, "items=1|2|3", "ELRIFEN\\carol");
            // Built from the content type id of the items being edited; FieldValues holds the new
            // value of each column by internal name.
            var properties = new ContentTypeProperties(Item(ListId, 1).ContentType.Id.ToString());
            properties.FieldValues["Status"] = "Closed";
            properties.FieldValues["Code"] = "X";
            var status = new OperationStatus();
            new EditSelectedItemAction(request, properties, ListAs("ELRIFEN\\carol", ListId), null).Execute(status);
            WaitUntilFinished(status);

            // Only the three ids in the query are processed, and all three succeed, even though
            // Code was given a value.
            Assert.Equal(3, status.Count);
            Assert.Equal(3, status.SucceedNum);
            for (int id = 1; id <= 3; id++)
            {
                SPListItem item = Item(ListId, id);
                Assert.Equal("Closed", item["Status"]);
                // Code is read-only, so "X" is dropped and item n keeps "Cn".
                Assert.Equal("C" + id, item["Code"]);
                // A change made as the second user records that user as Editor and moves Modified
                // away from Old.
                Assert.Equal("carol", new SPFieldUserValue(item.ParentList.ParentWeb, Convert.ToString(item["Editor"])).LookupValue);
                Assert.NotEqual(Old, Stored(item, "Modified"));
            }
            // Item 4 was not selected and keeps its Status and its Editor.
            SPListItem other = Item(ListId, 4);
            Assert.Equal("Open", other["Status"]);
            Assert.Equal("administrator", new SPFieldUserValue(other.ParentList.ParentWeb, Convert.ToString(other["Editor"])).LookupValue);
        }

        [Fact]
        public void WithSystemInformationPreservedTheItemsKeepTheirEditorAndModifiedDate()
        {
            HttpRequest request = Request(ListId, "items=2|4", "ELRIFEN\\carol");
            var properties = new ContentTypeProperties(Item(ListId, 2).ContentType.Id.ToString());
            properties.FieldValues["Status"] = "Parked";
            // With this flag true, items 2 and 4 get the new Status but keep the original Editor
            // and the Modified text Old, although another user makes the change.
            properties.FieldValues[ContentTypeProperties.PreverseSysInfo] = true;
            var status = new OperationStatus();
            new EditSelectedItemAction(request, properties, ListAs("ELRIFEN\\carol", ListId), null).Execute(status);
            WaitUntilFinished(status);

            foreach (int id in new[] { 2, 4 })
            {
                SPListItem item = Item(ListId, id);
                Assert.Equal("Parked", item["Status"]);
                Assert.Equal("administrator", new SPFieldUserValue(item.ParentList.ParentWeb, Convert.ToString(item["Editor"])).LookupValue);
                Assert.Equal(Old, Stored(item, "Modified"));
            }
            Assert.Equal("Open", Item(ListId, 1)["Status"]);
        }

        [Fact]
        public void FillEmptyOnlyWritesTheColumnWhereItIsEmpty()
        {
            using (SPSite site = new SPSite(Url))
            {
                SPListItem item = site.RootWeb.Lists[ListId].GetItemById(1);
                // Item 1's Status is cleared first, so of the two selected items only item 1 is
                // empty.
                item["Status"] = null;
                item.SystemUpdate();
            }
            HttpRequest request = Request(ListId, "items=1|2", "ELRIFEN\\carol");
            var properties = new ContentTypeProperties(Item(ListId, 1).ContentType.Id.ToString());
            properties.FieldValues["Status"] = "Filled";
            var status = new OperationStatus();
            // The dictionary marks Status as fill-only-if-empty: item 1 becomes "Filled" and item
            // 2 keeps "Open".
            new EditSelectedItemAction(request, properties, SPContext.Current.List, new Dictionary<string, bool> { { "Status", true } }).Execute(status);
            WaitUntilFinished(status);

            Assert.Equal("Filled", Item(ListId, 1)["Status"]);
            Assert.Equal("Open", Item(ListId, 2)["Status"]);
        }

        [Fact]
        public void CheckedOutDocumentsAreEditedAndCheckedInWithTheComment()
        {
            HttpRequest request = Request(LibraryId, "items=1|2|3", "ELRIFEN\\administrator");
            var properties = new ContentTypeProperties(Item(LibraryId, 1).ContentType.Id.ToString());
            properties.FieldValues["Status"] = "Final";
            // RetainCheckedout false: the three selected files must end checked in (no check-out
            // type, no checked-out user) with the comment "bulk", while file 4 stays checked out
            // with Draft.
            var arguments = new CheckInArgs { CheckInType = SPCheckinType.MajorCheckIn, Comment = "bulk", RetainCheckedout = false };
            var status = new OperationStatus();
            new EditSelectedItemAndCheckInAction(request, properties, SPContext.Current.List, arguments).Execute(status);
            WaitUntilFinished(status);

            Assert.Equal(3, status.SucceedNum);
            for (int id = 1; id <= 3; id++)
            {
                SPListItem item = Item(LibraryId, id);
                Assert.Equal(SPFile.SPCheckOutType.None, item.File.CheckOutType);
                Assert.Null(item.File.CheckedOutByUser);
                Assert.Equal("bulk", item.File.CheckInComment);
                Assert.Equal("Final", item["Status"]);
            }
            SPListItem left = Item(LibraryId, 4);
            Assert.NotEqual(SPFile.SPCheckOutType.None, left.File.CheckOutType);
            Assert.Equal("Draft", left["Status"]);
        }

        [Fact]
        public void DocumentsCheckedInAndKeptCheckedOutAreCheckedOutAgain()
        {
            HttpRequest request = Request(LibraryId, "items=2", "ELRIFEN\\administrator");
            var properties = new ContentTypeProperties(Item(LibraryId, 2).ContentType.Id.ToString());
            properties.FieldValues["Status"] = "Reviewed";
            // With RetainCheckedout true, the check-in records the comment "keep" and the file is
            // then checked out again, still carrying the new Status.
            var arguments = new CheckInArgs { CheckInType = SPCheckinType.MajorCheckIn, Comment = "keep", RetainCheckedout = true };
            var status = new OperationStatus();
            new EditSelectedItemAndCheckInAction(request, properties, SPContext.Current.List, arguments).Execute(status);
            WaitUntilFinished(status);

            SPListItem item = Item(LibraryId, 2);
            Assert.Equal("keep", item.File.CheckInComment);
            Assert.NotEqual(SPFile.SPCheckOutType.None, item.File.CheckOutType);
            Assert.Equal("Reviewed", item["Status"]);
        }

        [Fact]
        public void ADocumentDeletedAfterItsSelectionIsSkippedAndTheOthersAreEditedAndCheckedIn()
        {
            // Id 9 is not in the library (its items are 1 to 4), standing for a document deleted
            // after it was selected.
            HttpRequest request = Request(LibraryId, "items=1|9|2", "ELRIFEN\\administrator");
            var properties = new ContentTypeProperties(Item(LibraryId, 1).ContentType.Id.ToString());
            properties.FieldValues["Status"] = "Final";
            var arguments = new CheckInArgs { CheckInType = SPCheckinType.MajorCheckIn, Comment = "bulk", RetainCheckedout = false };
            var status = new OperationStatus();
            new EditSelectedItemAndCheckInAction(request, properties, SPContext.Current.List, arguments).Execute(status);
            WaitUntilFinished(status);

            // The missing id still counts as processed (3) but not as succeeded (2), and the
            // action goes on to edit item 2 after it.
            Assert.Equal(3, status.ProcessedNum);
            Assert.Equal(2, status.SucceedNum);
            Assert.Equal("Final", Item(LibraryId, 2)["Status"]);
        }

        [Fact]
        public void AChainOfCopiesFillsTheMiddleColumnBeforeItIsCopiedOn()
        {
            HttpRequest request = Request(ListId, "items=2", "ELRIFEN\\administrator");
            var properties = new ContentTypeProperties(Item(ListId, 2).ContentType.Id.ToString());
            // No direct values, so only the column copies below change the item.
            properties.FieldValues = new Dictionary<string, object>();
            // Each key is the column written and its value the column copied from. For item 2
            // (Title Alpine, Status Open, Code C2), Status must take C2 from Code before Title
            // copies Status, so both end as "C2".
            properties.MappingColumns = new Dictionary<string, string> { { "Title", "Status" }, { "Status", "Code" } };
            var status = new OperationStatus();
            new EditSelectedItemAction(request, properties, SPContext.Current.List, null).Execute(status);
            WaitUntilFinished(status);

            Assert.Equal("C2", Item(ListId, 2)["Status"]);
            Assert.Equal("C2", Item(ListId, 2)["Title"]);
        }

        [Fact]
        public void ALookupColumnOfAListInAnotherWebIsCopiedAsTheLookedUpValue()
        {
            HttpRequest request = Request(ListId, "items=3", "ELRIFEN\\administrator");
            var properties = new ContentTypeProperties(Item(ListId, 3).ContentType.Id.ToString());
            properties.FieldValues = new Dictionary<string, object>();
            // Client holds "1;#…", a lookup into a list of another web; Status must receive the
            // looked-up title, not the raw "id;#value" text.
            properties.MappingColumns = new Dictionary<string, string> { { "Status", "Client" } };
            var status = new OperationStatus();
            new EditSelectedItemAction(request, properties, SPContext.Current.List, null).Execute(status);
            WaitUntilFinished(status);

            // Joining the messages makes any error text the action reported appear in the failure
            // output.
            Assert.Equal("", string.Join("|", status.messages.Select(m => m.Content)));
            Assert.Equal("Acme", Item(ListId, 3)["Status"]);
        }

        private static void EnableAutoComplete(params string[] fields)
        {
            SPList list = new SPSite(Url).RootWeb.Lists[ListId];
            var setting = new Setting();
            // The setting lists the internal names of the columns that get auto-complete and is
            // saved on the list.
            setting.Fields.AddRange(fields);
            SettingHelper.SaveSetting(list, setting);
        }

        [Fact]
        public void AutoCompleteSuggestsTheDistinctValuesThatBeginWithThePrefix()
        {
            // Called first because SPContext.Current.List below resolves the list from the context
            // this request installs.
            Request(ListId, "field=Title&keyword=Al", "ELRIFEN\\administrator");
            EnableAutoComplete("Title");
            SPList list = SPContext.Current.List;

            Assert.True(new AutoCompleteFacade(list).ColumnAutoCompleteEnabled("Title"));
            Assert.False(new AutoCompleteFacade(list).ColumnAutoCompleteEnabled("Status"));
            // Item titles Alpha, Alpine, Beta, Alpha give "Alpha" once despite two items, and
            // "Alpine"; Beta is left out for "Al". OrderBy is used because the order of the answer
            // is not asserted.
            Assert.Equal(new[] { "Alpha", "Alpine" }, new ColumnsValueFilter(list).GetColumnValuesByList("Title", "Al", 30).OrderBy(v => v).ToArray());
            Assert.Equal(new[] { "Beta" }, new ColumnsValueFilter(list).GetColumnValuesByList("Title", "B", 30).ToArray());
            // No title begins with "Z", so the answer is empty rather than null.
            Assert.Empty(new ColumnsValueFilter(list).GetColumnValuesByList("Title", "Z", 30));
        }

        [Fact]
        public void AutoCompleteIsRefusedAfterTheTrial()
        {
            Request(ListId, "field=Title&keyword=Al", "ELRIFEN\\administrator");
            EnableAutoComplete("Title");
            Assert.True(new AutoCompleteFacade(SPContext.Current.List).ColumnAutoCompleteEnabled("Title"));

            // The farm's license data for the feature; moving the install date 31 days back and
            // saving it puts the farm past the trial, which the assertions below require.
            FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(ProjectGlobal.FeatureId);
            farmData.ProductInstallationDate = DateTime.Today.AddDays(-31);
            farmData.SaveToFarm();

            // A new request, so the license check and the facade run in a fresh context after the
            // license data changed.
            Request(ListId, "field=Title&keyword=Al", "ELRIFEN\\administrator");
            Assert.False(ProjectGlobal.LicenseUtility.LicenseValid);
            Assert.False(new AutoCompleteFacade(SPContext.Current.List).ColumnAutoCompleteEnabled("Title"));
        }
    }
}
