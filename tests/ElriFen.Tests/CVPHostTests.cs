// Column View Permission through the host, with CONTOSO's directory on a slapd of the test's: a column rule and a view
// rule naming the directory group CONTOSO\payroll-staff hide, on Calendar Rollup's print page (009's list source asks
// 001 for each column it shows and for the view it reads), the Salary column and the Payroll view from Cid, the group's
// member in the directory, and not from Dee; the column rule holds on a calendar list's source too.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using ElriFen.Calendar.Model;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>
    /// Each test gets its own instance, so every test starts its own directory server and host and
    /// tears both down in Dispose. The two users hold the same role on the web. The only thing that
    /// separates them is whether the directory lists them in the group, so any difference in what
    /// they see comes from the rules.
    /// </summary>
    public class CVPHostTests : IDisposable
    {
        /// <summary>
        /// The same ID is written into the farm as the Payroll view's ID and set as the payroll
        /// source's ViewId, so the source reads exactly that view. It is new on each run.
        /// </summary>
        static readonly Guid PayrollView = Guid.NewGuid();
        /// <summary>
        /// A directory-server data folder that is unique to this instance, removed recursively in
        /// Dispose.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "cvp-host-slapd-" + Guid.NewGuid().ToString("N"));
        readonly Process slapd;
        readonly RunningHost host;
        /// <summary>
        /// Farm assigns these three sources, which the host calls with its URL. Events reads their
        /// IDs, so it needs them to have been set by then.
        /// </summary>
        SPListAccessorProfile staff, payroll, rota;

        /// <summary>
        /// The directory server is started before the host is built, and Dispose undoes the two in
        /// the reverse order.
        /// </summary>
        public CVPHostTests()
        {
            // The directory entries are shared with the column-view permission tests; they are
            // what place one of the two users in the group.
            slapd = DeadAccountTests.StartSlapd(folder, "CONTOSO", ColumnViewPermissionTests.DirectoryEntries);
            host = new RunningHost(Farm);
        }

        public void Dispose()
        {
            host.Dispose();
            Environment.SetEnvironmentVariable("ELRIFEN_LDAP", null);
            // The test waits for the killed process to exit so that it no longer holds the folder
            // when the folder is deleted on the next line.
            slapd.Kill();
            slapd.WaitForExit();
            Directory.Delete(folder, true);
        }

        /// <summary>The list Staff with both rules, and the rollup's sources: Staff showing Salary, and Staff's Payroll view.</summary>
        string Farm(string url)
        {
            staff = CalendarRollupTests.ListSource("Staff", "Lists/Staff", url);
            // The template matches the Staff list's BaseTemplate attribute. The all-day column
            // name is blank because that list defines no all-day field, only Title, the two dates
            // and Salary.
            staff.ListBaseTemplate = 100;
            staff.IsAllDayColumnName = string.Empty;
            staff.ViewFields.Add("Salary");
            // A second source on the same list that reads the Payroll view, by both name and ID,
            // rather than extra columns. The view rule is aimed at this source.
            payroll = CalendarRollupTests.ListSource("Payroll", "Lists/Staff", url);
            payroll.ListBaseTemplate = 100;
            payroll.IsAllDayColumnName = string.Empty;
            payroll.ViewName = "Payroll";
            payroll.ViewId = PayrollView;
            // A source on the calendar list, which carries only the column rule, so the column
            // rule is also checked outside a custom list.
            rota = CalendarRollupTests.ListSource("Rota", "Lists/Rota", url);
            rota.ViewFields.Add("Salary");
            var profile = new CalendarProfile { AccessorProfiles = new List<CalendarAccessorProfileBase> { staff, payroll, rota } };
            string group = @"CONTOSO\payroll-staff";
            // The rule is escaped because it goes inside a single-quoted XML attribute; the same
            // rule text is placed on both lists.
            string columnRule = SecurityElement.Escape(ColumnViewPermissionTests.ColumnSetting(true, new[] { group }, new string[0]));
            // The group's row carries IsDomainGroup, and its login equals the one the rules name.
            // The items carry distinct salaries, which the test searches for by value. The Rota
            // list's Salary field is spliced in before the closing tag of the shared event fields.
            return @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <FeatureDefinitions><FeatureDefinition Id='1d27901a-6a24-42c2-a743-bc0cd187002c' Name='ColumnViewPermission' Scope='Site'><Properties><Property Key='Version' Value='4.6.913.0'/></Properties></FeatureDefinition></FeatureDefinitions>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='1d27901a-6a24-42c2-a743-bc0cd187002c' Version='4.6.913.0'/></Features>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='10' LoginName='CONTOSO\cid' Name='Cid' Sid='S-1-5-21-9-1010'/>
        <User ID='12' LoginName='CONTOSO\dee' Name='Dee' Sid='S-1-5-21-9-1012'/>
        <User ID='11' LoginName='CONTOSO\payroll-staff' Name='Payroll Staff' IsDomainGroup='TRUE' Sid='S-1-5-21-9-2001'/>
      </Users>
      <Web Id='" + CalendarRollupTests.WebId + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC' Time24='TRUE'>
        <RoleAssignments><RoleAssignment Principal='10'><Binding RoleDefinition='1073741826'/></RoleAssignment><RoleAssignment Principal='12'><Binding RoleDefinition='1073741826'/></RoleAssignment></RoleAssignments>
        <List Id='" + Guid.NewGuid() + @"' Title='Staff' Url='Lists/Staff' BaseTemplate='100' BaseType='0' NextId='2'>
          <Properties>
            <Property Key='RentaNor_SharePoint_Together_Permission_' Value='" + columnRule + @"'/>
            <Property Key='RentaNor_SharePoint_Together_View_Permission_' Value='" + SecurityElement.Escape(ColumnViewPermissionTests.ViewSetting(true, "Visible",
                ColumnViewPermissionTests.ViewPart(new[] { group }, new string[0], false, false, "Payroll=Invisible"))) + @"'/>
          </Properties>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='EventDate' StaticName='EventDate' DisplayName='Start Time' Type='DateTime'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='EndDate' StaticName='EndDate' DisplayName='End Time' Type='DateTime'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Salary' StaticName='Salary' DisplayName='Salary' Type='Number'/>
          </Fields>
          <Views>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='AllItems.aspx' DefaultView='TRUE'><ViewFields><FieldRef Name='Title'/></ViewFields></View>
            <View ID='" + PayrollView + @"' DisplayName='Payroll' Url='Payroll.aspx'><ViewFields><FieldRef Name='Title'/></ViewFields></View>
          </Views>
          <Items><Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Pay review</Value><Value Name='EventDate'>2027-02-10T09:00:00Z</Value><Value Name='EndDate'>2027-02-10T10:00:00Z</Value><Value Name='Salary'>4321</Value></Item></Items>
        </List>
        <List Id='" + Guid.NewGuid() + @"' Title='Rota' Url='Lists/Rota' BaseTemplate='106' BaseType='0' NextId='2'>
          <Properties><Property Key='RentaNor_SharePoint_Together_Permission_' Value='" + columnRule + @"'/></Properties>
          " + CalendarRollupTests.EventFields.Replace("</Fields>", "<Field ID='" + Guid.NewGuid() + @"' Name='Salary' StaticName='Salary' DisplayName='Salary' Type='Number'/></Fields>") + @"
          <Items><Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='ContentTypeId'>0x0102</Value><Value Name='Title'>Night shift</Value><Value Name='EventDate'>2027-02-11T09:00:00Z</Value><Value Name='EndDate'>2027-02-11T10:00:00Z</Value><Value Name='Salary'>5555</Value></Item></Items>
        </List>
        <File Name='Rollup.aspx' UniqueId='" + Guid.NewGuid() + @"'><WebPart ID='g_rollup' Type='ElriFen.Calendar.CalendarWebPart, ElriFen'>
          <Property Name='ProfileInfo'>" + SecurityElement.Escape(ElriFen.Common.Xml.XmlSerializerT<CalendarProfile>.Serialize(profile)) + @"</Property></WebPart></File>
      </Web>
    </Site>
  </WebApplication>
</Farm>";
        }

        /// <summary>The events of both sources on the month's print page, as the user (Basic header, user name only) gets them.</summary>
        string Events(string user)
        {
            // The three source IDs go comma-separated in the accessors parameter of the month
            // print page.
            var request = (HttpWebRequest)WebRequest.Create(host.Url + "_layouts/15/ElriFen.Calendar/PrintDialog.aspx?crollupId=g_rollup&crollupUrl=/Rollup.aspx" +
                "&viewType=Month&date=2027-02-12&accessors=" + staff.ID + "," + payroll.ID + "," + rota.ID);
            request.Timeout = 120000;
            // Only the user name changes between calls; the password part is always the same.
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":any"));
            // If the page has no defaultEvents element, the empty group value becomes an empty
            // string. The assertions then fail instead of the call throwing.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return WebUtility.HtmlDecode(Regex.Match(reader.ReadToEnd(), "class=\"defaultEvents\" data=\"([^\"]*)\"").Groups[1].Value);
        }

        [Fact]
        public void RulesNamingADirectoryGroupHideTheColumnAndTheViewFromItsMemberOnly()
        {
            string cid = Events(@"CONTOSO\cid"), dee = Events(@"CONTOSO\dee");

            // The group's member still receives the Staff source's events, but with Salary
            // blanked, and the value itself appears nowhere.
            Assert.Contains("\"CalendarAccessorId\":\"" + staff.ID + "\"", cid);
            Assert.Contains("\"Salary\":\"\"", cid);
            Assert.DoesNotContain("\"4321\"", cid);
            // The calendar list's event shows while its salary stays hidden, so the column rule
            // also applies to that source.
            Assert.Contains("Night shift", cid);
            Assert.DoesNotContain("\"5555\"", cid);
            // The Payroll source is left out entirely, because its view is hidden from the member.
            Assert.DoesNotContain(payroll.ID.ToString(), cid);

            // The user outside the group sees both salaries and the Payroll source's events.
            Assert.Contains("\"Salary\":\"4321\"", dee);
            Assert.Contains("\"Salary\":\"5555\"", dee);
            Assert.Contains("\"CalendarAccessorId\":\"" + payroll.ID + "\"", dee);
        }
    }
}
