/*
 * Runs List Transfer end to end through an ASP.NET application domain that the class fixture
 * creates once. Each test writes its own farm file and opens it in this domain and in the web
 * domain, sends GET or POST requests to the handler and pages, then reads the farm back here to
 * check the result. Paste builds the clipboard cookie the ribbon would set, Progress polls a run,
 * and Inputs and NameOf scrape a page's form so that posts carry its view state and control names.
 * Send reopens the farm after every request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using ElriFen.ListTransfer.ItemCopy;
using ElriFen.ListTransfer.ItemCopy.Model;
using ElriFen.Host;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>007 List Transfer served by the host's web application, as its users reach it: the handler
    /// (_layouts/15/ElriFen.ListTransfer/ListTransferHandler.ashx) that the ribbon's paste and duplicate and the pages
    /// call, the copy dialog, progress page, item picker and site tree, and the ribbon on a list page; on a farm that
    /// the test writes: items with attachments, a column mapped onto another internal name, unique permissions,
    /// a document with versions, a folder with a sub-folder.</summary>
    public class ListTransferTests : IDisposable, IClassFixture<ListTransferTests.Web>
    {
        /// <summary>
        /// The role given to user 7 on Tasks item 1, so that copies can be checked for keeping that
        /// unique assignment.
        /// </summary>
        private const string ContributeId = "1073741827";
        private const string HandlerUrl = "http://lt.test/_layouts/15/ElriFen.ListTransfer/ListTransferHandler.ashx";

        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "lt-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        /// <summary>
        /// Saved so that Dispose can restore the variable the constructor overwrites; otherwise
        /// later test classes would see this class's hive folder.
        /// </summary>
        private readonly string setupPathBefore = Environment.GetEnvironmentVariable("SHAREPOINT_SETUP_PATH");
        /// <summary>
        /// The farm's LogLocation. Nothing creates it before a run, which is why Dispose checks
        /// Exists and WithoutTheLogNothingIsTraced accepts it being absent.
        /// </summary>
        private readonly string logFolder = Path.Combine(Path.GetTempPath(), "lt-logs-" + Guid.NewGuid().ToString("N"));
        private readonly Guid tasksId = Guid.NewGuid();
        private readonly Guid tasksViewId = Guid.NewGuid();
        private readonly Guid archiveId = Guid.NewGuid();
        private readonly Guid docsId = Guid.NewGuid();
        private readonly Guid oldDocsId = Guid.NewGuid();
        private readonly Guid boardId = Guid.NewGuid();

        private readonly Web web;

        public ListTransferTests(Web web)
        {
            this.web = web;
            // Set before the farm is opened here, so that code in this domain reads the hive
            // folder that holds 007's resource files.
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", HiveFolder());
            // Title keeps the built-in field ID in every list, while the other columns get a new
            // GUID per list.
            string title = SPBuiltInFieldId.Title.ToString("B");
            string contentType = "<Field ID='" + SPBuiltInFieldId.ContentTypeId.ToString("B") + "' Name='ContentTypeId' StaticName='ContentTypeId' DisplayName='Content Type ID' Type='ContentTypeId' Hidden='TRUE' ReadOnly='TRUE'/>"
                + "<Field ID='" + SPBuiltInFieldId.FileLeafRef.ToString("B") + "' Name='FileLeafRef' StaticName='FileLeafRef' DisplayName='Name' Type='File' Hidden='TRUE'/>";
            // Columns both libraries get: created and modified dates and users, their text forms,
            // and the check-in comment.
            string library = Field(SPBuiltInFieldId.Created, "Created", "DateTime", "Created") + Field(SPBuiltInFieldId.Modified, "Modified", "DateTime", "Modified")
                + Field(SPBuiltInFieldId.Author, "Author", "User", "Created By") + Field(SPBuiltInFieldId.Editor, "Editor", "User", "Modified By")
                + Field(SPBuiltInFieldId.Created_x0020_By, "Created_x0020_By", "Text", "Document Created By")
                + Field(SPBuiltInFieldId.Modified_x0020_By, "Modified_x0020_By", "Text", "Document Modified By")
                + Field(SPBuiltInFieldId._CheckinComment, "_CheckinComment", "Lookup", "Check In Comment");
            // Tasks: four items; Alpha has an older version, an attachment and a unique assignment
            // for user 7, and Gamma's Code is TAKEN. The view pages after three rows. Archive
            // stores Amount as Amount0 under the same display name, and its unique Code column
            // already holds TAKEN, so Gamma cannot be copied there. Docs: plan.txt at 3.0 with two
            // earlier file versions. Old Docs: folder Minutes with sub-folder 2024. Board is a
            // list that a later test expects to get no ribbon.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin' LogLocation='" + logFolder + @"'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://lt.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='6928b71f-528d-4e78-b922-00d1eba8da29' Version='1.3.508.0' TimeActivated='2024-01-01T00:00:00Z'/></Features>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
      </Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments><RoleAssignment Principal='1'><Binding RoleDefinition='1073741829'/></RoleAssignment></RoleAssignments>
        <List Id='" + tasksId + @"' Title='Tasks' Url='Lists/Tasks' BaseTemplate='100' BaseType='0' EnableAttachments='TRUE' EnableVersioning='TRUE' NextId='5'>
          <Fields>
            <Field ID='" + title + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>" + contentType + @"
            <Field ID='" + Guid.NewGuid() + @"' Name='Amount' StaticName='Amount' DisplayName='Amount' Type='Number'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Code' StaticName='Code' DisplayName='Code' Type='Text'/>" + Field(SPBuiltInFieldId.ID, "ID", "Counter", "ID") + @"
          </Fields>
          <Views>
            <View ID='" + tasksViewId.ToString("B") + @"' DisplayName='All Items' Url='AllItems.aspx' DefaultView='TRUE' Type='HTML'>
              <ViewFields><FieldRef Name='Title'/><FieldRef Name='Amount'/></ViewFields><Query></Query><RowLimit Paged='TRUE'>3</RowLimit>
            </View>
          </Views>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'>
              <Value Name='Title'>Alpha</Value><Value Name='Amount'>10</Value><Value Name='Code'>A1</Value><Value Name='_UIVersionString'>2.0</Value>
              <Version Label='1.0' Created='2024-01-01T08:00:00Z' CreatedBy='1;#Admin'><Value Name='Title'>Alpha draft</Value></Version>
              <Attachment Name='alpha.txt'>" + B64("alpha notes") + @"</Attachment>
              <RoleAssignments><RoleAssignment Principal='7'><Binding RoleDefinition='" + ContributeId + @"'/></RoleAssignment></RoleAssignments>
            </Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"'>
              <Value Name='Title'>Beta</Value><Value Name='Amount'>3.5</Value><Value Name='Code'>B2</Value>
              <Attachment Name='beta.txt'>" + B64("beta notes") + @"</Attachment>
            </Item>
            <Item ID='3' UniqueId='" + Guid.NewGuid() + @"'>
              <Value Name='Title'>Gamma</Value><Value Name='Amount'>7</Value><Value Name='Code'>TAKEN</Value>
            </Item>
            <Item ID='4' UniqueId='" + Guid.NewGuid() + @"'>
              <Value Name='Title'>Delta</Value><Value Name='Amount'>1</Value><Value Name='Code'>D4</Value>
              <Attachment Name='delta.txt'>" + B64("delta notes") + @"</Attachment>
            </Item>
          </Items>
        </List>
        <List Id='" + archiveId + @"' Title='Archive' Url='Lists/Archive' BaseTemplate='100' BaseType='0' EnableAttachments='TRUE' NextId='2'>
          <Fields>
            <Field ID='" + title + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>" + contentType + @"
            <Field ID='" + Guid.NewGuid() + @"' Name='Amount0' StaticName='Amount0' DisplayName='Amount' Type='Number'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Code' StaticName='Code' DisplayName='Code' Type='Text' EnforceUniqueValues='TRUE'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Remark' StaticName='Remark' DisplayName='Remark' Type='Note'/>
          </Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Kept</Value><Value Name='Code'>TAKEN</Value></Item>
          </Items>
        </List>
        <List Id='" + docsId + @"' Title='Docs' Url='Docs' BaseTemplate='101' BaseType='1' EnableVersioning='TRUE' NextId='2'>
          <Fields>
            <Field ID='" + title + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>" + contentType + library
                + Field(SPBuiltInFieldId.ID, "ID", "Counter", "ID") + Field(SPBuiltInFieldId.File_x0020_Size, "File_x0020_Size", "Lookup", "File Size") + @"
          </Fields>
          <Views><View ID='" + Guid.NewGuid().ToString("B") + @"' DisplayName='All Documents' Url='Forms/AllItems.aspx' DefaultView='TRUE' Type='HTML'><ViewFields><FieldRef Name='Title'/></ViewFields><Query></Query></View></Views>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Name='plan.txt'>
              <Value Name='Title'>Plan</Value><Value Name='_UIVersionString'>3.0</Value>
              <Version Label='1.0' Created='2024-01-01T08:00:00Z' CreatedBy='1;#Admin'><Value Name='Title'>Plan</Value></Version>
              <Version Label='2.0' Created='2024-01-02T08:00:00Z' CreatedBy='1;#Admin'><Value Name='Title'>Plan</Value></Version>
              <File>
                <Content>" + B64("plan v3") + @"</Content>
                <FileVersion Label='1.0' Created='2024-01-01T08:00:00Z' CreatedBy='1;#Admin' CheckInComment='first'><Content>" + B64("plan v1") + @"</Content></FileVersion>
                <FileVersion Label='2.0' Created='2024-01-02T08:00:00Z' CreatedBy='1;#Admin' CheckInComment='second'><Content>" + B64("plan v2") + @"</Content></FileVersion>
              </File>
            </Item>
          </Items>
        </List>
        <List Id='" + oldDocsId + @"' Title='Old Docs' Url='OldDocs' BaseTemplate='101' BaseType='1' EnableVersioning='TRUE' NextId='3'>
          <Fields>" + Field(SPBuiltInFieldId.ID, "ID", "Counter", "ID") + @"
            <Field ID='" + title + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>" + contentType + library + @"
          </Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"' FSObjType='1' Folder='' Name='Minutes'/>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"' FSObjType='1' Folder='Minutes' Name='2024'/>
          </Items>
        </List>
        <List Id='" + boardId + @"' Title='Board' Url='Lists/Board' BaseTemplate='108' BaseType='0' NextId='1'>
          <Fields><Field ID='" + title + @"' Name='Title' StaticName='Title' DisplayName='Subject' Type='Text'/></Fields>
          <Views><View ID='" + Guid.NewGuid().ToString("B") + @"' DisplayName='All Items' Url='AllItems.aspx' DefaultView='TRUE' Type='HTML'><ViewFields><FieldRef Name='Title'/></ViewFields><Query></Query></View></Views>
          <Items/>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            // Both domains open the same file: SPFarm here to read results, and web.Domain to
            // serve the requests.
            SPFarm.Open(farmPath);
            web.Domain.Open(farmPath, HiveFolder());
        }

        public void Dispose()
        {
            // Restores the earlier value; when it was unset, passing null removes the variable
            // again.
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", setupPathBefore);
            File.Delete(farmPath);
            if (Directory.Exists(logFolder))
                Directory.Delete(logFolder, true);
        }

        /// <summary>
        /// Builds a minimal field element; Name doubles as StaticName, and the GUID is written with
        /// braces.
        /// </summary>
        private static string Field(Guid id, string name, string type, string title)
        {
            return "<Field ID='" + id.ToString("B") + "' Name='" + name + "' StaticName='" + name + "' DisplayName='" + title + "' Type='" + type + "'/>";
        }

        private static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>The repository's setup folder (sites/hive), which holds 007's resource files.</summary>
        private static string HiveFolder()
        {
            // Walks up from the test binaries' folder until a sites/hive with a Resources folder
            // appears, and throws if no ancestor has one.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string hive = Path.Combine(dir.FullName, "sites", "hive");
                if (Directory.Exists(Path.Combine(hive, "Resources")))
                {
                    return hive;
                }
            }
            throw new DirectoryNotFoundException("sites/hive");
        }

        /// <summary>Runs one request of the handler through the host's web application, and returns what it wrote.</summary>
        private string Request(string query, string cookie = null)
        {
            // A non-200 status fails the test with the response body as its message, which shows
            // the handler's error page.
            ResponseData response = Send("GET", HandlerUrl, query, cookie, null);
            Assert.True(response.Status == 200, Encoding.UTF8.GetString(response.Body));
            return Encoding.UTF8.GetString(response.Body);
        }

        /// <summary>One request through the host's web application (ASP.NET in its own domain, as the host serves
        /// it); the farm that the request saved is then read again here.</summary>
        private ResponseData Send(string verb, string url, string query, string cookie, string form)
        {
            // Only the path of url is used; the host name, addresses and port come from the fixed
            // fields below.
            string path = new Uri(url).AbsolutePath;
            var request = new RequestData
            {
                Verb = verb,
                Path = path,
                Query = query,
                RawUrl = path + (string.IsNullOrEmpty(query) ? string.Empty : "?" + query),
                RemoteAddress = "127.0.0.1",
                LocalAddress = "127.0.0.1",
                LocalPort = 80,
                ServerName = "lt.test",
                Body = form == null ? new byte[0] : Encoding.UTF8.GetBytes(form),
            };
            // Headers are name and value pairs held as two-element arrays. Host matches ServerName
            // and the web application's host in the farm file.
            request.Headers.Add(new[] { "Host", "lt.test" });
            if (cookie != null)
            {
                request.Headers.Add(new[] { "Cookie", cookie });
            }
            // A posted body needs its content type and length so that ASP.NET parses it into form
            // fields.
            if (form != null)
            {
                request.Headers.Add(new[] { "Content-Type", "application/x-www-form-urlencoded" });
                request.Headers.Add(new[] { "Content-Length", request.Body.Length.ToString() });
            }
            ResponseData response = web.Domain.Process(request);
            // The request ran in the web domain, which saved the farm to the file; reopening it
            // here makes those changes visible to the SPSite reads that follow.
            SPFarm.Open(farmPath);
            return response;
        }

        private static string Header(ResponseData response, string name)
        {
            // Names compare without regard to case; the result is null when the header is absent.
            string[] header = response.Headers.FirstOrDefault(h => string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase));
            return header == null ? null : header[1];
        }

        /// <summary>The name and value of each input of a page's form, by the id that the code-behind gives it.</summary>
        private static Dictionary<string, string> Inputs(string html)
        {
            // Keys are each input's full name attribute; a later input with the same name
            // overwrites an earlier one. Values are HTML-decoded so that view state posts back
            // exactly as rendered.
            var inputs = new Dictionary<string, string>();
            foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(html, "<input[^>]*>"))
            {
                string tag = match.Value;
                string name = Attribute(tag, "name");
                if (name != null)
                {
                    // An input without a value attribute maps to an empty string.
                    inputs[name] = HttpUtility.HtmlDecode(Attribute(tag, "value") ?? string.Empty);
                }
            }
            return inputs;
        }

        private static string Attribute(string tag, string name)
        {
            // Matches only double-quoted values; \b keeps name from matching inside a longer word,
            // for example username.
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }

        private static string NameOf(Dictionary<string, string> inputs, string id)
        {
            // ASP.NET joins naming-container prefixes with '$', so a control is found by its id as
            // the last segment. Single throws when no input, or more than one, matches.
            return inputs.Keys.Single(k => k == id || k.EndsWith("$" + id, StringComparison.Ordinal));
        }

        /// <summary>The ribbon's paste: the clipboard cookie names the source site, list, operation and items; the
        /// request's List is the list pasted into.</summary>
        private Dictionary<string, object> Paste(Guid sourceList, string operation, string ids, Guid targetList)
        {
            // Cookie layout: web URL, source list GUID, operation and pipe-joined IDs, separated
            // by "||". The value is URL-encoded because it holds slashes, colons and pipes.
            string clipboard = "http://lt.test/||" + sourceList + "||" + operation + "||" + ids;
            string answer = Request("Type=CopyToClipBoard&List=" + targetList, "copyToClipBoardCookie=" + HttpUtility.UrlEncode(clipboard));
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer);
        }

        /// <summary>The progress page's poll: the run's state and its log.</summary>
        private Dictionary<string, object> Progress(object progressId)
        {
            // progressId is the Id from a paste answer or the ProgressId of the progress page,
            // appended unchanged.
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Request("Type=Progress&ProgressId=" + progressId));
        }

        private static SPList List(SPWeb web, Guid id)
        {
            return web.Lists[id];
        }

        private static SPListItem ByTitle(SPList list, string title)
        {
            // Null when no item has the title; SingleOrDefault throws when two do, so a duplicated
            // title fails the test instead of picking one.
            return list.Items.Cast<SPListItem>().SingleOrDefault(i => (string)i["Title"] == title);
        }

        private static string Attachment(SPListItem item, string name)
        {
            // Attachments live under the item's attachment URL prefix. The file is read whole and
            // decoded as UTF-8, matching how B64 encoded it.
            SPFile file = item.Web.GetFile(item.Attachments.UrlPrefix + name);
            return Encoding.UTF8.GetString(file.OpenBinary());
        }

        private static string[] Members(SPListItem item)
        {
            // The sorted names of every principal with a role assignment, so comparisons do not
            // depend on order.
            return item.RoleAssignments.Cast<SPRoleAssignment>().Select(a => a.Member.Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void PastedCopyKeepsValuesAttachmentsAndPermissionsAndLogsTheItemThatFails()
        {
            Dictionary<string, object> answer = Paste(tasksId, "Copy", "1|2|3|4", archiveId);

            // Gamma's Code TAKEN clashes with Archive's unique Code column, so three items succeed
            // and one fails.
            Assert.Equal("'3' item(s) pasted successfully and '1' item(s) failed.", answer["ResultMsg"]);
            using (var site = new SPSite("http://lt.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                SPList archive = List(web, archiveId);
                // The one existing Kept item plus the three copies.
                Assert.Equal(4, archive.ItemCount);

                SPListItem alpha = ByTitle(archive, "Alpha");
                // Amount lands in Amount0, the Archive column with the same display name.
                Assert.Equal(10.0, Convert.ToDouble(alpha["Amount0"]));
                Assert.Equal("A1", alpha["Code"]);
                Assert.Equal("alpha notes", Attachment(alpha, "alpha.txt"));
                Assert.True(alpha.HasUniqueRoleAssignments);
                Assert.Equal(new[] { "Ann" }, Members(alpha));
                // Only the current values arrive: the copy is at 1.0 with no other version,
                // although the source item had an earlier one.
                Assert.Equal("1.0", alpha["_UIVersionString"]);
                Assert.Equal(0, alpha.Versions.Cast<SPListItemVersion>().Count(v => v.VersionLabel != "1.0"));

                SPListItem beta = ByTitle(archive, "Beta");
                Assert.Equal(3.5, Convert.ToDouble(beta["Amount0"]));
                Assert.Equal("beta notes", Attachment(beta, "beta.txt"));
                // Beta had no unique assignment in Tasks, so its copy has none either.
                Assert.False(beta.HasUniqueRoleAssignments);
                Assert.Equal("delta notes", Attachment(ByTitle(archive, "Delta"), "delta.txt"));

                // Gamma's code is taken in the archive: it fails, is logged, and the others go on.
                Assert.Null(ByTitle(archive, "Gamma"));
                // The existing item that holds TAKEN is untouched by the failed copy.
                Assert.Equal("Kept", ByTitle(archive, "Kept")["Title"]);

                // A copy leaves the source as it was.
                Assert.Equal(4, List(web, tasksId).ItemCount);
            }

            Dictionary<string, object> progress = Progress(answer["Id"]);
            Assert.True((bool)progress["Complete"]);
            var messages = ((ArrayList)progress["Messages"]).Cast<Dictionary<string, object>>().ToList();
            Dictionary<string, object> failure = Assert.Single(messages);
            // The single message names item 3 at level 2; only the ending of its text is checked.
            Assert.Equal(3, failure["ItemId"]);
            Assert.Equal(2, failure["Level"]);
            Assert.EndsWith("3_.000", (string)failure["Message"]);
        }

        [Fact]
        public void PastedMoveRemovesTheMovedSourceItemsAndKeepsTheOneThatFailed()
        {
            // Moves three items: Alpha and Beta leave Tasks, Gamma fails on its Code and stays,
            // and Delta was never selected.
            Dictionary<string, object> answer = Paste(tasksId, "Move", "1|2|3", archiveId);

            Assert.Equal("'2' item(s) moved successfully and '1' item(s) failed.", answer["ResultMsg"]);
            using (var site = new SPSite("http://lt.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                SPList tasks = List(web, tasksId);
                Assert.Null(ByTitle(tasks, "Alpha"));
                Assert.Null(ByTitle(tasks, "Beta"));
                Assert.NotNull(ByTitle(tasks, "Gamma"));
                Assert.NotNull(ByTitle(tasks, "Delta"));

                SPList archive = List(web, archiveId);
                SPListItem alpha = ByTitle(archive, "Alpha");
                Assert.Equal(10.0, Convert.ToDouble(alpha["Amount0"]));
                Assert.Equal("alpha notes", Attachment(alpha, "alpha.txt"));
                Assert.Equal(new[] { "Ann" }, Members(alpha));
                Assert.Equal("beta notes", Attachment(ByTitle(archive, "Beta"), "beta.txt"));
                Assert.Null(ByTitle(archive, "Gamma"));
            }
        }

        [Fact]
        public void PastedMoveOfADocumentReplaysItsVersionsInTheTargetLibrary()
        {
            // Moves the only document from Docs to Old Docs. The file must keep its current
            // content and label 3.0, and its two earlier versions must be rebuilt with their
            // content and check-in comments, in order.
            Dictionary<string, object> answer = Paste(docsId, "Move", "1", oldDocsId);

            Assert.Equal("The item(s) were moved successfully.", answer["ResultMsg"]);
            using (var site = new SPSite("http://lt.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                Assert.Equal(0, List(web, docsId).ItemCount);
                SPFile moved = web.GetFile("/OldDocs/plan.txt");
                Assert.True(moved.Exists);
                Assert.Equal("plan v3", Encoding.UTF8.GetString(moved.OpenBinary()));
                Assert.Equal("3.0", moved.UIVersionLabel);
                SPFileVersion[] versions = moved.Versions.Cast<SPFileVersion>().ToArray();
                Assert.Equal(new[] { "1.0", "2.0" }, versions.Select(v => v.VersionLabel).ToArray());
                Assert.Equal(new[] { "plan v1", "plan v2" }, versions.Select(v => Encoding.UTF8.GetString(v.OpenBinary())).ToArray());
                Assert.Equal(new[] { "first", "second" }, versions.Select(v => v.CheckInComment).ToArray());
            }
        }

        [Fact]
        public void PastedMoveOfATenthMinorDraftKeepsItADraftInTheTarget()
        {
            // Both libraries keep minor versions; the target holds an earlier draft of the document.
            File.WriteAllText(farmPath, File.ReadAllText(farmPath).Replace("BaseTemplate='101'", "BaseTemplate='101' EnableMinorVersions='TRUE'")
                .Replace("_UIVersionString'>3.0<", "_UIVersionString'>2.10<").Replace("Name='2024'/>", "Name='2024'/><Item ID='3' UniqueId='" + Guid.NewGuid()
                + "' FSObjType='0' Name='plan.txt'><Value Name='_UIVersionString'>0.1</Value><File><Content>" + B64("plan draft") + "</Content></File></Item>"));
            web.Domain.Open(farmPath, HiveFolder());

            Paste(docsId, "Move", "1", oldDocsId);

            using (var site = new SPSite("http://lt.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                // After the move, the file in Old Docs must stay a draft rather than be published.
                Assert.Equal(SPFileLevel.Draft, web.GetFile("/OldDocs/plan.txt").Level);
            }
        }

        [Fact]
        public void PastedCopyOfAnItemDeletedMeanwhileLogsItAndCopiesTheRest()
        {
            // Tasks has no item 9, so that one fails while item 2 is copied, and the run still
            // reports Complete.
            Dictionary<string, object> answer = Paste(tasksId, "Copy", "2|9", archiveId);

            Assert.Equal("'1' item(s) pasted successfully and '1' item(s) failed.", answer["ResultMsg"]);
            Assert.True((bool)Progress(answer["Id"])["Complete"]);
        }

        [Fact]
        public void PastedMoveOfAFolderIntoItsOwnSubFolderIsRefusedNamingBoth()
        {
            string clipboard = "http://lt.test/||" + oldDocsId + "||Move||1";
            // With RootFolder at Minutes/2024, the target is a sub-folder of the folder being
            // moved (item 1, Minutes), and the answer refuses the paste and names both.
            string answer = Request("Type=CopyToClipBoard&List=" + oldDocsId + "&RootFolder=" + HttpUtility.UrlEncode("/OldDocs/Minutes/2024"),
                "copyToClipBoardCookie=" + HttpUtility.UrlEncode(clipboard));

            Assert.Equal("Cannot move the item 'Minutes' to its sub-folder '2024'.", new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer)["ResultMsg"]);
        }

        [Fact]
        public void DuplicateMakesASuffixedCopyInTheSameListAndOpensItsEditForm()
        {
            // This request uses lower-case parameter names. The copy is titled with -Duplicated
            // appended, and the answer's message ends with the copy's ID.
            string answer = Request("Type=duplicateitem&list=" + tasksId + "&id=1");

            var result = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer);
            Assert.Equal("OK", result["result"]);
            using (var site = new SPSite("http://lt.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                SPList tasks = List(web, tasksId);
                SPListItem copy = ByTitle(tasks, "Alpha-Duplicated");
                Assert.NotNull(copy);
                Assert.EndsWith("?ID=" + copy.ID, (string)result["message"]);
                Assert.Equal(10.0, Convert.ToDouble(copy["Amount"]));
                Assert.Equal("alpha notes", Attachment(copy, "alpha.txt"));
                Assert.Equal(new[] { "Ann" }, Members(copy));
                Assert.NotNull(ByTitle(tasks, "Alpha"));
                // The four items plus the duplicate, with the original still in place.
                Assert.Equal(5, tasks.ItemCount);
            }
        }

        [Fact]
        public void CopyDialogMovesInTheBackgroundWithAManualColumnMappingAndShowsTheProgress()
        {
            string dialog = "http://lt.test/_layouts/15/ElriFen.ListTransfer/CopyItem.aspx";
            // Items 1 and 3 of Tasks as a move from the list root, requested as the dialog would
            // be.
            string query = "List=" + tasksId + "&RootFolder=&ids=1|3&op=move&IsDlg=1";
            ResponseData page = Send("GET", dialog, query, null, null);
            string html = Encoding.UTF8.GetString(page.Body);
            Assert.True(page.Status == 200, html);
            Dictionary<string, string> inputs = Inputs(html);

            // Posts back the page's own view state and progress ID together with the choices a
            // user would make: Archive by URL from the dropdown, keep permissions and attachments,
            // and a manual column mapping.
            var form = new Dictionary<string, string>
            {
                { "__VIEWSTATE", inputs["__VIEWSTATE"] },
                { NameOf(inputs, "ProgressIdControl"), inputs[NameOf(inputs, "ProgressIdControl")] },
                { NameOf(inputs, "SelectTargetType"), "Dropdown" },
                { NameOf(inputs, "CopyTargetUrl"), "http://lt.test/Lists/Archive" },
                { NameOf(inputs, "PreserveInfoItemPermission"), "on" },
                { NameOf(inputs, "PreserveInfoAttach"), "on" },
                { NameOf(inputs, "ColumnMap"), "ColumnMapManually" },
                { "columnmappingresult", "Title Title Amount Amount0 Code Remark" },
                { NameOf(inputs, "ButtonCopy"), inputs[NameOf(inputs, "ButtonCopy")] },
            };
            // The generator field is posted only when the page rendered one.
            if (inputs.ContainsKey("__VIEWSTATEGENERATOR"))
                form["__VIEWSTATEGENERATOR"] = inputs["__VIEWSTATEGENERATOR"];
            string body = string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value)));
            ResponseData posted = Send("POST", dialog, query, null, body);

            // A successful post answers with a redirect to the progress page, whose ProgressId
            // must be the one rendered into the dialog's form.
            Assert.True(posted.Status == 302, Encoding.UTF8.GetString(posted.Body));
            Uri progressPage = new Uri(new Uri(dialog), Header(posted, "Location"));
            Assert.EndsWith("/_layouts/ElriFen.ListTransfer/Progress.aspx", progressPage.AbsolutePath);
            string progressId = HttpUtility.ParseQueryString(progressPage.Query)["ProgressId"];
            Assert.Equal(inputs[NameOf(inputs, "ProgressIdControl")], progressId);

            // The progress page is requested with the redirect's query and must render the same
            // ProgressId.
            ResponseData progressHtml = Send("GET", progressPage.GetLeftPart(UriPartial.Path), progressPage.Query.TrimStart('?'), null, null);
            Assert.True(progressHtml.Status == 200, Encoding.UTF8.GetString(progressHtml.Body));
            Assert.Contains(progressId, Encoding.UTF8.GetString(progressHtml.Body));

            Dictionary<string, object> progress = null;
            // Polls up to 100 times, 100 ms apart (about ten seconds), until Complete. The move
            // runs in the background, so the first polls may find it unfinished.
            for (int i = 0; i < 100 && (progress == null || !(bool)progress["Complete"]); i++)
            {
                System.Threading.Thread.Sleep(100);
                string answer = Request("Type=Progress&ProgressId=" + progressId);
                progress = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer);
            }
            // This also fails if the loop ran out of polls before the run completed.
            Assert.True((bool)progress["Complete"]);
            // TotalUploadFile counts the two moved items, and an empty log means neither failed.
            Assert.Equal(2, progress["TotalUploadFile"]);
            Assert.Empty((ArrayList)progress["Messages"]);

            using (var site = new SPSite("http://lt.test/"))
            using (SPWeb spWeb = site.OpenWeb())
            {
                SPList archive = List(spWeb, archiveId);
                SPListItem alpha = ByTitle(archive, "Alpha");
                Assert.Equal(10.0, Convert.ToDouble(alpha["Amount0"]));
                // The manual mapping put A1 into Remark and left Code empty.
                Assert.Equal("A1", alpha["Remark"]);
                Assert.Null(alpha["Code"]);
                Assert.Equal("alpha notes", Attachment(alpha, "alpha.txt"));
                Assert.Equal(new[] { "Ann" }, Members(alpha));
                Assert.Equal("TAKEN", ByTitle(archive, "Gamma")["Remark"]);

                SPList tasks = List(spWeb, tasksId);
                Assert.Null(ByTitle(tasks, "Alpha"));
                Assert.Null(ByTitle(tasks, "Gamma"));
                Assert.NotNull(ByTitle(tasks, "Beta"));
            }
        }

        [Fact]
        public void WithoutTheLogNothingIsTraced()
        {
            // Without the log enabled in the settings, a copy writes no line containing "copied";
            // the folder may not exist at all.
            Paste(tasksId, "Copy", "2", archiveId);

            Assert.False(Directory.Exists(logFolder) && Directory.GetFiles(logFolder, "*.log").SelectMany(File.ReadAllLines).Any(l => l.Contains("copied")));
        }

        [Fact]
        public void ColumnMappingServiceOffersTheTargetColumnsEachSourceColumnCanFillAndMapsByTitle()
        {
            string answer = Request("Type=ColumnMapping&SourceList=" + tasksId + "&targetList=" + HttpUtility.UrlEncode("http://lt.test/Lists/Archive"));

            var result = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(answer);
            var targets = (Dictionary<string, object>)result["TargetFields"];
            // Entries whose internal name is the empty GUID are dropped, and the rest are sorted
            // by internal name before comparing.
            Func<string, string[]> offered = source => ((ArrayList)targets[source]).Cast<Dictionary<string, object>>()
                .Select(c => (string)c["InternalName"]).Where(n => n != Guid.Empty.ToString()).OrderBy(n => n).ToArray();
            // A number goes into numbers and text; text into text and notes; hidden and read-only columns are offered for none.
            Assert.Equal(new[] { "Amount0", "Code", "Remark", "Title" }, offered("Amount"));
            Assert.Equal(new[] { "Code", "Remark", "Title" }, offered("Code"));
            // ContentTypeId, a hidden and read-only source column, gets no entry at all.
            Assert.False(targets.ContainsKey("ContentTypeId"));

            // The default mapping pairs Amount with Amount0 by display title and the other columns
            // by equal names. InSameSite is true because both lists are in one web.
            var defaults = ((ArrayList)result["DefaultColumnMapping"]).Cast<Dictionary<string, object>>()
                .ToDictionary(m => (string)m["SourceInternalName"], m => (string)m["TargetInternalName"]);
            Assert.Equal("Amount0", defaults["Amount"]);
            Assert.Equal("Code", defaults["Code"]);
            Assert.Equal("Title", defaults["Title"]);
            Assert.Equal(true, result["InSameSite"]);
        }

        [Fact]
        public void UrlCheckAcceptsAnotherListAndRefusesTheSourceFolderItself()
        {
            // The source is Tasks at its root. Archive passes as a target, while Tasks itself is
            // refused as the current folder.
            string source = "&SourceList=" + tasksId + "&RootFolder=";
            var other = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(
                Request("Type=CheckUrl&url=" + HttpUtility.UrlEncode("http://lt.test/Lists/Archive") + source));
            Assert.Equal("success", other["status"]);
            Assert.Equal("true", other["samesite"]);

            var same = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(
                Request("Type=CheckUrl&url=" + HttpUtility.UrlEncode("http://lt.test/Lists/Tasks") + source));
            Assert.Equal("error", same["status"]);
            Assert.Equal("Target folder can not be current folder.", same["message"]);
        }

        /// <summary>The farm's list and library do not name the DocIcon and ServerUrl columns the picker shows: every
        /// list has them.</summary>
        [Fact]
        public void ItemPickerPagesThroughTheViewAndPassesTheChosenItemsToTheCopyDialog()
        {
            string picker = "http://lt.test/_layouts/15/ElriFen.ListTransfer/SelectItem.aspx";
            // The Tasks view pages after three rows, so the first page shows Alpha to Gamma and
            // links to page=1, where Delta is.
            string query = "List=" + tasksId + "&View=" + tasksViewId + "&op=copy&isdlg=1";
            ResponseData first = Send("GET", picker, query, null, null);
            string html = Encoding.UTF8.GetString(first.Body);
            Assert.True(first.Status == 200, html);
            Assert.Contains("Alpha", html);
            Assert.Contains("Gamma", html);
            Assert.DoesNotContain("Delta", html);
            Assert.Contains("page=1", html);

            ResponseData second = Send("GET", picker, query + "&page=1", null, null);
            Assert.Contains("Delta", Encoding.UTF8.GetString(second.Body));
            // A library requested without a View still renders and lists the document's file name.
            ResponseData library = Send("GET", picker, "List=" + docsId + "&op=copy", null, null);
            Assert.True(library.Status == 200, Encoding.UTF8.GetString(library.Body));
            Assert.Contains("plan.txt", Encoding.UTF8.GetString(library.Body));

            Dictionary<string, string> inputs = Inputs(html);
            // SelectedItems is a plain form field, so its name is posted unchanged, while the
            // button's name is looked up.
            var form = new Dictionary<string, string>
            {
                { "__VIEWSTATE", inputs["__VIEWSTATE"] },
                { "SelectedItems", "1|3" },
                { NameOf(inputs, "ButtonNext"), inputs[NameOf(inputs, "ButtonNext")] },
            };
            if (inputs.ContainsKey("__VIEWSTATEGENERATOR"))
                form["__VIEWSTATEGENERATOR"] = inputs["__VIEWSTATEGENERATOR"];
            ResponseData next = Send("POST", picker, query, null, string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));

            Assert.True(next.Status == 302, Encoding.UTF8.GetString(next.Body));
            string location = Header(next, "Location");
            // The Next button redirects to the copy dialog with the chosen IDs; the Location is
            // URL-decoded before the pipes are checked.
            Assert.Contains("/_layouts/ElriFen.ListTransfer/CopyItem.aspx?List=" + tasksId, location);
            Assert.Contains("ids=1|3&op=copy", HttpUtility.UrlDecode(location));
        }

        /// <summary>A list's view page as the host serves it: SharePoint's master page with the ribbon and the
        /// AdditionalPageHead delegate controls of the active features, List Transfer's ActionControl among them.</summary>
        private string ListPage(string url)
        {
            // Splits off an optional query; only the path and the first query part are used.
            string[] parts = url.Split('?');
            ResponseData page = Send("GET", "http://lt.test/" + parts[0], parts.Length > 1 ? parts[1] : string.Empty, null, null);
            string html = Encoding.UTF8.GetString(page.Body);
            Assert.True(page.Status == 200, html);
            return html;
        }

        [Fact]
        public void ListPagesCarryTheTransferRibbonOnSupportedListsAndLibrariesAndTellItsScriptTheLicenceHolds()
        {
            string tasks = ListPage("Lists/Tasks/AllItems.aspx");
            Assert.Contains("Ribbon.Items.SPBListTransfer.CopyCommand", tasks);
            Assert.Contains("Ribbon.Items.SPBListTransfer.MoveCommand", tasks);
            Assert.Contains("Ribbon.Items.SPBListTransfer.DuplicateCommand", tasks);
            // A plain list gets copy, move and duplicate buttons but no paste, while a library
            // gets clipboard buttons and paste.
            Assert.DoesNotContain("SPBListTransfer.Paste", tasks);
            Assert.Contains("ElriFen.ListTransfer/actions.js", tasks);
            // The page hands its script a licence flag that holds right after the feature is
            // activated.
            Assert.Contains("\"licenseValid\":\"True\"", tasks);

            // (List named in the query: the stand-in's context takes a library found by the page's URL for a plain list.)
            string docs = ListPage("Docs/Forms/AllItems.aspx?List=" + docsId);
            Assert.Contains("Ribbon.Documents.SPBListTransfer.CopyToClipboard", docs);
            Assert.Contains("Ribbon.Documents.SPBListTransfer.CutToClipboard", docs);
            Assert.Contains("Ribbon.Documents.SPBListTransfer.Paste", docs);

            // A discussion board is no list that List Transfer supports.
            string board = ListPage("Lists/Board/AllItems.aspx");
            // Neither the ribbon nor its script appear on the Board page.
            Assert.DoesNotContain("SPBListTransfer", board);
            Assert.DoesNotContain("ElriFen.ListTransfer/actions.js", board);

            ResponseData script = Send("GET", "http://lt.test/_layouts/15/ElriFen.ListTransfer/actions.js", string.Empty, null, null);
            Assert.Equal(200, script.Status);
            Assert.Contains("ElriFen_ListTransfer_Ribbon", Encoding.UTF8.GetString(script.Body));
        }

        [Fact]
        public void AfterTheTrialTheRibbonsScriptIsToldTheLicenceNoLongerHolds()
        {
            Guid featureId = new Guid("6928B71F-528D-4e78-B922-00D1EBA8DA29");
            // The page is loaded once before the licence data is read from the farm; then its
            // installation date is moved 31 days back and saved.
            ListPage("Lists/Tasks/AllItems.aspx");
            ElriFen.License.FeatureLicenseCollection farmData = ElriFen.License.FeatureLicenseManager.GetLicenseCollectionFromFarm(featureId);
            farmData.ProductInstallationDate = DateTime.Today.AddDays(-31);
            farmData.SaveToFarm();
            // Reopens the farm in the web domain so that the next page sees the saved licence
            // data.
            web.Domain.Open(farmPath, HiveFolder());

            string html = ListPage("Lists/Tasks/AllItems.aspx");

            Assert.Contains("\"licenseValid\":\"False\"", html);
            // The ribbon still renders; only the script's licenseValid flag changes.
            Assert.Contains("Ribbon.Items.SPBListTransfer.CopyCommand", html);
        }

        [Fact]
        public void SiteTreeShowsTheWebsListsAsTargetsOnItsPageAndThroughTheService()
        {
            // For Tasks as the source, the tree service lists Archive as a target and leaves the
            // library Docs out.
            string tree = Request("Type=Web&SourceList=" + tasksId + "&url=" + HttpUtility.UrlEncode("http://lt.test/Lists/Tasks"));
            var nodes = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(tree);
            string[] texts = nodes.Select(n => (string)n["Text"]).ToArray();
            Assert.Contains("Archive", texts);
            Assert.DoesNotContain("Docs", texts);

            ResponseData page = Send("GET", "http://lt.test/_layouts/15/ElriFen.ListTransfer/SiteTreePage.aspx", "List=" + tasksId, null, null);
            string html = Encoding.UTF8.GetString(page.Body);
            Assert.True(page.Status == 200, html);
            // The page writes the tree into a script variable by this name, and the tree includes
            // Archive.
            Assert.Contains("SPBListTransferContext_SiteTreePage_Var", html);
            Assert.Contains("Archive", html);
        }

        [Fact]
        public void SiteTreePageHandsItsScriptTheTreeOfAListTitledWithQuotes()
        {
            // The quotes are written as &quot; inside the XML attribute, so the list's title holds
            // real double quotes.
            File.WriteAllText(farmPath, File.ReadAllText(farmPath).Replace("Title='Archive'", "Title='Archive &quot;old&quot;'"));
            web.Domain.Open(farmPath, HiveFolder());

            string html = Encoding.UTF8.GetString(Send("GET", "http://lt.test/_layouts/15/ElriFen.ListTransfer/SiteTreePage.aspx", "List=" + tasksId, null, null).Body);
            // SiteTreeContent holds a JavaScript string literal that contains JSON. Deserializing
            // twice reads the literal and then the JSON inside it, so quotes left unescaped would
            // break one of the two steps.
            string literal = System.Text.RegularExpressions.Regex.Match(html, "SiteTreeContent:(.*), end:''};").Groups[1].Value;
            // The script reads the literal, then JSON.parse's the string it holds.
            var serializer = new JavaScriptSerializer();
            var root = serializer.Deserialize<Dictionary<string, object>>(serializer.Deserialize<string>(literal));
            Assert.Contains("Archive \"old\"", ((ArrayList)root["ChildNodes"]).Cast<Dictionary<string, object>>().Select(n => (string)n["Text"]));
        }

        [Fact]
        public void SettingsPageSavesTheWebsDefaultsAndAPasteKeepsToThem()
        {
            // Site settings must link to List Transfer's settings page before that page itself is
            // loaded.
            string siteSettings = Encoding.UTF8.GetString(Send("GET", "http://lt.test/_layouts/settings.aspx", string.Empty, null, null).Body);
            Assert.Contains("href=\"/_layouts/15/ElriFen.ListTransfer/Settings.aspx\"", siteSettings);
            string settingsPage = "http://lt.test/_layouts/15/ElriFen.ListTransfer/Settings.aspx";
            ResponseData page = Send("GET", settingsPage, string.Empty, null, null);
            string html = Encoding.UTF8.GetString(page.Body);
            Assert.True(page.Status == 200, html);
            Assert.Contains("Default Options for Copy", html);
            Dictionary<string, string> inputs = Inputs(html);

            // Only version history and the log are ticked; the permission and attachment boxes are
            // left out of the post, and the paste afterwards copies neither.
            var form = new Dictionary<string, string>
            {
                { "__VIEWSTATE", inputs["__VIEWSTATE"] },
                { NameOf(inputs, "CopyVersionHistoryCheckBox"), "on" },
                { NameOf(inputs, "EnableLogCheckBox"), "on" },
                { NameOf(inputs, "OkButton"), inputs[NameOf(inputs, "OkButton")] },
            };
            if (inputs.ContainsKey("__VIEWSTATEGENERATOR"))
                form["__VIEWSTATEGENERATOR"] = inputs["__VIEWSTATEGENERATOR"];
            ResponseData saved = Send("POST", settingsPage, string.Empty, null, string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value))));
            Assert.True(saved.Status == 302, Encoding.UTF8.GetString(saved.Body));
            // Saving redirects back to site settings.
            Assert.Equal("http://lt.test/_layouts/settings.aspx", Header(saved, "Location"));

            Paste(tasksId, "Copy", "1", archiveId);

            using (var site = new SPSite("http://lt.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                SPListItem alpha = ByTitle(List(web, archiveId), "Alpha");
                Assert.Equal(10.0, Convert.ToDouble(alpha["Amount0"]));
                // The saved defaults apply to a paste from the ribbon: no attachment and no unique
                // assignment reach the copy.
                Assert.Equal(0, alpha.Attachments.Count);
                Assert.False(alpha.HasUniqueRoleAssignments);
            }
            // With the log on, the paste writes a line naming the count, the source list's full
            // URL and the target's server-relative path.
            string[] lines = Directory.GetFiles(logFolder, "*.log").SelectMany(File.ReadAllLines).ToArray();
            Assert.Contains(lines, l => l.Contains("copied 1 item(s) from 'http://lt.test/Lists/Tasks' to '/Lists/Archive'."));
        }

        /// <summary>The host's web application (ApplicationHost) on a copy of sites/sharepoint, made once for these
        /// tests; each test opens its own farm file in it.</summary>
        public sealed class Web : IDisposable
        {
            /// <summary>
            /// A new temporary folder per fixture holds the copied web application; Dispose removes
            /// it.
            /// </summary>
            private readonly string root = Path.Combine(Path.GetTempPath(), "lt-web-" + Guid.NewGuid().ToString("N"));

            public Web()
            {
                // sites/sharepoint is found as the sibling of the hive folder.
                Copy(Path.Combine(Path.GetDirectoryName(HiveFolder()), "sharepoint"), root);
                string bin = Path.Combine(root, "bin");
                Directory.CreateDirectory(bin);
                // Copies the test's assemblies into bin so that the new application domain can
                // load the types it creates, WebDomain among them.
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                {
                    string extension = Path.GetExtension(file).ToLowerInvariant();
                    if (extension == ".dll" || extension == ".exe")
                        File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);
                }
                // CreateApplicationHost starts a new AppDomain rooted at the copy and returns a
                // proxy to a WebDomain created there; every request call then crosses into that
                // domain.
                Domain = (WebDomain)System.Web.Hosting.ApplicationHost.CreateApplicationHost(typeof(WebDomain), "/", root);
            }

            public WebDomain Domain { get; private set; }

            public string Root { get { return root; } }

            private static void Copy(string from, string to)
            {
                Directory.CreateDirectory(to);
                // A folder linked under another letter case (the names the code uses) is the same folder under MONO_IOMAP.
                foreach (string file in Directory.GetFiles(from))
                    File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
                // Source bin folders are skipped; the constructor fills bin itself.
                foreach (string dir in Directory.GetDirectories(from))
                    if (Path.GetFileName(dir) != "bin")
                        Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }

            public void Dispose()
            {
                // IO errors while deleting are swallowed, so files still held open do not fail the
                // run.
                try { Directory.Delete(root, true); } catch (IOException) { }
            }
        }

        /// <summary>The host's AppHost in the web application's domain, with a farm file opened anew per test.</summary>
        public class WebDomain : MarshalByRefObject
        {
            private readonly AppHost host = new AppHost();
            private bool started;

            /// <summary>
            /// Returning null gives the remote object an unlimited lease, so the proxy stays usable
            /// for the whole test class instead of expiring.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }

            public void Open(string farmPath, string setupPath)
            {
                // The first call starts the host with this farm. Later calls only repoint the
                // environment variables and reopen the farm, because the host is started once per
                // domain.
                if (!started)
                {
                    host.Start(farmPath, setupPath);
                    started = true;
                    return;
                }
                Environment.SetEnvironmentVariable("SHAREPOINT_FARM", farmPath);
                Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", setupPath);
                SPFarm.Open(farmPath);
            }

            public ResponseData Process(RequestData request)
            {
                return host.Process(request);
            }
        }
    }
}
