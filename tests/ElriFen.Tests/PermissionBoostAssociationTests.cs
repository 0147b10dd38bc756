// Permission Boost (008) association pages through the host, as SharePoint's AddWrkfl.aspx reaches them: the
// permission workflow's association is made on PermissionMainForm.aspx with a rule added on PermissionPartForm.aspx,
// PermissionApplyForm.aspx applies the rule to the list's items, and an item added later gets it from the workflow.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using ElriFen.PermissionBoost;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Workflow;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Makes a permission workflow association through the pages as a browser posts them, then
    /// checks the rule on the list's items through the object model, opened on the farm file the
    /// host wrote.
    /// </summary>
    public class PermissionBoostAssociationTests : IDisposable
    {
        const string ListId = "5b2c1a0e-1d4b-4c55-9a0e-3b1e2f0008a1";
        const string TaskListId = "5b2c1a0e-1d4b-4c55-9a0e-3b1e2f0008a2";

        /// <summary>
        /// The farm holds the workflow template the association names, three users, a web-level
        /// role binding for user 8 only, a Tasks list and the Staff list with two items.
        /// </summary>
        readonly RunningHost host = new RunningHost(url => @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WorkflowTemplates>
    <WorkflowTemplate Id='3B20B9A3-1998-447a-BC9E-A578530DB05D' Name='ElriFen Permission Boost' CodeBesideClass='ElriFen.PermissionBoost.PermissionWorkflow' CodeBesideAssembly='ElriFen' />
  </WorkflowTemplates>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
      </Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments><RoleAssignment Principal='8'><Binding RoleDefinition='1073741826'/></RoleAssignment></RoleAssignments>
        <List Id='" + TaskListId + @"' Title='Tasks' Url='Lists/Tasks' BaseTemplate='107' BaseType='0' NextId='1'/>
        <List Id='" + ListId + @"' Title='Staff' Url='Lists/Staff' BaseTemplate='100' BaseType='0' NextId='3'>
          <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Dana</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Eli</Value></Item>
          </Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Returns the names of the role definitions bound directly to that login on the item, or
        /// an empty array when it has none; assignments to a group are not counted.
        /// </summary>
        static string[] Roles(SPListItem item, string login)
        {
            return item.RoleAssignments.Cast<SPRoleAssignment>()
                .Where(a => a.Member is SPUser && ((SPUser)a.Member).LoginName == login)
                .SelectMany(a => a.RoleDefinitionBindings.Cast<SPRoleDefinition>().Select(d => d.Name)).ToArray();
        }

        [Fact]
        public void TheAssociationMadeOnThePagesAppliesItsRuleToTheItemsAndToAnItemAddedLater()
        {
            // The query that AddWrkfl.aspx sends on: the template id, the association's name, the
            // task and history lists, and start on create. HistoryList zWorkflow%20History comes
            // back below as the title Workflow History.
            string association = "WorkflowDefinition=3B20B9A3-1998-447a-BC9E-A578530DB05D&WorkflowName=Staff%20permissions&TaskList=" + TaskListId +
                "&HistoryList=zWorkflow%20History&AutoStartCreate=ON";
            // The first request is a plain post with no request settings, and its reply is the
            // rendered main form.
            string main = host.Post(PermissionBoostForms.Layouts + "PermissionMainForm.aspx?List=" + ListId, "application/x-www-form-urlencoded", association, request => { });
            // A postback from the add button opens the rule's part form in place of the main form.
            string part = PermissionBoostForms.PostBack(host, main, "__EVENTTARGET", "PermissionMainControl$AddItemPermissionButton");
            Assert.Contains("PermissionPartControl$PartNameTextBox", part);

            // The rule is a name, the user picked in the people editor and Contribute chosen as
            // item role 3, confirmed with OK, which returns to the main form listing the rule.
            main = PermissionBoostForms.PostBack(host, part, "PermissionPartControl$PartNameTextBox", "Ann contributes",
                "PermissionPartControl$IncludePeopleSelectionControl$PeopleRecipientControl$PeopleEditor", @"CONTOSO\ann",
                "PermissionPartControl$PermissionGrantControl$PermissionGrantUnit_0$ItemPermissionControl$ItemRoleList$3", "Contribute",
                "OKButton", "OK");
            Assert.Contains("Ann contributes", main);
            // With the apply box set, the final OK is expected to end in a redirect to the list's
            // workflow settings page.
            string done = PermissionBoostForms.PostBack(host, main, "PermissionMainControl$AssignPermissionCheckBox", "on", "OKButton", "OK");
            Assert.Equal("/_layouts/WrkSetng.aspx?List=" + ListId, done);

            // Opening the farm file the host wrote shows the pages' results to the object model.
            SPFarm.Open(host.FarmPath);
            SPList list = new SPSite(host.Url).RootWeb.Lists[new Guid(ListId)];
            SPWorkflowAssociation saved = list.WorkflowAssociations.Cast<SPWorkflowAssociation>().Single();
            Assert.Equal("Staff permissions", saved.Name);
            Assert.True(saved.AutoStartCreate);
            Assert.Equal("Workflow History", saved.HistoryListTitle);
            // Each item has unique role assignments holding only the rule's grant, and the
            // web-level binding of user 8 is not carried onto it.
            foreach (int id in new[] { 1, 2 })
            {
                Assert.True(list.GetItemById(id).HasUniqueRoleAssignments);
                Assert.Equal(new[] { "Contribute" }, Roles(list.GetItemById(id), @"CONTOSO\ann"));
                Assert.Empty(Roles(list.GetItemById(id), @"CONTOSO\bob"));
            }

            // The item is added through the object model; the association starts on create, and
            // the new item is expected to get the same grant.
            SPListItem added = list.Items.Add();
            added["Title"] = "Fay";
            added.Update();
            Assert.Equal(new[] { "Contribute" }, Roles(list.GetItemById(added.ID), @"CONTOSO\ann"));
        }
    }

    /// <summary>008's pages as a browser posts them: their forms' fields, postbacks, and the redirect pages that post
    /// the setting on to the next page.</summary>
    static class PermissionBoostForms
    {
        /// <summary>
        /// The folder of 008's pages under _layouts, to which the forms' actions are relative.
        /// </summary>
        public const string Layouts = "_layouts/ElriFen.PermissionBoost.ColumnViewPermission/";

        /// <summary>The fields a browser posts with the page's form: hidden and text inputs, checked boxes and radios.</summary>
        static Dictionary<string, string> Fields(string page)
        {
            var fields = new Dictionary<string, string>();
            // The pattern lets quoted attribute values contain >, so such an input is still read
            // whole.
            foreach (Match input in Regex.Matches(page, "<input((?:[^>\"]|\"[^\"]*\")*)>"))
            {
                string attributes = input.Groups[1].Value;
                // An input without a type attribute gets an empty type and is never posted.
                string type = Regex.Match(attributes, "type=\"([^\"]*)\"").Groups[1].Value;
                string name = WebUtility.HtmlDecode(Regex.Match(attributes, "name=\"([^\"]*)\"").Groups[1].Value);
                // Buttons and submits are not posted; PostBack adds the one a step needs through
                // its changes.
                bool posted = type == "hidden" || type == "text" || ((type == "radio" || type == "checkbox") && attributes.Contains("checked"));
                if (name.Length > 0 && posted)
                    fields[name] = WebUtility.HtmlDecode(Regex.Match(attributes, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            return fields;
        }

        /// <summary>Posts the fields to the form's action (a page of 008's folder); returns the reply, or where it redirects.</summary>
        static string Submit(RunningHost host, string page, Dictionary<string, string> fields)
        {
            // The form's action is relative, so it is sent under Layouts; redirects are not
            // followed, so a redirecting reply gives its target.
            string action = WebUtility.HtmlDecode(Regex.Match(page, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            string body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            return host.Post(Layouts + action, "application/x-www-form-urlencoded", body, request => request.AllowAutoRedirect = false);
        }

        /// <summary>A postback of the page with the named fields changed; the redirect page's post on to the next page is followed.</summary>
        public static string PostBack(RunningHost host, string page, params string[] changes)
        {
            Dictionary<string, string> fields = Fields(page);
            // The changes come as name, value pairs, and a name that is not in the form is added.
            for (int i = 0; i < changes.Length; i += 2)
                fields[changes[i]] = changes[i + 1];
            string reply = Submit(host, page, fields);
            // A redirect page submits its form from script on load, so that post is made once more
            // with the redirect page's own fields; only one such hop is followed.
            return reply.Contains("document.forms[0].submit()") ? Submit(host, reply, Fields(reply)) : reply;
        }
    }
}
