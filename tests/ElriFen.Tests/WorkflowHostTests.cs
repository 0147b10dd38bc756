/*
 * Exercises the workflow add-on end to end against a RunningHost that serves a farm described in
 * XML, using plain HTTP requests, a scripted Browser, and a separate host process that runs the
 * timer job. Each test reaches the host's pages by URL and checks either the returned HTML or what
 * the AjaxHandler reports. Several tests first set up a workflow or step by posting to the
 * AjaxHandler and only then open the browser, so the pages find that data already in the farm. The
 * job process and SPFarm.Open both work on host.FarmPath, the same file the host serves from, and
 * that shared file is what the timer and persistence tests inspect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>030 through the host, on a farm that the test writes with Workflow Boost's feature listed on the site
    /// collection and its timer job: the host activates the feature, the list settings page links to the list's
    /// workflow settings, and those open the designer; the job, run with the host's run-job, has the served AJAX
    /// handler of each web end the time events that are due.</summary>
    public class WorkflowHostTests : IDisposable
    {
        /// <summary>
        /// Fixed so tests can build list URLs in braces; Farm writes this id into the Orders list,
        /// which every page request here targets.
        /// </summary>
        private const string ListId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f00d0a1";
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own host and farm,
        /// released in Dispose.
        /// </summary>
        private readonly RunningHost host = new RunningHost(Farm);

        /// <summary>
        /// Builds the farm XML for the given base url, with fresh Guids on every call. The job list
        /// holds two items: item 1 fell due a day ago and item 2 falls due in 30 days, so a job run
        /// now ends only item 1. NextId 3 is the id after those two items.
        /// </summary>
        private static string Farm(string url)
        {
            // Due dates are written from UtcNow with a trailing Z, which agrees with the web's UTC
            // time zone, so "a day ago" stays in the past whatever clock the machine keeps.
            return @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <JobDefinitions>
      <JobDefinition Id='" + Guid.NewGuid() + @"' Name='ElriFenTimeEventGeneratorJob' Title='ElriFenTimeEventGeneratorJob' Type='ElriFen.Workflow.Common.TimerCenter+TimeEventGeneratorJob, ElriFen' LockType='ContentDatabase' Schedule='every 1 minutes between 0 and 59' />
    </JobDefinitions>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='de0cac6f-747c-4e93-9d62-befc8a1aabb2' Version='1.4.1008.0'/></Features>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + ListId + @"' Title='Orders' Url='Lists/Orders' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields>
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
          </Fields>
        </List>
        <List Id='" + Guid.NewGuid() + @"' Title='Tasks' Url='Lists/Tasks' BaseTemplate='107' BaseType='0' NextId='1'/>
        <List Id='" + Guid.NewGuid() + @"' Title='ElriFenTimeEventGeneratorJob' Url='Lists/ElriFenTimeEventGeneratorJob' BaseTemplate='100' BaseType='0' Hidden='TRUE' NextId='3'>
          <Fields>
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='SubscribeDate' StaticName='SubscribeDate' DisplayName='SubscribeDate' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='DueDate' StaticName='DueDate' DisplayName='DueDate' Type='DateTime'/>
          </Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Due</Value><Value Name='DueDate'>" + DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ssZ") + @"</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Later</Value><Value Name='DueDate'>" + DateTime.UtcNow.AddDays(30).ToString("yyyy-MM-ddTHH:mm:ssZ") + @"</Value></Item>
          </Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }

        public void Dispose()
        {
            host.Dispose();
        }

        [Fact]
        public void TheListSettingsLinkToTheListsWorkflowsWhoseNewLinkOpensTheDesigner()
        {
            // The list settings page must carry the link to this list's workflow settings, which
            // is then requested as it appears.
            string listSettings = host.Get("_layouts/listedit.aspx?List={" + ListId + "}");
            string link = "/_layouts/ElriFen.Workflow/WorkflowSettings.aspx?ListID={" + ListId + "}";
            Assert.Contains(link.Replace("&", "&amp;"), listSettings);

            string settings = host.Get(link);
            // Takes the href of the create link; with no match Groups[1].Value is empty and the
            // next assertion fails.
            string designer = System.Text.RegularExpressions.Regex.Match(settings, "<a id=\"CreateWorkflowHyperLink\" href=\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains("/_layouts/ElriFen.Workflow/WorkflowDesigner.aspx?ListID={" + ListId + "}", designer);

            // The href may start with a host, so only the part from /_layouts on is kept, and
            // HTML-escaped ampersands are turned back into query separators before requesting it.
            string page = host.Get(designer.Substring(designer.IndexOf("/_layouts", StringComparison.Ordinal)).Replace("&amp;", "&"));
            Assert.Contains("activityType='SendEmail'", page);
            // The designer page should be in new-workflow mode and should offer the send-mail
            // activity.
            Assert.Contains("var isNew=true", page);
        }

        [Fact]
        public void InABrowserANewWorkflowIsNamedInItsDialogAndAToolboxStepDroppedOnItsCanvasJoinsItsDraft()
        {
            using (var browser = new Browser())
            {
                // A new workflow's designer opens the dialog that names it; its OK creates the workflow and opens it.
                browser.Open(host.Url + "_layouts/ElriFen.Workflow/WorkflowDesigner.aspx?listID={" + ListId + "}");
                // The naming dialog loads inside an iframe, so the wait covers both the frame and
                // its name box being there.
                browser.WaitFor("!!document.querySelector('iframe') && !!document.querySelector('iframe').contentDocument.querySelector('[id$=txtName]')");
                browser.Run("var d = document.querySelector('iframe').contentDocument; d.querySelector('[id$=txtName]').value = 'Order notice'; d.querySelector('[id$=btnOk]').click()");
                // After OK the page reloads with workflowID in its query string and the designer's
                // text table filled in, which shows the new workflow is open.
                browser.WaitFor("/workflowID=/.test(location.search) && typeof wf_texts === 'object' && !!wf_texts.WorkflowDesigner_Delete");

                // The toolbox's send-mail activity (on its Tasks tab) dragged by the mouse onto the empty canvas.
                browser.Click("document.querySelectorAll('.ToolBox a.Tab')[2]");
                browser.Drag("document.querySelector('.ToolBox .Activity[activityType=SendEmail]')", "document.querySelector('.WorkSpace')");
                // A delete command inside an activity zone appears only after the dropped step has
                // been rendered on the canvas.
                browser.WaitFor("!!document.querySelector('.WorkSpace table.ActivityZone a[wfcommand=delete]')");
                string step = (string)browser.Run("document.querySelector('.WorkSpace table.ActivityZone').getAttribute('activityID')");
                string workflowId = (string)browser.Run("workflowID");

                // Asks the server, not the page, whether the step exists in that workflow, which
                // confirms the drop was saved to the draft.
                Assert.Contains("\"result\":true", host.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", "application/x-www-form-urlencoded",
                    "_method=IsActivityExist&sequenceActivityID=" + step + "&workflowID=" + Uri.EscapeDataString(workflowId), r => { }));
            }
        }

        [Fact]
        public void InABrowserTheSendMailStepsColumnPickerPutsTheColumnsTokenInTheBodyAtTheCaret()
        {
            // The "B" format gives a braced Guid, which is escaped before it goes into query
            // strings.
            string workflowId = Guid.NewGuid().ToString("B");
            string fields = "&listID={" + ListId + "}&workflowID=" + Uri.EscapeDataString(workflowId);
            host.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", "application/x-www-form-urlencoded", "_method=AddWorkflow&workflowName=Notice&workflowDescription=" + fields, r => { });
            // Adds a SendEmail step with no neighbours; the response carries the new step's id.
            string added = host.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", "application/x-www-form-urlencoded", "_method=AddActivity&relativeIDs=&typeId=SendEmail&relation=&activityID=" + fields, r => { });
            string step = System.Text.RegularExpressions.Regex.Match(added, @"activityID=\\u0027([0-9a-f-]+)").Groups[1].Value;

            using (var browser = new Browser())
            {
                browser.Open(host.Url + "_layouts/ElriFen.Workflow/SendEmailActivity.aspx?workflowID=" + Uri.EscapeDataString(workflowId) + "&listID={" + ListId + "}&sequenceActivityID=" + step);
                // The caret put between the typed words with the keyboard; the picker opened by the mouse, Title
                // (its text "Title (Single line of text)") chosen by typing its start and Enter.
                browser.Type("document.querySelector('[id$=txtBody]')", "Crane for  booked.");
                browser.Press(Enumerable.Repeat("ArrowLeft", 8).ToArray());
                browser.Click("document.querySelector('[id$=spbColumnPicker]')");
                // Typing "Ti" narrows the picker to Title, and Enter takes it.
                browser.Press("T", "i", "Enter");
                Assert.Equal("Crane for [Title] booked.", browser.Run("document.querySelector('[id$=txtBody]').value"));
            }
        }

        [Fact]
        public void InABrowserCreateVariableShowsWhyItRefusesAValueOrANameAndSavesACorrectOne()
        {
            // Escaped once here and reused in the post, the designer URL and the variables page
            // URL.
            string workflowId = Uri.EscapeDataString(Guid.NewGuid().ToString("B"));
            host.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", "application/x-www-form-urlencoded", "_method=AddWorkflow&workflowName=Costs&workflowDescription=&listID={" + ListId + "}&workflowID=" + workflowId, r => { });
            // A script expression for the dialog's document, prefixed to every query that should
            // run inside the iframe.
            const string Dialog = "document.querySelector('iframe').contentDocument";

            using (var browser = new Browser())
            {
                browser.Open(host.Url + "_layouts/ElriFen.Workflow/WorkflowDesigner.aspx?listID={" + ListId + "}&workflowID=" + workflowId);
                browser.Click("document.getElementById('Ribbon.ElriFen.Workflow.Variables.CreateVariables')");
                browser.WaitFor("!!document.querySelector('iframe') && !!" + Dialog + ".querySelector('[id$=btnSubmit]')");
                browser.Click(Dialog + ".querySelector('input[value=Integer]')");
                browser.Type(Dialog + ".querySelector('[id$=tbInteger]')", "five");
                // The error is not shown before submitting; indexOf returns -1 while the text is
                // absent.
                Assert.Equal(-1, browser.Run(Dialog + ".body.innerText.indexOf('Enter a whole number.')"));
                browser.Click(Dialog + ".querySelector('[id$=btnSubmit]')");
                browser.WaitFor(Dialog + ".body.innerText.indexOf('Enter a whole number.') >= 0");
                // Switching to Text with the name still empty makes the next submit fail on the
                // name instead.
                browser.Click(Dialog + ".querySelector('input[value=Text]')");
                browser.Click(Dialog + ".querySelector('[id$=btnSubmit]')");
                browser.WaitFor(Dialog + ".body.innerText.indexOf('Variable name error') >= 0");
                browser.Type(Dialog + ".querySelector('[id$=tbName]')", "Budget");
                browser.Click(Dialog + ".querySelector('[id$=btnSubmit]')");
                // The dialog's iframe is removed only after a successful save.
                browser.WaitFor("!document.querySelector('iframe')");
            }
            // The saved variable is listed as a link on the workflow's variables page.
            Assert.Contains(">Budget</a>", host.Get("_layouts/ElriFen.Workflow/VariablesSettings.aspx?listID={" + ListId + "}&workflowID=" + workflowId));
        }

        [Fact]
        public void TheTimerJobHasEachWebsAjaxHandlerEndTheTimeEventsThatAreDue()
        {
            RunJob();

            // The host's list forms: the due event's item is gone, the later one is still there.
            var due = (HttpWebRequest)WebRequest.Create(host.Url + "Lists/ElriFenTimeEventGeneratorJob/DispForm.aspx?ID=1");
            WebException gone = Assert.Throws<WebException>(() => due.GetResponse().Close());
            using (var reader = new StreamReader(gone.Response.GetResponseStream()))
                Assert.Contains("Item does not exist", reader.ReadToEnd());
            Assert.Contains("Later", host.Get("Lists/ElriFenTimeEventGeneratorJob/DispForm.aspx?ID=2"));
        }

        [Fact]
        public void TheFarmFileKeepsTheHostsAndTheJobsChangesAndThoseOfAnotherProcessSavingAfterThem()
        {
            // Opened before the job runs, so this process saves after the job has written the
            // file; the test checks that both sets of changes survive.
            SPFarm other = SPFarm.Open(host.FarmPath);
            RunJob();
            other.Properties["Other"] = "kept";
            other.Update();

            XDocument file = XDocument.Load(host.FarmPath);
            Assert.NotNull(file.Descendants("JobDefinition").Single().Attribute("LastRunTime"));
            // Items appear only in the job list of this farm, so a lone ID 2 means the job removed
            // item 1 and kept item 2.
            Assert.Equal(new[] { "2" }, file.Descendants("Item").Select(i => (string)i.Attribute("ID")));
            Assert.Equal("kept", file.Root.Element("Properties").Elements().Where(p => (string)p.Attribute("Key") == "Other").Select(p => (string)p.Attribute("Value")).Single());
        }

        /// <summary>
        /// Runs Host.exe under mono with run-job on this host's farm file and fails the test with
        /// the process output when the exit code is not zero.
        /// </summary>
        private void RunJob()
        {
            var start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" run-job ElriFenTimeEventGeneratorJob",
                Path.Combine(RunningHost.RepositoryRoot, "host", "bin", "Debug", "Host.exe"), host.FarmPath))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // Asks Mono to resolve file paths without regard to case or separator style.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process job = Process.Start(start))
            {
                // Output and error text are joined so that a failure message shows both.
                string output = job.StandardOutput.ReadToEnd() + job.StandardError.ReadToEnd();
                job.WaitForExit();
                Assert.True(job.ExitCode == 0, output);
            }
        }

        [Fact]
        public void TheRequestDataFormOpensOnlyForItsAssigneeOrAMemberOfTheGroupItIsAssignedTo()
        {
            // Bo and Cy may read the site; task 1 is assigned to the group Reviewers (Bo is in it), task 2 to Bo, task 3
            // to no one. Each task is the item its workflow runs on.
            Guid tasks = Guid.NewGuid();
            // Escaped because it is placed inside a single-quoted XML attribute.
            string mapping = System.Security.SecurityElement.Escape("<ArrayOfDataVariablePair><DataVariablePair><DataName>Size</DataName><DataType>Text</DataType></DataVariablePair></ArrayOfDataVariablePair>");
            // Each task points back to the tasks list and to its own id, so the item being edited
            // is also the item its workflow runs on. AssignedTo uses the "id;#name" form, and an
            // empty value leaves the task unassigned.
            Func<int, string, string> task = (id, assignee) => "<Item ID='" + id + "' UniqueId='" + Guid.NewGuid() + "'><Properties><Property Key='ElriFenRequestDataMapping' Value='" + mapping
                + "'/></Properties><Value Name='AssignedTo'>" + assignee + "</Value><Value Name='WorkflowListId'>{" + tasks + "}</Value><Value Name='WorkflowItemId'>" + id + "</Value></Item>";
            // Field ids are read by reflection from the SPBuiltInFieldId member whose name matches
            // the field name.
            Func<string, string, string> field = (name, type) => "<Field ID='" + typeof(Microsoft.SharePoint.SPBuiltInFieldId).GetField(name).GetValue(null)
                + "' Name='" + name + "' StaticName='" + name + "' DisplayName='" + name + "' Type='" + type + "'/>";
            // Starts from the shared farm, replaces the empty Tasks list with the three tasks,
            // adds Bo, Cy and the Reviewers group, and grants both users a role on the web.
            Func<string, string> farm = url => System.Text.RegularExpressions.Regex.Replace(Farm(url), "<List Id='[^']*' Title='Tasks'[^>]*/>",
                "<List Id='" + tasks + "' Title='Tasks' Url='Lists/Tasks' BaseTemplate='107' BaseType='0' NextId='4'><Fields>" + field("Title", "Text")
                + field("AssignedTo", "User") + field("WorkflowListId", "Text") + field("WorkflowItemId", "Integer") + "</Fields><Items>" + task(1, "10;#Reviewers") + task(2, "8;#Bo") + task(3, "") + "</Items></List>")
                .Replace("</Users>", @"<User ID='8' LoginName='CONTOSO\bo' Name='Bo'/><User ID='9' LoginName='CONTOSO\cy' Name='Cy'/></Users><Groups><Group ID='10' Name='Reviewers'><Member ID='8'/></Group></Groups>")
                .Replace("TimeZoneId='UTC'>", "TimeZoneId='UTC'><RoleAssignments><RoleAssignment Principal='8'><Binding RoleDefinition='1073741826'/></RoleAssignment><RoleAssignment Principal='9'><Binding RoleDefinition='1073741826'/></RoleAssignment></RoleAssignments>");
            // A separate host serves this farm; the class's own host is not used here.
            using (var site = new RunningHost(farm))
            {
                Func<string, int, string> open = (user, id) =>
                {
                    var request = (HttpWebRequest)WebRequest.Create(site.Url + "_layouts/ElriFen.Workflow/RequestDataEdit.aspx?List={" + tasks + "}&ID=" + id);
                    // Redirects are not followed, so a redirect to the access-denied page comes
                    // back as its Location header rather than as that page's content.
                    request.AllowAutoRedirect = false;
                    // Basic credentials identify the user; the password part is an arbitrary
                    // value.
                    request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":any"));
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                        return response.Headers["Location"] ?? reader.ReadToEnd();
                };
                // Bo may open task 1 through his Reviewers membership and task 2 as its assignee.
                // Cy may open neither, and no one may open the unassigned task 3.
                Assert.Contains("RequestData__Size", open(@"CONTOSO\bo", 1));
                Assert.Contains("RequestData__Size", open(@"CONTOSO\bo", 2));
                Assert.Contains("/_layouts/AccessDenied.aspx", open(@"CONTOSO\cy", 1));
                Assert.Contains("/_layouts/AccessDenied.aspx", open(@"CONTOSO\cy", 2));
                Assert.Contains("/_layouts/AccessDenied.aspx", open(@"CONTOSO\bo", 3));
            }
        }
    }
}
