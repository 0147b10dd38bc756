/*
 * Starts a RunningHost on a farm built by Farm, which activates one site feature and gives
 * Projects two views, then fetches the Open view's page. The test checks the view's filter and
 * also the markup that the feature's page-head controls add. Farm receives the host's base URL so
 * that the web application's Url matches the address the requests use.
 */
using System;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>022 List Management Basic on SharePoint's list view page through the host: its AdditionalPageHead
    /// controls (RibbonRegister, ScriptRegister), registered in its feature's element manifest, run on the page of a
    /// list's view, which lists the view's items.</summary>
    public class ListPagesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates an instance per test, so each test gets its own host and farm; Dispose
        /// stops the host.
        /// </summary>
        private readonly RunningHost host = new RunningHost(Farm);

        private static string Farm(string url)
        {
            // User 7 is a site admin and the farm's default user, so page requests run without any
            // role assignments. The Open view keeps only items whose Title equals Relaunch.
            return @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='1b98839b-b192-46c6-acbe-3b145e9c128b' Version='1.0.0.0'/></Features>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + Guid.NewGuid() + @"' Title='Projects' Url='Lists/Projects' BaseTemplate='100' BaseType='0' NextId='3'>
          <Fields>
            <Field ID='{1d22ea11-1e32-424e-89ab-9fedbadb6ce1}' Name='ID' StaticName='ID' DisplayName='ID' Type='Counter' ReadOnly='TRUE'/>
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
          </Fields>
          <Views>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='AllItems.aspx' DefaultView='TRUE' Type='HTML'>
              <ViewFields><FieldRef Name='Title'/></ViewFields>
            </View>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='Open' Url='Open.aspx' Type='HTML'>
              <ViewFields><FieldRef Name='Title'/></ViewFields>
              <Query><Where><Eq><FieldRef Name='Title'/><Value Type='Text'>Relaunch</Value></Eq></Where></Query>
            </View>
          </Views>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder=''><Value Name='Title'>Relaunch</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder=''><Value Name='Title'>Office move</Value></Item>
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
        public void ListManagementsPageHeadControlsRunOnAListViewPage()
        {
            // Relaunch present and Office move absent shows that the Open view's Where clause was
            // applied rather than the default view.
            string page = host.Get("Lists/Projects/Open.aspx");
            Assert.Contains("<td class=\"ms-vb2\">Relaunch</td>", page);
            Assert.DoesNotContain("Office move", page);
            // The IsMOSS flag and the Advanced Filter button are the page-head controls' markup on
            // the same page.
            Assert.Contains("ElriFen.ListManagement.IsMOSS = false;", page);
            Assert.Contains("data-command=\"ElriFen.ListManagement.AdvancedFilter.Toggle\">Advanced Filter</button>", page);
        }
    }
}
