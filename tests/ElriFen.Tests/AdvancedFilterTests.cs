/*
 * Exercises the filter's business logic directly on a farm file of five projects. The constructor
 * writes and opens the farm. Save stores a FilterSetting for a login through SettingHelper.
 * FilteredView loads the view's query XML, lets FilterSystem add that user's conditions to it,
 * runs the query and returns the item titles in ID order. Each test saves one or more settings and
 * compares the titles it gets back, so every expected list follows from the items' Status and
 * Budget values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ElriFen.ListManagement.AdvancedFilter.BL;
using ElriFen.ListManagement.AdvancedFilter.Model;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>021 Advanced Filter on a farm that the test writes: a list of projects whose view leaves out one of
    /// them. The user's filter is saved in the list's root folder as the filter panel saves it, and turned into CAML
    /// on the view's query as the filter control does when the list view web part binds its data.</summary>
    public class AdvancedFilterTests : IDisposable
    {
        /// <summary>
        /// Static, so these ids are the same for every test in a run, while each test still writes
        /// its own file.
        /// </summary>
        private static readonly Guid ListId = Guid.NewGuid();
        private static readonly Guid ViewId = Guid.NewGuid();
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "lm-filter-farm-" + Guid.NewGuid().ToString("N") + ".xml");

        public AdvancedFilterTests()
        {
            // The items are Alpha (Active, 100), Beta (Active, 500), Gamma (Closed, 700), Delta
            // (Active, 900) and Archive (Active, 950). The view drops Archive by its title and
            // orders by ID, and NextId 6 follows the last item.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/><User ID='8' LoginName='CONTOSO\bob' Name='Bob'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + ListId + @"' Title='Projects' Url='Lists/Projects' BaseTemplate='100' BaseType='0' NextId='6'>
          <Fields>
            <Field ID='{1d22ea11-1e32-424e-89ab-9fedbadb6ce1}' Name='ID' StaticName='ID' DisplayName='ID' Type='Counter' ReadOnly='TRUE'/>
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Status' StaticName='Status' DisplayName='Status' Type='Choice'><CHOICES><CHOICE>Active</CHOICE><CHOICE>Closed</CHOICE></CHOICES></Field>
            <Field ID='" + Guid.NewGuid() + @"' Name='Budget' StaticName='Budget' DisplayName='Budget' Type='Number'/>
          </Fields>
          <Views>
            <View ID='" + ViewId + @"' DisplayName='All Items' Url='Lists/Projects/AllItems.aspx' DefaultView='TRUE' Type='HTML'>
              <ViewFields><FieldRef Name='Title'/><FieldRef Name='Status'/><FieldRef Name='Budget'/></ViewFields>
              <Query><Where><Neq><FieldRef Name='Title'/><Value Type='Text'>Archive</Value></Neq></Where><OrderBy><FieldRef Name='ID'/></OrderBy></Query>
              <RowLimit Paged='TRUE'>30</RowLimit>
            </View>
          </Views>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder=''><Value Name='Title'>Alpha</Value><Value Name='Status'>Active</Value><Value Name='Budget'>100</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder=''><Value Name='Title'>Beta</Value><Value Name='Status'>Active</Value><Value Name='Budget'>500</Value></Item>
            <Item ID='3' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder=''><Value Name='Title'>Gamma</Value><Value Name='Status'>Closed</Value><Value Name='Budget'>700</Value></Item>
            <Item ID='4' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder=''><Value Name='Title'>Delta</Value><Value Name='Status'>Active</Value><Value Name='Budget'>900</Value></Item>
            <Item ID='5' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder=''><Value Name='Title'>Archive</Value><Value Name='Status'>Active</Value><Value Name='Budget'>950</Value></Item>
          </Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmPath);
        }

        public void Dispose()
        {
            File.Delete(farmPath);
        }

        /// <summary>
        /// Both test columns under their own names, Status at position 1 and Budget at position 2;
        /// only the match type varies between calls.
        /// </summary>
        private static FilterConfiguration Configuration(MatchTypes matchType)
        {
            return new FilterConfiguration
            {
                MatchType = matchType,
                Columns = new List<ColumnSetting>
                {
                    new ColumnSetting { InternalName = "Status", ColumnType = "Choice", CustomName = "Status", Position = 1 },
                    new ColumnSetting { InternalName = "Budget", ColumnType = "Number", CustomName = "Budget", Position = 2 },
                },
            };
        }

        /// <summary>
        /// params lets a caller pass no values, which gives an empty list, as the empty-filter test
        /// needs.
        /// </summary>
        private static Operand Operand(Operator op, params string[] values)
        {
            return new Operand { Operator = op, Values = values.ToList() };
        }

        /// <summary>The titles of the view's items once the user's saved filter is applied to the view's query (the
        /// data source command of its list view web part), read back from the farm file.</summary>
        private string[] FilteredView(string userLoginName)
        {
            // Reopened so that the query reads whatever Save wrote to the file.
            SPFarm.Open(farmPath);
            using (var site = new SPSite("http://sp.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                SPList list = web.Lists[ListId];
                var command = new XmlDocument();
                // The view's own query XML, loaded into a document so that FilterSystem can change
                // its Query element in place.
                command.LoadXml(new SPQuery(list.GetView(ViewId)).ViewXml);
                // The results below show that the view's Neq on Title still holds, so the user's
                // conditions are combined with it rather than replacing it.
                new FilterSystem(list, web.SiteUsers[userLoginName]).GenerateWhereNode(command.DocumentElement.SelectSingleNode("Query"));
                // A new query is built from the edited XML, and the view's OrderBy on ID fixes the
                // order of the titles.
                var query = new SPQuery { ViewXml = command.OuterXml };
                return list.GetItems(query).Cast<SPListItem>().Select(i => i.Title).ToArray();
            }
        }

        /// <summary>
        /// Writes under the given login through the farm that is already open, replacing that
        /// login's earlier setting.
        /// </summary>
        private void Save(FilterSetting setting, string userLoginName)
        {
            using (var site = new SPSite("http://sp.test/"))
            using (SPWeb web = site.OpenWeb())
                SettingHelper.Save(web.Lists[ListId], setting, userLoginName);
        }

        [Fact]
        public void AFilterOnTwoColumnsNarrowsTheViewsItems()
        {
            var setting = new FilterSetting { Configuration = Configuration(MatchTypes.All) };
            setting.Values["Status"] = Operand(Operator.Equal, "Active");
            // Status Active and Budget over 200: Alpha fails on its 100 and Gamma on Closed, which
            // leaves Beta (500) and Delta (900).
            setting.Values["Budget"] = Operand(Operator.GreatThan, "200");
            Save(setting, @"CONTOSO\ann");

            // Active and over 200; Archive stays out by the view's own filter.
            Assert.Equal(new[] { "Beta", "Delta" }, FilteredView(@"CONTOSO\ann"));

            // Either condition ("match any"): closed, or under 200.
            setting.Configuration.MatchType = MatchTypes.Any;
            // Closed or under 200: Alpha passes on its 100 and Gamma on Closed, while Beta and
            // Delta pass neither condition.
            setting.Values["Status"] = Operand(Operator.Equal, "Closed");
            setting.Values["Budget"] = Operand(Operator.LessThan, "200");
            Save(setting, @"CONTOSO\ann");
            Assert.Equal(new[] { "Alpha", "Gamma" }, FilteredView(@"CONTOSO\ann"));

            // Several choices of one column match any of them, whatever the match type.
            setting.Configuration.MatchType = MatchTypes.All;
            setting.Values["Status"] = Operand(Operator.Equal, "Active", "Closed");
            // Status Active or Closed lets every item through, so only Budget under 800 decides,
            // and Delta's 900 drops out.
            setting.Values["Budget"] = Operand(Operator.LessThan, "800");
            Save(setting, @"CONTOSO\ann");
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, FilteredView(@"CONTOSO\ann"));
        }

        [Fact]
        public void ANegativeNumberIsFilteredOnAsTyped()
        {
            using (var site = new SPSite("http://sp.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                // Refund takes the next id, so it comes last in the ID order.
                SPListItem refund = web.Lists[ListId].AddItem();
                refund["Title"] = "Refund";
                refund["Budget"] = -50;
                refund.Update();
            }
            var setting = new FilterSetting { Configuration = Configuration(MatchTypes.All) };
            // Over -100 lets every budget through, -50 included, while Archive still falls to the
            // view's own filter.
            setting.Values["Budget"] = Operand(Operator.GreatThan, "-100");
            Save(setting, @"CONTOSO\ann");
            Assert.Equal(new[] { "Alpha", "Beta", "Gamma", "Delta", "Refund" }, FilteredView(@"CONTOSO\ann"));
        }

        [Fact]
        public void AnEmptyFilterLeavesTheViewWhole()
        {
            string[] whole = { "Alpha", "Beta", "Gamma", "Delta" };

            // Columns chosen, no values (what a reset leaves; the filter control applies a saved filter only).
            var setting = new FilterSetting { Configuration = Configuration(MatchTypes.All) };
            // Giving no value at all, or a single empty string, adds no condition for that column.
            setting.Values["Status"] = Operand(Operator.Equal);
            setting.Values["Budget"] = Operand(Operator.GreatThan, "");
            Save(setting, @"CONTOSO\ann");
            Assert.Equal(whole, FilteredView(@"CONTOSO\ann"));
        }

        [Fact]
        public void EachUsersFilterIsKeptInTheListsRootFolder()
        {
            var setting = new FilterSetting { Configuration = Configuration(MatchTypes.All) };
            setting.Values["Status"] = Operand(Operator.Equal, "Closed");
            // The two settings are saved under different logins on the same list.
            Save(setting, @"CONTOSO\bob");

            var annSetting = new FilterSetting { Configuration = Configuration(MatchTypes.All) };
            annSetting.Values["Budget"] = Operand(Operator.GreatThan, "600");
            Save(annSetting, @"CONTOSO\ann");

            // The Closed filter gives only Gamma. The over-600 filter gives Gamma (700) and Delta
            // (900), because Archive's 950 is cut by the view.
            Assert.Equal(new[] { "Gamma" }, FilteredView(@"CONTOSO\bob"));
            Assert.Equal(new[] { "Gamma", "Delta" }, FilteredView(@"CONTOSO\ann"));

            SPFarm.Open(farmPath);
            using (var site = new SPSite("http://sp.test/"))
            using (SPWeb web = site.OpenWeb())
            {
                SPList list = web.Lists[ListId];
                // One property holds the settings of all users, so both logins appear in its text.
                var stored = list.RootFolder.Properties["SPB_Classifier_AdvancedFilter_Setting"] as string;
                Assert.Contains(@"CONTOSO\bob", stored);
                Assert.Contains(@"CONTOSO\ann", stored);
                FilterSetting loaded = SettingHelper.Load(list, @"CONTOSO\bob");
                Assert.Equal(MatchTypes.All, loaded.Configuration.MatchType);
                Assert.Equal(new[] { "Status", "Budget" }, loaded.Configuration.Columns.Select(c => c.InternalName));
                Assert.Equal(new[] { "Closed" }, loaded.Values["Status"].Values);
                Assert.Equal(new[] { "600" }, SettingHelper.Load(list, @"CONTOSO\ann").Values["Budget"].Values);
                // A login with nothing saved gives null rather than an empty setting.
                Assert.Null(SettingHelper.Load(list, @"CONTOSO\carol"));
            }
        }
    }
}
