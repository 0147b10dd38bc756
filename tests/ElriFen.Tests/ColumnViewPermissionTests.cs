/*
 * Builds a one-site SharePoint farm from an XML file with a Staff list holding a single item,
 * starts a directory server for CONTOSO, and stores column and view permission settings as XML
 * strings on the list's root folder. Each test writes its setting, then builds a fresh provider or
 * adapter from PermissionFactory or ColumnAPIV2Adapter and asserts what it reports for chosen
 * users, forms and views. Users reach a part by login, by the SharePoint group Payroll, by the
 * directory group payroll-staff, or through a person column of the item. Dispose removes the farm
 * file, the directory server and its folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.CoreModule;
using GarriRex.ColumnViewPermission.API.ViewPermissionModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>Column View Permission (002's PermissionFactory, 001's engine) on a list of a farm the test writes: the
    /// list's stored settings hide and lock columns and views for the users of a part, and leave everyone else alone.</summary>
    public class ColumnViewPermissionTests : IDisposable
    {
        /// <summary>
        /// Root folder property under which StoreSetting writes the column setting XML.
        /// </summary>
        private const string SettingKey = "RentaNor_SharePoint_Together_Permission_";
        /// <summary>
        /// Written into the site's Features element of the farm XML with version 4.6.0.0.
        /// </summary>
        private const string CvpFeature = "1D27901A-6A24-42c2-A743-BC0CD187002C";
        /// <summary>
        /// Each test instance gets its own farm file and directory folder, so instances never share
        /// state on disk.
        /// </summary>
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "cvp-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly string directoryFolder = Path.Combine(Path.GetTempPath(), "cvp-slapd-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Handle of the directory server process, killed in Dispose.
        /// </summary>
        private readonly System.Diagnostics.Process slapd;
        private readonly SPSite site;
        private readonly SPWeb web;

        public ColumnViewPermissionTests()
        {
            // Set before the farm is opened, so the setup folder found by SetupPath is in place
            // for SPFarm.Open and for every provider the tests create.
            Environment.SetEnvironmentVariable("SHAREPOINT_SETUP_PATH", SetupPath());
            // Principals used by the tests: the SharePoint group Payroll (ID 9) has only user 7
            // (ann) as member, user 11 is a domain group whose Sid matches the directory's
            // payroll-staff, and user 13's Name is written as an XML entity so it reads back as
            // "Eve & Lou". The one item's Owner value "8;#Bob" is in the id;#name form and points
            // at user 8, and NextId is 2 because item 1 already exists.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='" + CvpFeature + @"' Version='4.6.0.0'/></Features>
      <Users>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
        <User ID='10' LoginName='CONTOSO\cid' Name='Cid' Sid='S-1-5-21-9-1010'/>
        <User ID='12' LoginName='CONTOSO\dee' Name='Dee' Sid='S-1-5-21-9-1012'/>
        <User ID='13' LoginName='CONTOSO\eve' Name='Eve &amp; Lou'/>
        <User ID='11' LoginName='CONTOSO\payroll-staff' Name='Payroll Staff' IsDomainGroup='TRUE' Sid='S-1-5-21-9-2001'/>
      </Users>
      <Groups><Group ID='9' Name='Payroll' Owner='7'><Member ID='7'/></Group></Groups>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + Guid.NewGuid() + @"' Title='Staff' Url='Lists/Staff' BaseTemplate='100' BaseType='0' NextId='2'>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Salary' StaticName='Salary' DisplayName='Salary' Type='Number'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Grade' StaticName='Grade' DisplayName='Grade' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Owner' StaticName='Owner' DisplayName='Owner' Type='User'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Site' StaticName='Site' DisplayName='Site' Type='URL'/>
          </Fields>
          <Views>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='Lists/Staff/AllItems.aspx' DefaultView='TRUE'/>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='Payroll' Url='Lists/Staff/Payroll.aspx'/>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='Archive' Url='Lists/Staff/Archive.aspx'/>
          </Views>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Dana</Value><Value Name='Salary'>100</Value><Value Name='Grade'>B</Value><Value Name='Owner'>8;#Bob</Value></Item>
          </Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            // The directory of CONTOSO on a slapd of the test's: Cid is in the domain group Payroll Staff, Dee in none.
            slapd = DeadAccountTests.StartSlapd(directoryFolder, "CONTOSO", DirectoryEntries);
            // The farm is opened only after both the XML file and the directory are ready, and the
            // site and web are opened from its URL.
            SPFarm.Open(farmPath);
            site = new SPSite("http://sp.test/");
            web = site.OpenWeb();
        }

        /// <summary>
        /// Runs once after each test and undoes what the constructor set up.
        /// </summary>
        public void Dispose()
        {
            web.Dispose();
            site.Dispose();
            // Clears ELRIFEN_LDAP, which the adapter test reads and overrides, so no directory
            // address is left in the process environment.
            File.Delete(farmPath);
            Environment.SetEnvironmentVariable("ELRIFEN_LDAP", null);
            // Waits for the process to exit before deleting its folder, so the folder is no longer
            // in use when it is removed recursively.
            slapd.Kill();
            slapd.WaitForExit();
            Directory.Delete(directoryFolder, true);
        }

        /// <summary>CONTOSO's users Cid and Dee and the group payroll-staff (Cid its member), with the SIDs the site gives them.</summary>
        internal const string DirectoryEntries =
            "dn: cn=cid,dc=contoso,dc=test\nobjectClass: user\ncn: cid\nsn: cid\nsAMAccountName: cid\nobjectSid: S-1-5-21-9-1010\n\n" +
            "dn: cn=dee,dc=contoso,dc=test\nobjectClass: user\ncn: dee\nsn: dee\nsAMAccountName: dee\nobjectSid: S-1-5-21-9-1012\n\n" +
            "dn: cn=payroll-staff,dc=contoso,dc=test\nobjectClass: group\ncn: payroll-staff\nsAMAccountName: payroll-staff\nobjectSid: S-1-5-21-9-2001\n" +
            "member: cn=cid,dc=contoso,dc=test\n\n";

        /// <summary>The repository's SharePoint setup folder (sites/hive), where 002's Spring configuration ships.</summary>
        private static string SetupPath()
        {
            // Walks up from the test binaries' folder to the first ancestor that holds
            // ElriFen.sln. If no ancestor holds it, Parent eventually returns null and the loop
            // throws a NullReferenceException.
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "ElriFen.sln")))
                folder = folder.Parent;
            return Path.Combine(folder.FullName, "sites", "hive");
        }

        /// <summary>
        /// Looked up again on every access, so each use sees the list as it was last stored.
        /// </summary>
        private SPList Staff => web.Lists["Staff"];
        private SPUser User(string login) => web.SiteUsers[login];
        /// <summary>
        /// Reads the list's items afresh; Single throws if the list holds other than one item. The
        /// tests reassign dana from it after Update so they check the stored values.
        /// </summary>
        private SPListItem Dana => Staff.Items.Cast<SPListItem>().Single();

        /// <summary>
        /// Builds the people block shared by the column and view settings: every principal becomes
        /// a string element, and any userFields name columns of the item whose people also belong
        /// to the part. Values are concatenated without escaping.
        /// </summary>
        private static string People(string[] principals, params string[] userFields) =>
            "<Peoples>" + string.Concat(principals.Select(p => "<string>" + p + "</string>")) + "</Peoples>" +
            "<UserFieldRecipientSetting><IsLookupedFields>false</IsLookupedFields><UserFields>" + string.Concat(userFields.Select(f => "<string>" + f + "</string>")) + "</UserFields></UserFieldRecipientSetting>" +
            "<AllowAnonymous>false</AllowAnonymous><ExternalListUserFields/>";

        /// <summary>
        /// One FieldPermissionSetting per name, all with the same level, for example Fields("Read",
        /// "Grade") yields a single Grade entry at level Read.
        /// </summary>
        private static string Fields(string level, params string[] names) =>
            string.Concat(names.Select(n => "<FieldPermissionSetting><FieldName>" + n + "</FieldName><FieldPermissionLevel>" + level + "</FieldPermissionLevel></FieldPermissionSetting>"));

        /// <summary>A part for the included principals, less the excluded ones: Salary hidden on every form, Grade read-only.</summary>
        private void StoreSetting(bool enabled, string[] include, string[] exclude, string exemptUser = "None", string[] includeUserFields = null, string condition = null)
        {
            SPList list = Staff;
            // Replaces any earlier setting under the same key; Update on the root folder stores
            // the property so a provider built afterwards reads it.
            list.RootFolder.Properties[SettingKey] = ColumnSetting(enabled, include, exclude, exemptUser, includeUserFields, condition);
            list.RootFolder.Update();
        }

        /// <summary>
        /// Static, so a setting string can be built without a test instance or a farm. The part is
        /// always enabled; only the whole configuration follows the enabled argument.
        /// </summary>
        internal static string ColumnSetting(bool enabled, string[] include, string[] exclude, string exemptUser = "None", string[] includeUserFields = null, string condition = null)
        {
            // EnableCondition is true exactly when a condition is given, and the condition text is
            // escaped with SecurityElement.Escape, so "[Salary] > 50" is stored as "[Salary] &gt;
            // 50" and stays valid XML.
            return "<ColumnPermissionConf><Id>" + Guid.NewGuid() + "</Id><Enabled>" + (enabled ? "true" : "false") + "</Enabled>" +
                "<ExemptUser>" + exemptUser + "</ExemptUser><PermissionParts><ColumnPermissionConfPart><Id>" + Guid.NewGuid() + "</Id><Enabled>true</Enabled>" +
                "<IncludePeoples>" + People(include, includeUserFields ?? new string[0]) + "<SelectAllPeople>false</SelectAllPeople></IncludePeoples>" +
                "<ExcludePeoples>" + People(exclude) + "</ExcludePeoples>" +
                "<PermissionGrants><ColumnPermissionGrantPart><EnableCondition>" + (condition != null ? "true" : "false") + "</EnableCondition><IsBasicCondition>false</IsBasicCondition>" +
                (condition != null ? "<ConditionText>" + System.Security.SecurityElement.Escape(condition) + "</ConditionText>" : "") + "<FormPermission>" +
                "<DisplayFormFieldPermissionSettings>" + Fields("Invisible", "Salary") + "</DisplayFormFieldPermissionSettings>" +
                "<NewFormFieldPermissionSettings>" + Fields("Invisible", "Salary") + "</NewFormFieldPermissionSettings>" +
                "<EditFormFieldPermissionSettings>" + Fields("Invisible", "Salary") + Fields("Read", "Grade") + "</EditFormFieldPermissionSettings>" +
                "</FormPermission></ColumnPermissionGrantPart></PermissionGrants></ColumnPermissionConfPart></PermissionParts></ColumnPermissionConf>";
        }

        /// <summary>
        /// A new factory and provider on each call; each test builds its provider after storing the
        /// setting it checks.
        /// </summary>
        private IColumnPermissionProvider Provider() => new PermissionFactory().CreateColumnPermission(Staff);

        [Fact]
        public void PartHidesAndLocksColumnsForItsGroupsMembers()
        {
            // Only the SharePoint group Payroll is included, and its one member is ann.
            StoreSetting(true, new[] { "Payroll" }, new string[0]);
            IColumnPermissionProvider provider = Provider();
            SPListItem dana = Dana;
            SPField salary = dana.Fields["Salary"], grade = dana.Fields["Grade"], title = dana.Fields["Title"];
            SPUser ann = User(@"CONTOSO\ann");

            // Salary is Invisible on the display, new and edit forms, so it is hidden for ann in
            // all three modes.
            Assert.True(provider.DoesItemFieldHiddenForUser(dana, salary, ann, SPControlMode.Display));
            Assert.True(provider.DoesItemFieldHiddenForUser(dana, salary, ann, SPControlMode.Edit));
            Assert.True(provider.DoesItemFieldHiddenForUser(dana, salary, ann, SPControlMode.New));
            // Grade is only Read on the edit form, so it is locked rather than hidden.
            Assert.False(provider.DoesItemFieldHiddenForUser(dana, grade, ann, SPControlMode.Edit));
            Assert.True(provider.DoesItemFieldReadOnlyForUser(dana, grade, ann));
            Assert.False(provider.DoesItemFieldReadOnlyForUser(dana, title, ann));

            // Salary's three hidden modes are combined as flags into one entry, Grade gets
            // ReadOnly, and Title, which no setting names, gets no entry at all.
            ItemFieldsPermission all = provider.GetAllItemFieldsPermission(dana, ann);
            Assert.Equal(FieldPermissionType.Hidden_New | FieldPermissionType.Hidden_Edit | FieldPermissionType.Hidden_Display,
                all.FieldPermissions.Single(p => p.FieldId == salary.Id).Type);
            Assert.Equal(FieldPermissionType.ReadOnly, all.FieldPermissions.Single(p => p.FieldId == grade.Id).Type);
            Assert.DoesNotContain(all.FieldPermissions, p => p.FieldId == title.Id);

            // The list-wide status has no item, and still reports Grade as ReadOnly for a member
            // of the part.
            ListFieldsMayBeStatus mayBe = Provider().GetListFieldsMayBeStatus(ann);
            Assert.Equal(FieldPermissionType.ReadOnly, mayBe.FieldMayBeStatuses.Single(s => s.FieldId == grade.Id).Type);
        }

        [Fact]
        public void UsersOutsideThePartKeepEveryColumn()
        {
            StoreSetting(true, new[] { "Payroll" }, new string[0]);
            IColumnPermissionProvider provider = Provider();
            SPListItem dana = Dana;
            SPUser bob = User(@"CONTOSO\bob");

            Assert.False(provider.DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], bob, SPControlMode.Display));
            Assert.False(provider.DoesItemFieldReadOnlyForUser(dana, dana.Fields["Grade"], bob));
            Assert.Empty(provider.GetAllItemFieldsPermission(dana, bob).FieldPermissions);
        }

        [Fact]
        public void NamedUsersAreIncludedAndExclusionWins()
        {
            // bob is included by login and ann through Payroll, but ann is also excluded.
            StoreSetting(true, new[] { @"CONTOSO\bob", "Payroll" }, new[] { @"CONTOSO\ann" });
            IColumnPermissionProvider provider = Provider();
            SPListItem dana = Dana;
            SPField salary = dana.Fields["Salary"];

            Assert.True(provider.DoesItemFieldHiddenForUser(dana, salary, User(@"CONTOSO\bob"), SPControlMode.Edit));
            // Exclusion outweighs ann's inclusion through Payroll, and cid, who is neither
            // included nor excluded, is unaffected as well.
            Assert.False(provider.DoesItemFieldHiddenForUser(dana, salary, User(@"CONTOSO\ann"), SPControlMode.Edit));
            Assert.False(provider.DoesItemFieldHiddenForUser(dana, salary, User(@"CONTOSO\cid"), SPControlMode.Edit));
        }

        [Fact]
        public void DisabledSettingOrNoSettingAllowsEverything()
        {
            SPListItem dana = Dana;
            SPUser ann = User(@"CONTOSO\ann");
            // Before any setting is stored the root folder has no value under the key, and nothing
            // is hidden.
            Assert.False(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], ann, SPControlMode.Display));

            // A stored but disabled setting behaves like no setting: no hidden field and an empty
            // permission list.
            StoreSetting(false, new[] { "Payroll" }, new string[0]);
            Assert.False(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], ann, SPControlMode.Display));
            Assert.Empty(Provider().GetAllItemFieldsPermission(dana, ann).FieldPermissions);
        }

        [Fact]
        public void SiteAdministratorsAreExemptWhenTheSettingSaysSo()
        {
            // The exempt user value SiteAdministrator leaves the Payroll member ann hidden as
            // before.
            StoreSetting(true, new[] { "Payroll" }, new string[0], "SiteAdministrator");
            SPListItem dana = Dana;
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], User(@"CONTOSO\ann"), SPControlMode.Display));
            // The SHAREPOINT\system account is not in the farm XML's user list but is looked up
            // from SiteUsers, and the setting does not hide Salary from it.
            SPUser system = web.SiteUsers[@"SHAREPOINT\system"];
            Assert.False(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], system, SPControlMode.Display));
        }
    
        [Fact]
        public void DomainGroupMembersAreMatchedThroughTheDirectory()
        {
            // The included principal is the domain group, whose membership only the directory
            // holds: cid is a member there, dee is not.
            StoreSetting(true, new[] { @"CONTOSO\payroll-staff" }, new string[0]);
            SPListItem dana = Dana;
            SPField salary = dana.Fields["Salary"];
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, salary, User(@"CONTOSO\cid"), SPControlMode.Display));
            Assert.False(Provider().DoesItemFieldHiddenForUser(dana, salary, User(@"CONTOSO\dee"), SPControlMode.Display));
        }
    
        /// <summary>
        /// Root folder property under which StoreViewSetting writes the view setting XML.
        /// </summary>
        private const string ViewSettingKey = "RentaNor_SharePoint_Together_View_Permission_";

        /// <summary>A view part: its people (with exclusions when any are given), view levels by title, and whether it stops view creation.</summary>
        internal static string ViewPart(string[] include, string[] exclude, bool allPeople, bool disableCreateView, params string[] viewLevels) =>
            "<ViewPermissionConfPart><Id>" + Guid.NewGuid() + "</Id><Name>part</Name><Enabled>true</Enabled>" +
            "<IncludePeoples>" + People(include) + "<SelectAllPeople>" + (allPeople ? "true" : "false") + "</SelectAllPeople></IncludePeoples>" +
            "<EnableExcludePeople>" + (exclude.Length > 0 ? "true" : "false") + "</EnableExcludePeople>" +
            "<ExcludePeoples>" + People(exclude) + "<SelectAllPeople>false</SelectAllPeople></ExcludePeoples>" +
            "<PermissionGrant><DisableCreateView>" + (disableCreateView ? "true" : "false") + "</DisableCreateView><Views>" +
            string.Concat(viewLevels.Select(v => v.Split('=')).Select(v => "<View><ViewId>" + Guid.Empty + "</ViewId><ViewName>" + v[0] + "</ViewName><PermissionLevel>" + v[1] + "</PermissionLevel></View>")) +
            "</Views></PermissionGrant></ViewPermissionConfPart>";

        private void StoreViewSetting(bool enabled, string defaultType, params string[] parts)
        {
            SPList list = Staff;
            list.RootFolder.Properties[ViewSettingKey] = ViewSetting(enabled, defaultType, parts);
            list.RootFolder.Update();
        }

        /// <summary>
        /// DefaultViewPermissionType sets the level of views a part does not name, as the tests
        /// with Visible and Invisible defaults show.
        /// </summary>
        internal static string ViewSetting(bool enabled, string defaultType, params string[] parts)
        {
            return "<ViewPermissionConf><Id>" + Guid.NewGuid() + "</Id><Enabled>" + (enabled ? "true" : "false") + "</Enabled>" +
                "<DefaultViewPermissionType>" + defaultType + "</DefaultViewPermissionType><PermissionParts>" + string.Concat(parts) + "</PermissionParts></ViewPermissionConf>";
        }

        /// <summary>
        /// A new provider on each call, like Provider for columns.
        /// </summary>
        private IViewPermissionProvider ViewProvider() => new PermissionFactory().CreateViewPermission(Staff);

        private SPView View(string title) => Staff.Views[title];

        [Fact]
        public void ViewPartHidesAndLocksViewsForItsPeopleOnly()
        {
            // Each view level is split on '=', so "Archive=Read" gives title Archive and level
            // Read; a string without '=' would throw on v[1]. ViewId is always Guid.Empty, so
            // views are found by title.
            StoreViewSetting(true, "Visible", ViewPart(new[] { @"CONTOSO\bob" }, new string[0], false, true, "Payroll=Invisible", "Archive=Read"));
            IViewPermissionProvider provider = ViewProvider();
            SPUser bob = User(@"CONTOSO\bob"), ann = User(@"CONTOSO\ann");

            Assert.True(provider.DoesViewHiddenForUser(View("Payroll"), bob));
            Assert.False(provider.DoesViewHiddenForUser(View("Archive"), bob));
            Assert.True(provider.DoesViewReadonlyForUser(View("Archive"), bob));
            Assert.False(provider.DoesViewHiddenForUser(View("All Items"), bob));
            // DisableCreateView is true in bob's part, so bob cannot create views while ann,
            // outside the part, still can.
            Assert.False(provider.DoesUserCanCreateView(bob));

            Assert.False(provider.DoesViewHiddenForUser(View("Payroll"), ann));
            Assert.False(provider.DoesViewReadonlyForUser(View("Archive"), ann));
            Assert.True(provider.DoesUserCanCreateView(ann));

            // One entry per view of the list: Payroll Hidden, Archive Readonly, and All Items,
            // which the part doesn't name, Unknow under the Visible default.
            ViewsPermission bobs = provider.GetAllViewsPermission(bob);
            Assert.Equal(3, bobs.ViewPermissions.Count);
            Assert.Equal(ViewPermissionType.Hidden, bobs.ViewPermissions.Single(v => v.ViewTitle == "Payroll").Type);
            Assert.Equal(ViewPermissionType.Readonly, bobs.ViewPermissions.Single(v => v.ViewTitle == "Archive").Type);
            Assert.Equal(ViewPermissionType.Unknow, bobs.ViewPermissions.Single(v => v.ViewTitle == "All Items").Type);
        }

        [Fact]
        public void WithAnInvisibleDefaultOnlyGrantedViewsShow()
        {
            // The default is Invisible, so every view not granted to a user is hidden, including
            // for users outside every part.
            StoreViewSetting(true, "Invisible", ViewPart(new[] { "Payroll" }, new string[0], false, false, "Payroll=ReadAndWrite", "Archive=Read"));
            IViewPermissionProvider provider = ViewProvider();
            SPUser ann = User(@"CONTOSO\ann"), bob = User(@"CONTOSO\bob");

            // Results come back in the order the views were passed: Payroll granted ReadAndWrite
            // gives Unknow, Archive Read gives Readonly, and All Items, not granted, falls to
            // Hidden.
            ViewsPermission anns = provider.GetSpecificViewsPermission(ann, new List<SPView> { View("Payroll"), View("Archive"), View("All Items") });
            Assert.Equal(new[] { ViewPermissionType.Unknow, ViewPermissionType.Readonly, ViewPermissionType.Hidden }, anns.ViewPermissions.Select(v => v.Type).ToArray());
            Assert.True(provider.DoesViewHiddenForUser(View("Payroll"), bob));
            Assert.True(provider.DoesViewHiddenForUser(View("All Items"), bob));
            // bob is in no part, so the Invisible default hides every view from him, yet with
            // DisableCreateView false he may still create views.
            Assert.True(provider.DoesUserCanCreateView(bob));
        }

        [Fact]
        public void ExcludedPeopleAndDisabledSettingsKeepTheirViews()
        {
            // allPeople is true with Payroll excluded: bob is in the part and loses Archive, while
            // ann is excluded through Payroll and keeps it.
            StoreViewSetting(true, "Visible", ViewPart(new string[0], new[] { "Payroll" }, true, false, "Archive=Invisible"));
            Assert.True(ViewProvider().DoesViewHiddenForUser(View("Archive"), User(@"CONTOSO\bob")));
            Assert.False(ViewProvider().DoesViewHiddenForUser(View("Archive"), User(@"CONTOSO\ann")));

            // Disabled, even an Invisible default with a part for all people that blocks view
            // creation hides nothing and allows creating views.
            StoreViewSetting(false, "Invisible", ViewPart(new string[0], new string[0], true, true, "Archive=Invisible"));
            Assert.False(ViewProvider().DoesViewHiddenForUser(View("Archive"), User(@"CONTOSO\bob")));
            Assert.False(ViewProvider().DoesViewHiddenForUser(View("All Items"), User(@"CONTOSO\bob")));
            Assert.True(ViewProvider().DoesUserCanCreateView(User(@"CONTOSO\bob")));
        }
    
        [Fact]
        public void ListManagementsAdapterReadsTheSameFlags()
        {
            StoreSetting(true, new[] { "Payroll" }, new string[0]);
            // The adapter is built straight from the list and the assertions read its answers
            // against the provider's: a hidden field cannot be accessed and a read-only field can
            // be accessed but not edited.
            var adapter = new ElriFen.ListManagement.Core.Compatibility.Permission.CvpAPIV2.ColumnAPIV2Adapter(Staff);
            SPListItem dana = Dana;
            SPUser ann = User(@"CONTOSO\ann"), bob = User(@"CONTOSO\bob");

            Assert.False(adapter.CanUserAccessField(dana, dana.Fields["Salary"], ann, SPControlMode.Display));
            Assert.False(adapter.CanUserAccessField(dana, dana.Fields["Salary"], ann, SPControlMode.New));
            // Grade is readable on the edit form for ann but not editable, while bob, outside the
            // part, can access and edit everything.
            Assert.True(adapter.CanUserAccessField(dana, dana.Fields["Grade"], ann, SPControlMode.Edit));
            Assert.False(adapter.CanUserEditField(dana, dana.Fields["Grade"], ann));
            Assert.True(adapter.CanUserEditField(dana, dana.Fields["Title"], ann));
            Assert.True(adapter.CanUserEditField(dana, dana.Fields["Grade"], bob));
            Assert.True(adapter.CanUserAccessField(dana, dana.Fields["Salary"], bob, SPControlMode.Display));
        }

        [Fact]
        public void TheAdapterChecksAgainAfterTheDirectoryWasOutOfReach()
        {
            StoreSetting(true, new[] { @"CONTOSO\payroll-staff" }, new string[0]);
            var adapter = new ElriFen.ListManagement.Core.Compatibility.Permission.CvpAPIV2.ColumnAPIV2Adapter(Staff);
            SPListItem dana = Dana;
            SPUser cid = User(@"CONTOSO\cid");
            // Keeps the current directory address so it can be put back after the override.
            string directory = Environment.GetEnvironmentVariable("ELRIFEN_LDAP");

            Environment.SetEnvironmentVariable("ELRIFEN_LDAP", "CONTOSO=127.0.0.1:1/dc=contoso,dc=test");
            Assert.False(adapter.CanUserEditField(dana, dana.Fields["Title"], cid));
            Environment.SetEnvironmentVariable("ELRIFEN_LDAP", directory);
            // With the address restored the adapter answers from the directory again: the
            // assertions show it does not keep the refusal it gave while the override was in
            // place.
            Assert.False(adapter.CanUserAccessField(dana, dana.Fields["Salary"], cid, SPControlMode.Display));
            Assert.False(adapter.CanUserEditField(dana, dana.Fields["Grade"], cid));
            Assert.True(adapter.CanUserEditField(dana, dana.Fields["Title"], cid));
        }
    
        [Fact]
        public void PeopleNamedInTheItemsPersonColumnAreIncluded()
        {
            // No principals are named; people reach the part only through the item's Owner column,
            // which holds bob.
            StoreSetting(true, new string[0], new string[0], includeUserFields: new[] { "Owner" });
            SPListItem dana = Dana;
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], User(@"CONTOSO\bob"), SPControlMode.Display));
            Assert.False(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], User(@"CONTOSO\cid"), SPControlMode.Display));
        }
    
        [Fact]
        public void PeopleInTheThirdOfThreePersonColumnsAreIncluded()
        {
            // Title and Grade are text columns holding "Dana" and "B"; the part still reaches bob
            // through Owner, the third column listed.
            StoreSetting(true, new string[0], new string[0], includeUserFields: new[] { "Title", "Grade", "Owner" });
            SPListItem dana = Dana;
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], User(@"CONTOSO\bob"), SPControlMode.Display));
        }

        [Fact]
        public void APersonColumnMatchesANameWithAnAmpersand()
        {
            StoreSetting(true, new string[0], new string[0], includeUserFields: new[] { "Owner" });
            SPListItem dana = Dana;
            // Sets the person column to user 13 in the id;#name form, with a display name holding
            // an ampersand.
            dana["Owner"] = "13;#Eve & Lou";
            dana.Update();
            // Re-reads the item so the provider sees the stored value, not the in-memory one.
            dana = Dana;
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], User(@"CONTOSO\eve"), SPControlMode.Display));
        }

        [Fact]
        public void ANameThatIsNoLongerOnTheSiteLeavesThePartInForce()
        {
            // "Former Staff" matches no principal of the site, yet the part still applies to ann
            // through Payroll and excludes nobody.
            StoreSetting(true, new[] { "Former Staff", "Payroll" }, new[] { "Former Staff" });
            SPListItem dana = Dana;
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], User(@"CONTOSO\ann"), SPControlMode.Display));
        }

        [Fact]
        public void ConditionalGrantsApplyToTheItemsThatMeetThem()
        {
            // The condition holds for the item as created, with Salary 100 being greater than 50,
            // so both Salary and Grade are restricted for ann.
            StoreSetting(true, new[] { "Payroll" }, new string[0], condition: "[Salary] > 50");
            SPUser ann = User(@"CONTOSO\ann");
            SPListItem dana = Dana;
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], ann, SPControlMode.Display));
            Assert.True(Provider().DoesItemFieldReadOnlyForUser(dana, dana.Fields["Grade"], ann));

            // With Salary at 20 the condition fails and the grant no longer applies to this item
            // on the display form or as read-only.
            dana["Salary"] = 20;
            dana.Update();
            dana = Dana;
            Assert.False(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], ann, SPControlMode.Display));
            Assert.False(Provider().DoesItemFieldReadOnlyForUser(dana, dana.Fields["Grade"], ann));
            // On the new form the grant still hides Salary even though the item's Salary no longer
            // meets the condition.
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], ann, SPControlMode.New));

            // A condition that cannot be completed, missing its right-hand side, leaves the grant
            // out, so Salary is no longer hidden.
            StoreSetting(true, new[] { "Payroll" }, new string[0], condition: "[Salary] >");
            Assert.False(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], ann, SPControlMode.Display));
        }

        [Fact]
        public void AConditionOnAnEmptyHyperlinkColumnIsWorkedOut()
        {
            // The item's Site hyperlink column has no value, and the assertion shows that an empty
            // hyperlink compares equal to the empty string, so the grant applies.
            StoreSetting(true, new[] { "Payroll" }, new string[0], condition: "[Site] == \"\"");
            SPListItem dana = Dana;
            Assert.True(Provider().DoesItemFieldHiddenForUser(dana, dana.Fields["Salary"], User(@"CONTOSO\ann"), SPControlMode.Display));
        }
    }
}
