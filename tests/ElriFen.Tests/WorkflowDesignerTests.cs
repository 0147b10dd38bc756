/*
 * Runs the workflow designer's pages and the workflow runtime inside a real ASP.NET application
 * domain that ApplicationHost creates over a temporary web root. The constructor first writes
 * farm.xml and web.config into that root and links the test output as bin and the site's _layouts
 * as _layouts. It then creates a WebRoot in the new domain and opens the farm there, which also
 * makes the task list. Tests build workflow models with NewWorkflow, Node and Mail, save or
 * publish them through WebRoot, and add list items to start them. Pages are requested by pushing a
 * PageRequest through HttpRuntime, and the outcome is read from the pickup folder's .eml files,
 * the task's properties and the items' workflow states.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Xml.Linq;
using ElriFen.SharePoint.WebControls;
using ElriFen.Workflow.Ajax;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Controls.Data;
using ElriFen.Workflow.Layouts.ApplicationPages;
using ElriFen.Workflow.Model;
using ElriFen.Workflow.Model.Activities;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;
using WorkflowModel = ElriFen.Workflow.Model.Workflow;

namespace ElriFen.Tests
{
    /// <summary>
    /// 030's workflow designer and runtime on a farm the test writes. As under the host, the designer's pages run in an
    /// ASP.NET application domain on the web root (here a temporary one whose web.config, like the host's, leaves
    /// request validation to the pages and sends mail to a pickup folder): the draft is kept in the designer's repository, published through the designer's AJAX handler, and
    /// then runs on the list's new items (for the approval, in the host's process, on a copy of the farm served by the host).
    /// </summary>
    public class WorkflowDesignerTests : IDisposable
    {
        /// <summary>
        /// A new root for each test instance, so the mail folder under it holds only this test's
        /// mails, and Mails() can count them.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "wf030-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// New list and field ids for each instance; they are written into farm.xml and used to
        /// address the lists.
        /// </summary>
        private readonly Guid ordersId = Guid.NewGuid();
        private readonly Guid customersId = Guid.NewGuid();
        private readonly Guid regionFieldId = Guid.NewGuid();
        /// <summary>
        /// Set from WebRoot.Open, because the task list is created inside the other domain.
        /// </summary>
        private readonly Guid tasksId;
        /// <summary>
        /// A remoting proxy to the object that lives in the web root's domain; every call on it
        /// runs there.
        /// </summary>
        private readonly WebRoot web;

        public WorkflowDesignerTests()
        {
            // The web.config below points the SMTP pickup at this folder, so it exists before any
            // mail is sent.
            Directory.CreateDirectory(Path.Combine(root, "mail"));
            File.WriteAllText(Path.Combine(root, "farm.xml"), @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://127.0.0.1/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='" + ElriFen.Workflow.ProjectGlobal.FeatureId + @"' Version='1.0.0.0'/></Features>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' Email='admin@contoso.test' IsSiteAdmin='TRUE'/>
        <User ID='2' LoginName='CONTOSO\manager' Name='Manager' Email='manager@contoso.test'/>
      </Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments><RoleAssignment Principal='2'><Binding RoleDefinition='1073741827'/></RoleAssignment></RoleAssignments>
        <Fields>
          <Field ID='{de0cac6f-0000-4000-8000-0000000000a1}' Name='WorkflowApprovalHistoryItemID' StaticName='WorkflowApprovalHistoryItemID' DisplayName='Approval History Item ID' Type='Integer' Hidden='TRUE'/>
          <Field ID='" + SPBuiltInFieldId.Comments + @"' Name='Comments' StaticName='Comments' DisplayName='Comments' Type='Note'/>
        </Fields>
        <ContentTypes>
          <ContentType ID='0x010801007793a46b576c49e1bd499fa21f37f4e0' Name='Approval Task' Group='ElriFen Workflow' EditFormUrl='_layouts/ElriFen.Workflow/ApproveReject.aspx'>
            <FieldRefs><FieldRef ID='{de0cac6f-0000-4000-8000-0000000000a1}' Name='WorkflowApprovalHistoryItemID'/><FieldRef ID='" + SPBuiltInFieldId.Comments + @"' Name='Comments'/></FieldRefs>
          </ContentType>
        </ContentTypes>
        <List Id='" + ordersId + @"' Title='Orders' Url='Lists/Orders' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields>
            <Field ID='" + SPBuiltInFieldId.Title + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Amount' StaticName='Amount' DisplayName='Amount' Type='Number'/>
          </Fields>
        </List>
        <List Id='" + customersId + @"' Title='Customers' Url='Lists/Customers' BaseTemplate='100' BaseType='0' NextId='1'>
          <Fields>
            <Field ID='" + SPBuiltInFieldId.Title + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + regionFieldId + @"' Name='Region' StaticName='Region' DisplayName='Region' Type='Text'/>
          </Fields>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            // Request validation is turned down so that posted form values holding markup, such as
            // the serialized recipient XML, reach the pages. Mail goes to the pickup folder as
            // .eml files.
            File.WriteAllText(Path.Combine(root, "web.config"), @"<configuration>
  <system.web><compilation debug='true'/><httpRuntime requestValidationMode='2.0'/><pages validateRequest='false' enableEventValidation='false'/></system.web>
  <system.net><mailSettings><smtp deliveryMethod='SpecifiedPickupDirectory' from='workflow@contoso.test'>
    <specifiedPickupDirectory pickupDirectoryLocation='" + Path.Combine(root, "mail") + @"'/>
  </smtp></mailSettings></system.net>
</configuration>");
            // The application loads the product from the web root's bin: the tests' own output folder.
            using (Process ln = Process.Start(new ProcessStartInfo("ln", "-s \"" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "\" \"" + Path.Combine(root, "bin") + "\"") { UseShellExecute = false }))
            {
                // Waits for the link, because the application domain loads its assemblies,
                // WebRoot's among them, from root/bin.
                ln.WaitForExit();
            }
            // The pages' markup: the web root's _layouts.
            using (Process ln = Process.Start(new ProcessStartInfo("ln", "-s \"" + Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../sites/sharepoint/_layouts")) + "\" \"" + Path.Combine(root, "_layouts") + "\"") { UseShellExecute = false }))
            {
                // The pages' markup is four folders above the test output, under
                // sites/sharepoint/_layouts.
                ln.WaitForExit();
            }
            // Starts an ASP.NET domain with virtual path "/" on the root; the WebRoot type must
            // load from root/bin, hence the link above.
            web = (WebRoot)ApplicationHost.CreateApplicationHost(typeof(WebRoot), "/", root);
            // Opens the farm in the new domain; the task list made there gives the id that the
            // workflows use.
            tasksId = web.Open(Path.Combine(root, "farm.xml"));
        }

        public void Dispose()
        {
            // The two links are deleted as files first, so that the recursive delete after them
            // has only the test's own files to remove.
            File.Delete(Path.Combine(root, "bin"));
            File.Delete(Path.Combine(root, "_layouts"));
            Directory.Delete(root, true);
        }

        [Fact]
        public void APublishedConditionWorkflowMailsFromTheBranchEachItemTakes()
        {
            // Ids in the braced "B" form, matching the form the repository and the list ids use
            // here.
            string workflowId = Guid.NewGuid().ToString("B");
            // One condition with two branches. The item of 500 takes the first branch and the one
            // of 20 the second, as the mails show.
            WorkflowModel workflow = NewWorkflow(workflowId, "Order check",
                Node("Conditional", new ConditionParameter
                {
                    WorkflowId = workflowId,
                    IsValid = true,
                    Condition = new Condition { Category = ConditionCategory.Advanced, AdvancedContent = "[Amount] > 100" }
                },
                    Node("Branch", null, Mail(workflowId, "manager@contoso.test", "Big order [Title]")),
                    Node("Branch", null, Mail(workflowId, "clerk@contoso.test", "Small order [Title]"))));

            // Saves the draft and publishes it inside the web root's domain.
            Assert.Equal("published", web.SaveAndPublish(SerializeUtil.Seralize(workflow)));

            // The state comes back as "Completed" from AddItem itself, so the workflow ran to its
            // end while the item was added.
            Assert.Equal("Completed", web.AddItem(ordersId, "Big one", 500));
            Assert.Equal("Completed", web.AddItem(ordersId, "Small one", 20));

            // One mail for each item, taken from the pickup folder.
            List<string> mails = Mails();
            Assert.Equal(2, mails.Count);
            string big = mails.Single(m => m.Contains("Big order Big one"));
            Assert.Contains("manager@contoso.test", big);
            // The mail body comes from Mail's fixed text "Order [Title] of [Amount]", which gives
            // "Order Big one of 500".
            Assert.Contains("Order Big one of 500", big);
            // Each mail goes to only one of the two addresses.
            Assert.DoesNotContain("clerk@contoso.test", big);
            string small = mails.Single(m => m.Contains("Small order Small one"));
            Assert.Contains("clerk@contoso.test", small);
            Assert.DoesNotContain("manager@contoso.test", small);
        }

        [Fact]
        public void AnApprovalStartedByAnItemAddedThroughTheHostEndsWithTheAnswerItsApproverGivesOnTheTaskForm()
        {
            // Identifier for the approval workflow that the host runs.
            string workflowId = Guid.NewGuid().ToString("B");
            // One approver, the manager account, serialized into the parameter.
            var approvers = new Recipient();
            approvers.Peoples.Add(@"CONTOSO\manager");
            // Approval with the first answer deciding the outcome, seven days expected, and no
            // mail; the two branches are empty.
            WorkflowModel workflow = NewWorkflow(workflowId, "Order approval",
                Node("Approval", new ApprovalParameter
                {
                    WorkflowId = workflowId,
                    Approvers = SerializeUtil.Seralize(approvers),
                    TaskName = "Approve the order",
                    ApprovalOption = ApprovalOptions.FirstResponseApplies,
                    ExpectedDuration = TimeSpan.FromDays(7).Ticks,
                    EnableSendEmail = false
                }, Node("Branch", null), Node("Branch", null)));
            // Published in the web root's domain before the farm file is copied, so that the copy
            // carries the list's association.
            Assert.Equal("published", web.SaveAndPublish(SerializeUtil.Seralize(workflow)));
            // Farm file text with the published association, ready to hand to the host.
            string farm = File.ReadAllText(Path.Combine(root, "farm.xml"));

            // The host serves a copy of the farm under its own URL, so the web application's URL
            // is rewritten to it.
            using (var host = new RunningHost(url => farm.Replace("http://127.0.0.1/", url)))
            {
                // The farm the host saves: the values of a column in every list's items, and the items' workflow states.
                Func<string, string[]> values = column => XDocument.Load(host.FarmPath).Descendants("Item").Elements("Value")
                    .Where(v => (string)v.Attribute("Name") == column).Select(v => v.Value).ToArray();
                // Workflow states in the host's saved farm, one per workflow, in document order.
                Func<string[]> states = () => XDocument.Load(host.FarmPath).Descendants("Workflow").Select(w => (string)w.Attribute("State")).ToArray();
                // Adds an item the way a browser does: GET the list's new form, find the controls'
                // generated names, then post the form without following the redirect.
                Action<string> add = title =>
                {
                    // The new form, fetched fresh for each item.
                    string form = host.Get("Lists/Orders/NewForm.aspx");
                    // Finds a control's full generated name by a pattern that ends it; for example
                    // "Title[^\"]*TextField" matches the Title box's name. The name is then
                    // URL-encoded for the body.
                    Func<string, string> name = pattern => HttpUtility.UrlEncode(System.Text.RegularExpressions.Regex.Match(form, "name=\"([^\"]*" + pattern + ")\"").Groups[1].Value);
                    // The Amount box is left empty, and FormBody adds the form's hidden fields,
                    // such as its view state.
                    host.Post("Lists/Orders/NewForm.aspx?Source=%2F", "application/x-www-form-urlencoded",
                        WebRoot.FormBody(form, name("Title[^\"]*TextField") + "=" + title + "&" + name("Amount[^\"]*TextField") + "=&" + name("SaveItem") + "=Save"),
                        r => r.AllowAutoRedirect = false);
                };
                add("First");
                add("Second");
                // Both items started an approval that waits on its task.
                Assert.Equal(new[] { "Running", "Running" }, states());
                // Both tasks are assigned to user 2, written in the lookup form "2;#Manager".
                Assert.Equal(new[] { "2;#Manager", "2;#Manager" }, values("AssignedTo"));

                // Task form URL, to be completed with a task id.
                string page = "_layouts/ElriFen.Workflow/ApproveReject.aspx?List=" + tasksId.ToString("B") + "&ID=";
                // An account without rights on the task is redirected, and As returns that
                // redirect's location.
                Assert.Contains("/_layouts/AccessDenied.aspx", As(host, @"CONTOSO\clerk", page + "1", null));
                // The approver GETs task 1's form and posts it back approved; task 2 is rejected
                // in the same way.
                As(host, @"CONTOSO\manager", page + "1", WebRoot.FormBody(As(host, @"CONTOSO\manager", page + "1", null), "Outcome=rbApproved&btnOk=OK"));
                As(host, @"CONTOSO\manager", page + "2", WebRoot.FormBody(As(host, @"CONTOSO\manager", page + "2", null), "Outcome=rbRejected&btnOk=OK"));

                // Answering both tasks ended both workflows.
                Assert.Equal(new[] { "Completed", "Completed" }, states());
                // The items' outcome columns record each answer, and the tasks record theirs in
                // Status and Outcome.
                Assert.Equal(new[] { "Approved", "Rejected" }, values("WorkflowOutcome"));
                Assert.Equal(new[] { "Completed", "Completed" }, values("Status"));
                Assert.Equal(new[] { "approved", "declined" }, values("Outcome"));

                // The task form makes the item's columns required for its own form only: the list's new form still saves.
                add("Third");
                // A third item still saves and starts, so the required columns the task form set
                // did not reach the list's own new form.
                Assert.Equal(new[] { "Completed", "Completed", "Running" }, states());
            }
        }

        [Fact]
        public void TheDesignersStepDialogsRefuseToSaveOnceTheTrialIsOver()
        {
            // Workflow for the delay dialog checks.
            string workflowId = Guid.NewGuid().ToString("B");
            // A delay step of 2 days and 3 hours, whose dialog should show the saved values.
            ActivityNode delay = Node("Delay", new DelayParameter { WorkflowId = workflowId, Days = 2, Hours = 3 });
            // Saved only as a draft; the dialog reads its step from the draft.
            web.SaveDraft(SerializeUtil.Seralize(NewWorkflow(workflowId, "Wait a little", delay)));
            // The dialog finds its step by workflow id and activity id.
            string query = "workflowID=" + HttpUtility.UrlEncode(workflowId) + "&sequenceActivityID=" + delay.ActivityID;

            string inTrial = web.Get("_layouts/ElriFen.Workflow/DelayActivity.aspx", query);
            // The dialog shows the saved number of days.
            Assert.Contains("value=\"2\"", inTrial);
            Assert.Matches("<input[^>]*name=\"[^\"]*OkButton\"", inTrial);
            // Inside the trial the OK button is present and not disabled.
            Assert.DoesNotMatch("<input[^>]*name=\"[^\"]*OkButton\"[^>]*disabled", inTrial);

            // Moves the install date 31 days back, past the end of the trial.
            web.InstalledDaysAgo(31);
            string afterTrial = web.Get("_layouts/ElriFen.Workflow/DelayActivity.aspx", query);
            // After the trial the same dialog disables OK and says the trial has expired.
            Assert.Matches("<input[^>]*name=\"[^\"]*OkButton\"[^>]*disabled", afterTrial);
            Assert.Contains("expired", afterTrial);
        }

        [Fact]
        public void QueryDataAndRequestDataStepsFillVariablesFromAListAndFromTheRequestDataFormWhichRefusesANonNumber()
        {
            // Two customer rows, so that the query has to pick the one whose title matches the
            // order's title.
            web.AddCustomer("Fabrikam", "South");
            web.AddCustomer("Contoso", "North");
            string workflowId = Guid.NewGuid().ToString("B");
            var manager = new Recipient();
            manager.Peoples.Add(@"CONTOSO\manager");
            // Looks up the Customers row whose title equals the order's title and copies its
            // Region column into the Region variable.
            var query = new QueryDataParameter
            {
                WorkflowId = workflowId,
                PropertySiteId = web.SiteId(),
                PropertyWebId = web.WebId(),
                PropertyListId = customersId.ToString(),
                PropertyFieldId = regionFieldId,
                PropertyVariableName = "Region",
                RootQueryCondition = new QueryCondition
                {
                    SiteId = web.SiteId(),
                    WebId = web.WebId(),
                    ListId = customersId.ToString(),
                    Condition = new Condition
                    {
                        Category = ConditionCategory.Advanced,
                        AdvancedContent = "[(Customers).Title] == [Title]",
                        PickerTags = new ColumnPickerListTagCollection { new ColumnPickerListTag { SiteID = web.SiteId(), WebID = web.WebId(), ListID = customersId.ToString(), Prefix = "Customers", IsQuery = true } }
                    }
                }
            };
            // Asks the manager, by task and mail, for one Number value, which is stored in the
            // Discount variable.
            var request = new RequestDataConfig
            {
                WorkflowId = workflowId,
                DataFrom = manager,
                PropertyTaskName = "Discount wanted",
                PropertyEnableSendEmail = true,
                EmailSubject = new TextWithReferenceTags("Discount for [Title]?"),
                EmailBody = new TextWithReferenceTags("Order [Title]"),
                ContentFieldsMapping = new List<DataVariablePair>
                {
                    new DataVariablePair { DataName = "Discount", DataType = "Number", VariableName = "Discount" }
                }
            };
            // Query, then request, then a mail that reports both variables.
            WorkflowModel workflow = NewWorkflow(workflowId, "Order data",
                Node("QueryData", query),
                Node("RequestData", request),
                Mail(workflowId, "clerk@contoso.test", "[Title] in [Variable.Region] at [Variable.Discount] off"));
            // Defaults that the mail would show if a step failed to fill the variable.
            workflow.Variables.Add(new Variable { Name = "Region", VariableType = VariableType.Text, DefaultValue = "none" });
            workflow.Variables.Add(new Variable { Name = "Discount", VariableType = VariableType.Number, DefaultValue = "0" });
            Assert.Equal("published", web.SaveAndPublish(SerializeUtil.Seralize(workflow)));

            // The workflow waits on the request task, so the item's state stays Running.
            Assert.Equal("Running", web.AddItem(ordersId, "Contoso", 300));
            // So far the only mail is the request to the manager.
            string asking = Mails().Single();
            Assert.Contains("To: manager@contoso.test", asking);
            Assert.Contains("Subject: Discount for Contoso?", asking);
            // The mail links to the request form of task 1 in the task list.
            Assert.Contains("RequestDataEdit.aspx?List=" + tasksId + "&ID=1", asking);

            // The request's task is item 1 of the task list.
            string taskQuery = "List=" + tasksId + "&ID=1";
            // Request form for the task, read to find the data box's field name.
            string form = web.Get("_layouts/ElriFen.Workflow/RequestDataEdit.aspx", taskQuery);
            // The data box's field name ends with "RequestData__" plus the data's name.
            string discountBox = System.Text.RegularExpressions.Regex.Match(form, "name=\"([^\"]*RequestData__Discount)\"").Groups[1].Value;
            Assert.NotEqual(string.Empty, discountBox);
            // A value that is not a number is refused with an error, and the task stays open.
            string refused = web.Post("_layouts/ElriFen.Workflow/RequestDataEdit.aspx", taskQuery, form, discountBox + "=many&BtnSubmit=Submit");
            Assert.Contains("Number error", refused);
            Assert.DoesNotContain("TaskStatus=Completed", web.TaskData(tasksId, 1));
            // The workflow still waits on the task.
            Assert.Equal("Running", web.WorkflowStates(ordersId, 1));
            // A number answer completes the task and lets the workflow go on to the mail.
            web.Post("_layouts/ElriFen.Workflow/RequestDataEdit.aspx", taskQuery, form, discountBox + "=15&BtnSubmit=Submit");

            Assert.Equal("Completed", web.WorkflowStates(ordersId, 1));
            string saved = web.TaskData(tasksId, 1);
            Assert.Contains("TaskStatus=Completed", saved);
            // The answer is kept in the task's extended properties.
            Assert.Contains("<DataValue>15</DataValue>", saved);
            string result = Mails().Single(m => m.Contains("clerk@contoso.test"));
            // North is the Region of the matching customer, and 15 is the answered discount.
            Assert.Contains("Subject: Contoso in North at 15 off", result);
            string answered = web.Get("_layouts/ElriFen.Workflow/RequestDataEdit.aspx", taskQuery);
            // Once the task is answered, the form shows the answer and no submit button.
            Assert.DoesNotContain("BtnSubmit", answered);
            Assert.Contains(">15</td>", answered);
        }

        [Fact]
        public void AConditionSetOnQueryConditionAspxIsSavedByTheQueryDataDialogAndItsPublishedStepFillsTheVariable()
        {
            // Two customer rows, so that the condition has to pick the matching one.
            web.AddCustomer("Fabrikam", "South");
            web.AddCustomer("Contoso", "North");
            string workflowId = Guid.NewGuid().ToString("B");
            // The query step starts empty; its settings come from the dialogs below.
            ActivityNode query = Node("QueryData", new QueryDataParameter { WorkflowId = workflowId });
            WorkflowModel workflow = NewWorkflow(workflowId, "Order region", query, Mail(workflowId, "clerk@contoso.test", "[Title] in [Variable.Region]"));
            workflow.Variables.Add(new Variable { Name = "Region", VariableType = VariableType.Text, DefaultValue = "none" });
            // A draft with the Region variable, which the query dialog offers as its target.
            web.SaveDraft(SerializeUtil.Seralize(workflow));
            string dialogQuery = "workflowID=" + HttpUtility.UrlEncode(workflowId) + "&sequenceActivityID=" + query.ActivityID;
            // Hidden fields that name the chosen web and list on each postback of the query
            // dialog.
            string listFields = "&ctl00%24PlaceHolderMain%24returnWebId=" + web.WebId() + "&ctl00%24PlaceHolderMain%24returnListId=" + customersId;

            // The condition on the chosen list, as QueryCondition.aspx hands it back (the dialog's script then names that list).
            string conditionQuery = dialogQuery + "&selectedWeb=" + web.WebId() + "&selectedList=" + customersId;
            // Posts an advanced condition to the condition page, which closes and returns its
            // condition through the _returnValue hidden field.
            string closed = web.Post("_layouts/ElriFen.Workflow/QueryCondition.aspx", conditionQuery, web.Get("_layouts/ElriFen.Workflow/QueryCondition.aspx", conditionQuery),
                "RBLCategory=advanced&AdvancedControl%24ConditionTextBox=" + HttpUtility.UrlEncode("[(Customers).Title] == [Title]") + "&btnOk=OK");
            // The returned value is HTML-decoded from the hidden field's attribute.
            string entry = HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(closed, "id=\"_returnValue\" value=\"([^\"]*)\"").Groups[1].Value);
            Assert.Contains("ConditionStr", entry);
            // The returned entry has a null ListId, so the test puts in the Customers list id.
            entry = entry.Replace("\"ListId\":null", "\"ListId\":\"" + customersId + "\"");

            // The list chosen, its column chosen, the variable and the condition saved, each a postback of the dialog.
            string page = web.Get("_layouts/ElriFen.Workflow/QueryDataActivity.aspx", dialogQuery);
            // The __changelist__ postback makes the dialog load the chosen list's columns.
            page = web.Post("_layouts/ElriFen.Workflow/QueryDataActivity.aspx", dialogQuery, page, "__EVENTTARGET=__changelist__" + listFields);
            // Choosing the column is a postback of its own.
            page = web.Post("_layouts/ElriFen.Workflow/QueryDataActivity.aspx", dialogQuery, page,
                "__EVENTTARGET=ctl00%24PlaceHolderMain%24dpListSelectColumn&ctl00%24PlaceHolderMain%24dpListSelectColumn=" + regionFieldId + listFields);
            // The final OK posts the column, the variable and the condition entry together.
            page = web.Post("_layouts/ElriFen.Workflow/QueryDataActivity.aspx", dialogQuery, page, "ctl00%24PlaceHolderMain%24dpListSelectColumn=" + regionFieldId
                + "&ctl00%24PlaceHolderMain%24dplistVarliable=Region&queryCondition=" + HttpUtility.UrlEncode(entry) + listFields + "&ctl00%24OkButton=OK");
            // The dialog asks to close its window only after it has saved.
            Assert.Contains("id=\"_closeWindow\" value=\"true\"", page);

            // Shared form fields for the AJAX handler calls: workflow id and the Orders list id.
            string common = "&workflowID=" + HttpUtility.UrlEncode(workflowId) + "&listID=" + HttpUtility.UrlEncode(ordersId.ToString("B"));
            // Saving and publishing through the handler return a JSON result of true.
            Assert.Contains("\"result\":true", web.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", string.Empty, string.Empty, "_method=SaveWorkflow" + common));
            Assert.Contains("\"result\":true", web.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", string.Empty, string.Empty, "_method=PublishWorkflow" + common));
            // The item of 5 completes, and its mail reports the region found by the condition.
            Assert.Equal("Completed", web.AddItem(ordersId, "Contoso", 5));
            Assert.Contains("Subject: Contoso in North", Mails().Single());
        }

        [Fact]
        public void TheDesignerShowsTheToolboxAndAPublishedWorkflowsStepsWithTheirBranches()
        {
            string workflowId = Guid.NewGuid().ToString("B");
            // The published workflow's second branch is left empty, so the canvas shows where each
            // step sits.
            WorkflowModel workflow = NewWorkflow(workflowId, "Order check",
                Node("Conditional", new ConditionParameter
                {
                    WorkflowId = workflowId,
                    IsValid = true,
                    Condition = new Condition { Category = ConditionCategory.Advanced, AdvancedContent = "[Amount] > 100" }
                },
                    Node("Branch", null, Mail(workflowId, "manager@contoso.test", "Big order [Title]")),
                    Node("Branch", null)));
            // Published before the designer page is opened on it.
            Assert.Equal("published", web.SaveAndPublish(SerializeUtil.Seralize(workflow)));

            // Designer page for the Orders list and the published workflow.
            string page = web.Get("_layouts/ElriFen.Workflow/WorkflowDesigner.aspx", "listID=" + ordersId + "&workflowID=" + HttpUtility.UrlEncode(workflowId));

            // The toolbox offers the query and request steps, but no Branch step.
            Assert.Contains("activityType='QueryData'", page);
            Assert.Contains("activityType='RequestData'", page);
            Assert.DoesNotContain("activityType='Branch'", page);
            Assert.Contains("Ribbon.ElriFen.Workflow", page);
            // The page's script gets the workflow's id and treats it as an existing workflow.
            Assert.Contains("var workflowID='" + workflowId + "'", page);
            Assert.Contains("var isNew=false", page);
            // The canvas is taken from the WorkSpace element onward, with newlines replaced, so
            // the regex's "." runs across lines.
            string canvas = page.Substring(page.IndexOf("class=\"WorkSpace\"", StringComparison.Ordinal)).Replace("\n", " ");
            // Order on the canvas: the condition, then the left branch holding the mail step, then
            // the right branch.
            Assert.Matches("configurationUrl='ConditionalActivity.aspx'.*class=\"LeftBranch\">.*configurationUrl='SendEmailActivity.aspx'.*class=\"RightBranch\"", canvas);
            // Nothing after the right branch's start is a mail step, so the mail sits in the left
            // branch only.
            Assert.DoesNotContain("SendEmailActivity.aspx", canvas.Substring(canvas.IndexOf("class=\"RightBranch\"", StringComparison.Ordinal)));
        }

        [Fact]
        public void TheStepDialogsShowTheSettingsSavedForTheirStep()
        {
            // Workflow whose every step's dialog is opened to show its saved settings.
            string workflowId = Guid.NewGuid().ToString("B");
            // A condition step with two empty branches.
            ActivityNode condition = Node("Conditional", new ConditionParameter
            {
                WorkflowId = workflowId,
                IsValid = true,
                Condition = new Condition { Category = ConditionCategory.Advanced, AdvancedContent = "[Amount] > 100" }
            }, Node("Branch", null), Node("Branch", null));
            // A mail step whose saved subject the mail dialog should show.
            ActivityNode mail = Mail(workflowId, "clerk@contoso.test", "Order [Title] noted");
            // Query step saved with a list, a column and a variable, so the dialog shows them as
            // selected.
            ActivityNode query = Node("QueryData", new QueryDataParameter
            {
                WorkflowId = workflowId,
                PropertyWebId = web.WebId(),
                PropertyListId = customersId.ToString(),
                PropertyFieldId = regionFieldId,
                PropertyVariableName = "Region"
            });
            // Request step with mail turned on and one Number data item.
            ActivityNode request = Node("RequestData", new RequestDataConfig
            {
                WorkflowId = workflowId,
                PropertyEnableSendEmail = true,
                EmailSubject = new TextWithReferenceTags("Discount for [Title]?"),
                ContentFieldsMapping = new List<DataVariablePair> { new DataVariablePair { DataName = "Discount", DataType = "Number", VariableName = "Discount" } }
            });
            // A draft holding each step whose dialog is opened below.
            WorkflowModel workflow = NewWorkflow(workflowId, "Dialogs", condition, mail, query, request);
            // Variables the query and request dialogs list as targets.
            workflow.Variables.Add(new Variable { Name = "Region", VariableType = VariableType.Text, DefaultValue = "none" });
            workflow.Variables.Add(new Variable { Name = "Discount", VariableType = VariableType.Number, DefaultValue = "0" });
            // The dialogs read the steps from this draft.
            web.SaveDraft(SerializeUtil.Seralize(workflow));
            // Opens a step's dialog by the step's activity id, with the Orders list id in the
            // query.
            Func<string, ActivityNode, string> dialog = (page, node) => web.Get("_layouts/ElriFen.Workflow/" + page,
                "workflowID=" + HttpUtility.UrlEncode(workflowId) + "&sequenceActivityID=" + node.ActivityID + "&listID=" + ordersId);

            // The condition box holds the saved text, with ">" HTML-encoded as &gt;.
            Assert.Matches("ConditionTextBox\"[^>]*>\\s*\\[Amount\\] &gt; 100", dialog("ConditionalActivity.aspx", condition));
            Assert.Contains("value=\"Order [Title] noted\"", dialog("SendEmailActivity.aspx", mail));
            string queryDialog = dialog("QueryDataActivity.aspx", query);
            // The chosen list is shown as the web's title, then ">>", then the list's title.
            Assert.Contains(">Home >> Customers<", queryDialog);
            // The saved column is the selected option of the column list.
            Assert.Contains("selected=\"selected\" value=\"" + regionFieldId + "\">Region<", queryDialog);
            Assert.Contains("selected=\"selected\" value=\"Region\">Region<", queryDialog);
            string requestDialog = dialog("RequestDataActivity.aspx", request);
            // The data item comes back as comma-joined fields, with the third one (here empty)
            // between the type and the variable.
            Assert.Contains("value=\"Discount,Number,,Discount,", requestDialog);
            // The saved mail subject, shown in the dialog.
            Assert.Contains("value=\"Discount for [Title]?\"", requestDialog);
        }

        [Fact]
        public void TheRequestDataDialogShowsAndKeepsOnOKDataWhoseDescriptionHasAComma()
        {
            // Workflow whose request step carries a data description with a comma in it.
            string workflowId = Guid.NewGuid().ToString("B");
            // The manager as the data's source, with a display name as the dialog expects.
            var manager = new Recipient();
            manager.Peoples.Add(@"CONTOSO\manager");
            manager.DisplayNames.Add("Manager");
            // The data's description holds a comma, which the dialog's comma-joined fields must
            // not split.
            ActivityNode request = Node("RequestData", new RequestDataConfig
            {
                WorkflowId = workflowId,
                DataFrom = manager,
                ContentFieldsMapping = new List<DataVariablePair> { new DataVariablePair { DataName = "Discount", DataType = "Number", DataDescription = "Percent, off the list price", VariableName = "Discount" } }
            });
            WorkflowModel workflow = NewWorkflow(workflowId, "Discounts", request);
            workflow.Variables.Add(new Variable { Name = "Discount", VariableType = VariableType.Number, DefaultValue = "0" });
            // The dialog reads the step from this draft.
            web.SaveDraft(SerializeUtil.Seralize(workflow));
            // Dialog address for the request step.
            string query = "workflowID=" + HttpUtility.UrlEncode(workflowId) + "&sequenceActivityID=" + request.ActivityID + "&listID=" + ordersId;
            // Reads a hidden field under ctl00$PlaceHolderMain$ and HTML-decodes its value.
            Func<string, string, string> hidden = (html, name) => HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(html, "name=\"ctl00\\$PlaceHolderMain\\$" + name + "\" value=\"([^\"]*)\"").Groups[1].Value);

            string dialog = web.Get("_layouts/ElriFen.Workflow/RequestDataActivity.aspx", query);
            // The description is shown whole inside the dialog's JSON.
            Assert.Contains("\"dataDescription\":\"Percent, off the list price\"", dialog);
            // Posts back the dialog's own hidden values unchanged, with OK.
            string saved = web.Post("_layouts/ElriFen.Workflow/RequestDataActivity.aspx", query, dialog,
                "ctl00%24PlaceHolderMain%24HFUserDatas=" + HttpUtility.UrlEncode(hidden(dialog, "HFUserDatas"))
                + "&ctl00%24PlaceHolderMain%24FromSelector%24ContextValue=" + HttpUtility.UrlEncode(hidden(dialog, "FromSelector\\$ContextValue"))
                + "&ctl00%24OkButton=OK");
            Assert.Contains("id=\"_closeWindow\" value=\"true\"", saved);
            // Reopening the dialog still shows the whole description, so saving kept it.
            Assert.Contains("\"dataDescription\":\"Percent, off the list price\"", web.Get("_layouts/ElriFen.Workflow/RequestDataActivity.aspx", query));
        }

        [Fact]
        public void TheListsWorkflowSettingsListThePublishedWorkflowAndOfferANewOneOnlyInTheTrial()
        {
            // Publishes a plain mail workflow for the list's settings page to list.
            string workflowId = Guid.NewGuid().ToString("B");
            Assert.Equal("published", web.SaveAndPublish(SerializeUtil.Seralize(NewWorkflow(workflowId, "Order notice", Mail(workflowId, "clerk@contoso.test", "Order [Title]")))));
            // The settings page names the list by its braced id.
            string query = "ListID=" + HttpUtility.UrlEncode(ordersId.ToString("B"));

            string page = web.Get("_layouts/ElriFen.Workflow/WorkflowSettings.aspx", query);
            // The published table starts at its own element; the link to the workflow is looked
            // for from there on.
            string published = page.Substring(page.IndexOf("<table class=\"Published\">", StringComparison.Ordinal));
            Assert.Contains("workflowID=" + HttpUtility.UrlEncode(workflowId) + "&amp;src=", published);
            Assert.Contains(">Order notice</a>", published);
            // The unpublished table is empty, because publishing left no draft behind.
            Assert.Contains("<table class=\"Unpublished\"></table>", page);
            // Inside the trial, the page offers a link to design a new workflow.
            Assert.Matches("<a id=\"CreateWorkflowHyperLink\" href=\"[^\"]*WorkflowDesigner.aspx\\?ListID=", page);

            // Moves the install date 31 days back, past the end of the trial.
            web.InstalledDaysAgo(31);
            string afterTrial = web.Get("_layouts/ElriFen.Workflow/WorkflowSettings.aspx", query);
            Assert.Contains(">Order notice</a>", afterTrial);
            // After the trial the published workflow is still listed, but there is no link for a
            // new one.
            Assert.DoesNotMatch("<a id=\"CreateWorkflowHyperLink\" href=", afterTrial);
        }

        [Fact]
        public void TheDesignersAjaxHandlerAndStepDialogBuildSaveAndPublishAWorkflowThatRunsOnNewItems()
        {
            // The workflow is built only through the handler and the dialog, with no model built
            // in code.
            string workflowId = Guid.NewGuid().ToString("B");
            string activityId = Guid.NewGuid().ToString();
            string common = "&workflowID=" + HttpUtility.UrlEncode(workflowId) + "&listID=" + HttpUtility.UrlEncode(ordersId.ToString("B"));
            // Every handler call posts its method and arguments, followed by the workflow and list
            // ids.
            Func<string, string> ajax = form => web.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", string.Empty, string.Empty, form + common);

            // Creates the workflow with a name and an empty description.
            Assert.Contains("\"result\":true", ajax("_method=AddWorkflow&workflowName=Order+notice&workflowDescription="));
            // Adds a mail step at the top level; the reply carries the step's dialog address and
            // no error.
            string added = ajax("_method=AddActivity&relativeIDs=&typeId=SendEmail&relation=&activityID=" + activityId);
            Assert.Contains("SendEmailActivity.aspx", added);
            Assert.Contains("\"hasError\":false", added);

            // The mail dialog finds the new step by its activity id.
            string dialogQuery = "workflowID=" + HttpUtility.UrlEncode(workflowId) + "&sequenceActivityID=" + activityId;
            // Mail dialog, read for its hidden fields.
            string dialog = web.Get("_layouts/ElriFen.Workflow/SendEmailActivity.aspx", dialogQuery);
            var to = new Recipient();
            to.Emails.Add("clerk@contoso.test");
            // Posts the dialog as its controls would: the recipient as serialized XML, the subject
            // as a serialized TextWithReferenceTags in its hidden box, and the body as text.
            web.Post("_layouts/ElriFen.Workflow/SendEmailActivity.aspx", dialogQuery, dialog,
                "ctl00%24PlaceHolderMain%24RecipientSelectorTo%24ContextValue=" + HttpUtility.UrlEncode(ElriFen.Util.Xml.XmlSerializerT<Recipient>.Serialize(to))
                + "&ctl00%24PlaceHolderMain%24fieldEditControlSubject%24hiddenTextBoxID=" + HttpUtility.UrlEncode(SerializeUtil.Seralize(new TextWithReferenceTags("New order [Title]")))
                + "&ctl00%24PlaceHolderMain%24txtBody=" + HttpUtility.UrlEncode("Order [Title] of [Amount]")
                + "&ctl00%24OkButton=OK");

            // Saving and then publishing the built workflow.
            Assert.Contains("\"result\":true", ajax("_method=SaveWorkflow"));
            Assert.Contains("\"result\":true", ajax("_method=PublishWorkflow"));
            // An item of 12 runs the new workflow to its end.
            Assert.Equal("Completed", web.AddItem(ordersId, "Bolt", 12));
            string mail = Mails().Single();
            Assert.Contains("To: clerk@contoso.test", mail);
            Assert.Contains("Subject: New order Bolt", mail);
            // The body's placeholders are filled from the item's columns.
            Assert.Contains("Order Bolt of 12", mail);
        }

        [Fact]
        public void TheApprovalDialogSavesTheApproversAndMailThatThePublishedApprovalStepUses()
        {
            // Workflow built through the handler, with an approval step.
            string workflowId = Guid.NewGuid().ToString("B");
            string approvalId = Guid.NewGuid().ToString();
            // Every handler call carries the workflow and list ids after its own fields.
            Func<string, string> ajax = form => web.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", string.Empty, string.Empty,
                form + "&workflowID=" + HttpUtility.UrlEncode(workflowId) + "&listID=" + HttpUtility.UrlEncode(ordersId.ToString("B")));
            ajax("_method=AddWorkflow&workflowName=Order+approval&workflowDescription=");
            ajax("_method=AddActivity&relativeIDs=&typeId=Approval&relation=&activityID=" + approvalId);
            // Two branches are added as children of the approval step, through relativeIDs and
            // relation Child.
            ajax("_method=AddActivity&relativeIDs=" + approvalId + "&typeId=Branch&relation=Child&activityID=" + Guid.NewGuid());
            ajax("_method=AddActivity&relativeIDs=" + approvalId + "&typeId=Branch&relation=Child&activityID=" + Guid.NewGuid());
            // A variable is put straight into the draft, as the variable page saves it, so the
            // mail body can refer to it.
            web.AddVariable(workflowId, new Variable { Name = "Note", VariableType = VariableType.Text, DefaultValue = "urgent" });
            // The unconfigured approval step is listed by CheckAllActivities.
            Assert.Contains(approvalId, ajax("_method=CheckAllActivities"));

            // Approval dialog address.
            string query = "workflowID=" + HttpUtility.UrlEncode(workflowId) + "&sequenceActivityID=" + approvalId;
            // Approval dialog page, read for its hidden fields.
            string dialog = web.Get("_layouts/ElriFen.Workflow/ApprovalActivity.aspx", query);
            // OK without any approver is refused with a message.
            Assert.Contains("An approver is required.", web.Post("_layouts/ElriFen.Workflow/ApprovalActivity.aspx", query, dialog, "ctl00%24OkButton=OK"));
            // An empty ReferenceTags collection is set on the recipient before it is serialized.
            var approvers = new Recipient { ReferenceTags = new ReferenceTagCollection() };
            approvers.Peoples.Add(@"CONTOSO\manager");
            approvers.DisplayNames.Add("Manager");
            // Saves the approver, a task name, first-answer option, a 2-day duration and mail with
            // subject and body.
            web.Post("_layouts/ElriFen.Workflow/ApprovalActivity.aspx", query, dialog,
                "ctl00%24PlaceHolderMain%24RecipientSelectorApprovers%24ContextValue=" + HttpUtility.UrlEncode(ElriFen.Util.Xml.XmlSerializerT<Recipient>.Serialize(approvers))
                + "&ctl00%24PlaceHolderMain%24txtTaskName=" + HttpUtility.UrlEncode("Approve [Title]")
                + "&ctl00%24PlaceHolderMain%24rblApprovalOption=FirstResponseApplies&ctl00%24PlaceHolderMain%24DurationDayTextBox=2"
                + "&ctl00%24PlaceHolderMain%24chkEnableSendEmail=on&ctl00%24PlaceHolderMain%24fieldEditControlSubject%24hiddenTextBoxID="
                + HttpUtility.UrlEncode(SerializeUtil.Seralize(new TextWithReferenceTags("Approve [Title]?") { ReferenceTags = new ReferenceTagCollection() }))
                + "&ctl00%24PlaceHolderMain%24txtBody=" + HttpUtility.UrlEncode("Order [Title], [Variable.Note]")
                + "&ctl00%24OkButton=OK");

            // After the dialog saved, CheckAllActivities lists no step.
            Assert.Contains("\"result\":[]", ajax("_method=CheckAllActivities"));
            Assert.Contains("\"result\":true", ajax("_method=SaveWorkflow"));
            Assert.Contains("\"result\":true", ajax("_method=PublishWorkflow"));
            // The item starts an approval that waits on its task.
            Assert.Equal("Running", web.AddItem(ordersId, "Bolt", 12));
            string mail = Mails().Single();
            Assert.Contains("To: manager@contoso.test", mail);
            Assert.Contains("Subject: Approve Bolt?", mail);
            // The body fills both the item's title and the variable's default.
            Assert.Contains("Order Bolt, urgent", mail);
        }

        [Fact]
        public void CheckAllActivitiesListsTheQueryAndRequestDataStepsTheirDialogsWouldNotSave()
        {
            // Workflow holding complete and incomplete query and request steps.
            string workflowId = Guid.NewGuid().ToString("B");
            // The manager as the requests' data source.
            var manager = new Recipient();
            manager.Peoples.Add(@"CONTOSO\manager");
            // One Number data item shared by both request steps.
            var mapping = new List<DataVariablePair> { new DataVariablePair { DataName = "Discount", DataType = "Number", VariableName = "Discount" } };
            // A complete query step: list, column, variable and condition.
            ActivityNode query = Node("QueryData", new QueryDataParameter
            {
                WorkflowId = workflowId,
                PropertyListId = customersId.ToString(),
                PropertyFieldId = regionFieldId,
                PropertyVariableName = "Region",
                RootQueryCondition = new QueryCondition { ListId = customersId.ToString(), Condition = new Condition { Category = ConditionCategory.Advanced, AdvancedContent = "[(Customers).Title] == [Title]" } }
            });
            // A query step with no column, which the check must list.
            ActivityNode noColumn = Node("QueryData", new QueryDataParameter { WorkflowId = workflowId, PropertyListId = customersId.ToString(), PropertyVariableName = "Region" });
            // A request step with mail off, which needs no subject.
            ActivityNode request = Node("RequestData", new RequestDataConfig { WorkflowId = workflowId, DataFrom = manager, ContentFieldsMapping = mapping });
            // A request step with mail on and no subject, which the check must list.
            ActivityNode noSubject = Node("RequestData", new RequestDataConfig { WorkflowId = workflowId, DataFrom = manager, ContentFieldsMapping = mapping, PropertyEnableSendEmail = true });
            // The check reads the steps from this draft.
            web.SaveDraft(SerializeUtil.Seralize(NewWorkflow(workflowId, "Order data", query, noColumn, request, noSubject)));

            // This call names the workflow with the key workflowId.
            string result = web.Post("_layouts/ElriFen.Workflow/AjaxHandler.aspx", string.Empty, string.Empty, "_method=CheckAllActivities&workflowId=" + HttpUtility.UrlEncode(workflowId));

            // The result lists only the two incomplete steps, in the order the workflow holds
            // them.
            Assert.Contains("\"result\":[\"" + noColumn.ActivityID + "\",\"" + noSubject.ActivityID + "\"]", result);
            Assert.Contains("\"hasError\":false", result);
        }

        [Fact]
        public void TheInitiationFormStartsAManualWorkflowOnAnItemInTheTrialOnly()
        {
            // Workflow started by hand only.
            string workflowId = Guid.NewGuid().ToString("B");
            // A mail step that the manual start runs.
            WorkflowModel workflow = NewWorkflow(workflowId, "Order notice", Mail(workflowId, "clerk@contoso.test", "Order [Title] noted"));
            workflow.StartOnCreated = false;
            workflow.StartManully = true;
            Assert.Equal("published", web.SaveAndPublish(SerializeUtil.Seralize(workflow)));
            // No workflow starts when the item is added, so the joined state list is empty.
            Assert.Equal(string.Empty, web.AddItem(ordersId, "Bolt", 12));
            // The form is addressed by the item and by the list's single workflow association.
            string query = "List=" + ordersId + "&ID=1&TemplateID=" + web.AssociationId(ordersId);

            // Start form for the item's workflow.
            string form = web.Get("_layouts/ElriFen.Workflow/WorkflowInitiation.aspx", query);
            // Inside the trial the Start button is not disabled.
            Assert.DoesNotMatch("name=\"StartWorkflow\"[^>]*disabled", form);
            // Pressing Start runs the workflow on item 1 to its end.
            web.Post("_layouts/ElriFen.Workflow/WorkflowInitiation.aspx", query, form, "StartWorkflow=Start");
            Assert.Equal("Completed", web.WorkflowStates(ordersId, 1));
            Assert.Contains("Subject: Order Bolt noted", Mails().Single());

            // Moves the install date 31 days back, past the end of the trial.
            web.InstalledDaysAgo(31);
            // After the trial, the start form disables the Start button.
            Assert.Matches("name=\"StartWorkflow\"[^>]*disabled", web.Get("_layouts/ElriFen.Workflow/WorkflowInitiation.aspx", query));
        }

        [Fact]
        public void ALoopWithNoStepInItEndsAndTheStepAfterItRuns()
        {
            // Workflow whose loop step holds no child step.
            string workflowId = Guid.NewGuid().ToString("B");
            // A loop whose condition holds for the item but which has no steps inside it.
            ActivityNode loop = Node("Loop", new LoopParameter
            {
                WorkflowId = workflowId,
                IsValid = true,
                LoopCondition = new Condition { Category = ConditionCategory.Advanced, AdvancedContent = "[Amount] > 100" }
            });
            // The mail after the loop shows that the workflow went past it.
            Assert.Equal("published", web.SaveAndPublish(SerializeUtil.Seralize(NewWorkflow(workflowId, "Empty loop", loop, Mail(workflowId, "clerk@contoso.test", "Looped [Title]")))));

            // The item of 500 meets the loop's condition, yet the workflow still completes.
            Assert.Equal("Completed", web.AddItem(ordersId, "Big one", 500));
            Assert.Contains("Subject: Looped Big one", Mails().Single());
        }

        /// <summary>A GET, or with a body a form POST, as the user (Basic header): the reply's body, or a redirect's location.</summary>
        private static string As(RunningHost host, string user, string path, string body)
        {
            // An HTTP request to the host's URL.
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(host.Url + path);
            // Redirects are not followed, so that a redirect to the access-denied page can be
            // seen.
            request.AllowAutoRedirect = false;
            // The Basic header carries "user:any", with "any" as the password.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":any"));
            // A null body makes a GET; a body makes a form POST.
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            // Integer division maps every 3xx code to 3; for example 302 / 100 is 3, and then the
            // Location header is returned instead of the body.
            using (var response = (System.Net.HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return (int)response.StatusCode / 100 == 3 ? response.Headers["Location"] : reader.ReadToEnd();
        }

        /// <summary>
        /// Each .eml file that SMTP dropped in the pickup folder, as text. The order is whatever
        /// GetFiles gives, so tests pick mails with Single or Contains.
        /// </summary>
        private List<string> Mails()
        {
            return Directory.GetFiles(Path.Combine(root, "mail"), "*.eml").Select(File.ReadAllText).ToList();
        }

        /// <summary>
        /// A draft on the Orders list that starts when an item is created, uses the task list made
        /// at setup, and has no variables yet.
        /// </summary>
        private WorkflowModel NewWorkflow(string workflowId, string name, params ActivityNode[] activities)
        {
            return new WorkflowModel
            {
                WorkflowId = workflowId,
                WorkflowName = name,
                Version = VersionType.Draft,
                ListId = ordersId.ToString("B"),
                WebID = web.WebId(),
                TaskListID = tasksId.ToString("B"),
                StartOnCreated = true,
                Activities = activities.ToList(),
                Variables = new List<Variable>()
            };
        }

        /// <summary>
        /// A step with a new activity id. A null parameter, as for branches, is saved as an empty
        /// string; anything else is serialized.
        /// </summary>
        private static ActivityNode Node(string typeId, object parameter, params ActivityNode[] children)
        {
            return new ActivityNode
            {
                ActivityID = Guid.NewGuid().ToString(),
                ActivityTypeID = typeId,
                ActivityParameterEntity = parameter == null ? string.Empty : SerializeUtil.Seralize(parameter),
                Children = children.ToList()
            };
        }

        /// <summary>
        /// A mail step to one address, with the given subject and a fixed body that quotes the
        /// item's title and amount.
        /// </summary>
        private static ActivityNode Mail(string workflowId, string to, string subject)
        {
            var recipient = new Recipient();
            recipient.Emails.Add(to);
            return Node("SendEmail", new SendEmailParameter
            {
                WorkflowId = workflowId,
                To = recipient,
                SubjectValue = new TextWithReferenceTags(subject),
                BodyValue = new TextWithReferenceTags("Order [Title] of [Amount]")
            });
        }
    }

    /// <summary>The web root's application domain: requests to the designer's pages and the list's item form.</summary>
    public class WebRoot : MarshalByRefObject
    {
        /// <summary>
        /// Kept open for the domain's whole life, because AddItem and the other helpers open their
        /// web from it.
        /// </summary>
        private SPSite site;

        /// <summary>
        /// A null lease means the remoting proxy held by the test never expires, however long a
        /// test runs.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>Opens the farm and gives the id of the web's task list (made here).</summary>
        public Guid Open(string farmPath)
        {
            // Loads the farm from its file in this domain before any site is opened.
            SPFarm.Open(farmPath);
            site = new SPSite("http://127.0.0.1/");
            using (SPWeb web = site.OpenWeb())
            {
                // Creates the task list on the root web, and its new id goes back to the test.
                return web.Lists.Add("Tasks", string.Empty, SPListTemplateType.Tasks);
            }
        }

        /// <summary>The designer saves the draft, then its AJAX handler publishes it; "published" when the repository
        /// then keeps a published version and no release.</summary>
        public string SaveAndPublish(string workflowXml)
        {
            // Runs with an HttpContext set, as the designer's code runs on a page.
            return InRequest(() =>
            {
                var workflow = (WorkflowModel)SerializeUtil.Deserialize(typeof(WorkflowModel), workflowXml);
                new WorkflowRepository().SaveWorkflow(workflow);
                ReturnValue result = new AjaxHandler().PublishWorkflow(workflow.WorkflowId);
                // Either an error or a false result means publishing failed, and the handler's
                // exception text is returned.
                if (result.hasError || !(bool)result.result)
                {
                    return "not published: " + result.exception;
                }
                var repository = new WorkflowRepository();
                // Checks that the repository holds a published version of the workflow and no
                // release version.
                bool stored = repository.GetWorkflow(workflow.WorkflowId, VersionType.Published) != null
                    && repository.GetWorkflow(workflow.WorkflowId, VersionType.Release) == null;
                return stored ? "published" : "no published version in the repository";
            });
        }

        /// <summary>Adds a variable to the draft, as AddVariable.aspx saves it.</summary>
        public void AddVariable(string workflowId, Variable variable)
        {
            // Reads the draft, adds the variable and saves it back, all under a request context.
            InRequest(() =>
            {
                var repository = new WorkflowRepository();
                WorkflowModel workflow = repository.GetWorkflow(workflowId, VersionType.Draft);
                workflow.Variables.Add(variable);
                repository.SaveWorkflow(workflow);
                return 0;
            });
        }

        public void SaveDraft(string workflowXml)
        {
            // Saves the model as the draft, with no publishing.
            InRequest(() =>
            {
                new WorkflowRepository().SaveWorkflow((WorkflowModel)SerializeUtil.Deserialize(typeof(WorkflowModel), workflowXml));
                return 0;
            });
        }

        /// <summary>A GET of a page under the web root; gives the page's HTML.</summary>
        public string Get(string page, string query)
        {
            // The page writes its response into this writer; its text is read once ProcessRequest
            // returns.
            var output = new StringWriter();
            HttpRuntime.ProcessRequest(new PageRequest(page, query, output));
            return output.ToString();
        }

        /// <summary>A postback of a page's form with the fields given (URL-encoded) and the hidden fields of the HTML given
        /// that the fields do not set.</summary>
        public string Post(string page, string query, string html, string fields)
        {
            // The form body is built from the fields and the HTML's hidden fields.
            var output = new StringWriter();
            HttpRuntime.ProcessRequest(new PageRequest(page, query, output, FormBody(html, fields)));
            return output.ToString();
        }

        /// <summary>The fields given (URL-encoded) and the hidden fields of the HTML given that the fields do not set.</summary>
        public static string FormBody(string html, string fields)
        {
            // The given fields come first and are kept as they are.
            var body = new System.Text.StringBuilder(fields);
            // The names of the given fields, URL-decoded, so that hidden fields of the same name
            // are not added twice.
            var given = new HashSet<string>(fields.Split('&').Select(f => HttpUtility.UrlDecode(f.Split('=')[0])));
            // Matches only hidden inputs whose attributes come in the order type, name, id, value.
            foreach (System.Text.RegularExpressions.Match hidden in System.Text.RegularExpressions.Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                // A hidden value is HTML-decoded from the markup and then URL-encoded; for example
                // "a&amp;b" is sent as "a%26b".
                if (!given.Contains(hidden.Groups[1].Value))
                    body.Append("&" + HttpUtility.UrlEncode(hidden.Groups[1].Value) + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(hidden.Groups[2].Value)));
            }
            return body.ToString();
        }

        /// <summary>The farm's licence data of the workflow product: installed that many days ago.</summary>
        public void InstalledDaysAgo(int days)
        {
            // Reads the workflow feature's licence data from the farm.
            ElriFen.License.FeatureLicenseCollection farmData = ElriFen.License.FeatureLicenseManager.GetLicenseCollectionFromFarm(ElriFen.Workflow.ProjectGlobal.FeatureId);
            // The feature id is set on the collection before it is saved.
            farmData.FeatureId = ElriFen.Workflow.ProjectGlobal.FeatureId;
            // The installation date is set to today minus the given days, at midnight.
            farmData.ProductInstallationDate = DateTime.Today.AddDays(-days);
            // Writes the changed licence data back to the farm, where the pages read it.
            farmData.SaveToFarm();
        }

        /// <summary>Adds an item (which starts the list's workflows); gives the state of its workflows.</summary>
        public string AddItem(Guid listId, string title, double amount)
        {
            // The web is opened from the site kept at Open.
            using (SPWeb web = site.OpenWeb())
            {
                // Adding an item to the list starts the workflows that start on create.
                SPListItem item = web.Lists[listId].Items.Add();
                item["Title"] = title;
                item["Amount"] = amount;
                item.Update();
                // The item is read again by its id to get the workflows that adding it started.
                SPListItem stored = web.Lists[listId].GetItemById(item.ID);
                // States joined with ", "; an empty string when no workflow started.
                return string.Join(", ", stored.Workflows.Cast<Microsoft.SharePoint.Workflow.SPWorkflow>().Select(w => w.InternalState.ToString()).ToArray());
            }
        }

        public string SiteId()
        {
            // Site id as a string, the form the workflow model wants.
            return site.ID.ToString();
        }

        public string WebId()
        {
            // Web id as a string, the form the workflow model wants.
            using (SPWeb web = site.OpenWeb())
            {
                return web.ID.ToString();
            }
        }

        public void AddCustomer(string title, string region)
        {
            using (SPWeb web = site.OpenWeb())
            {
                // The Customers list is found by its title.
                SPListItem item = web.Lists["Customers"].Items.Add();
                item["Title"] = title;
                item["Region"] = region;
                item.Update();
            }
        }

        /// <summary>The task's extended properties, as the workflow's pages read them.</summary>
        public string TaskData(Guid taskListId, int taskId)
        {
            using (SPWeb web = site.OpenWeb())
            {
                // Reads the task item's extended properties as a Hashtable.
                System.Collections.Hashtable data = Microsoft.SharePoint.Workflow.SPWorkflowTask.GetExtendedPropertiesAsHashtable(web.Lists[taskListId].GetItemById(taskId));
                // Joined as "key=value" pairs separated by spaces, in the Hashtable's own order,
                // so tests use Contains.
                return string.Join(" ", data.Keys.Cast<object>().Select(k => k + "=" + data[k]).ToArray());
            }
        }

        public string AssociationId(Guid listId)
        {
            using (SPWeb web = site.OpenWeb())
            {
                // Single fails when the list has no workflow association, or more than one.
                return web.Lists[listId].WorkflowAssociations.Cast<Microsoft.SharePoint.Workflow.SPWorkflowAssociation>().Single().Id.ToString("B");
            }
        }

        public string WorkflowStates(Guid listId, int itemId)
        {
            using (SPWeb web = site.OpenWeb())
            {
                // States of an existing item's workflows, joined with ", ".
                return string.Join(", ", web.Lists[listId].GetItemById(itemId).Workflows.Cast<Microsoft.SharePoint.Workflow.SPWorkflow>().Select(w => w.InternalState.ToString()).ToArray());
            }
        }

        private static T InRequest<T>(Func<T> code)
        {
            // A bare context on a request for AjaxHandler.aspx, whose output is thrown away.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("AjaxHandler.aspx", string.Empty, new StringWriter()));
            try
            {
                return code();
            }
            finally
            {
                // Cleared even when the code throws, so that no context is left set for the next
                // call.
                HttpContext.Current = null;
            }
        }
    }

    /// <summary>A GET (or, with a body, a form POST) of an .aspx page whose folder name has a dot (ElriFen.Workflow):
    /// the whole path is the file.</summary>
    public class PageRequest : SimpleWorkerRequest
    {
        /// <summary>
        /// The page's path from the root, with a leading slash.
        /// </summary>
        private readonly string page;
        /// <summary>
        /// UTF-8 bytes of the form body; null for a GET.
        /// </summary>
        private readonly byte[] body;

        public PageRequest(string page, string query, TextWriter output, string body = null)
            : base(page, query, output)
        {
            this.page = "/" + page;
            // A null body leaves the request a GET.
            this.body = body == null ? null : System.Text.Encoding.UTF8.GetBytes(body);
        }

        public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }

        public override string GetKnownRequestHeader(int index)
        {
            // The POST declares a URL-encoded form, so that ASP.NET parses the body into the
            // form's fields.
            if (body != null && index == HeaderContentType)
            {
                return "application/x-www-form-urlencoded";
            }
            // The length of the body in bytes, as encoded.
            if (body != null && index == HeaderContentLength)
            {
                return body.Length.ToString();
            }
            return base.GetKnownRequestHeader(index);
        }

        /// <summary>
        /// The whole body is handed over at once, so nothing is read from a stream.
        /// </summary>
        public override byte[] GetPreloadedEntityBody() { return body; }

        /// <summary>
        /// True only when there is a body.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return body != null; }

        /// <summary>
        /// The whole path counts as the file path, so it is not split at the dotted folder.
        /// </summary>
        public override string GetFilePath() { return page; }

        /// <summary>
        /// No path info follows the file, since the whole path is the file.
        /// </summary>
        public override string GetPathInfo() { return string.Empty; }

        public override string GetUriPath() { return page; }
    }
}
