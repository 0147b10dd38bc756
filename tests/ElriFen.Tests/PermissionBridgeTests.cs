/*
 * Writes a farm with one list, Salaries, to a temporary XML file and opens it as the SharePoint
 * farm. It then checks that the column and view checkers from PermissionFactory allow everything
 * when the optional permission product is not installed. The constructor opens the farm before it
 * builds SPSite and SPWeb, so the test URL resolves against the written file. Dispose releases the
 * web and the site before it deletes that file.
 */
using System;
using System.IO;
using System.Linq;
using ElriFen.Integration.Permission;
using ElriFen.ListManagement.Core.Compatibility.Permission.CvpAPIV1;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>024's bridge to the optional Permission Boost / Column View Permission assembly: without the product
    /// on the machine, every column and view is allowed, on a list of a farm that the test writes.</summary>
    public class PermissionBridgeTests : IDisposable
    {
        /// <summary>
        /// A new GUID goes into each file name, so repeated or parallel runs never share or
        /// overwrite a farm file.
        /// </summary>
        private readonly string farmPath = Path.Combine(Path.GetTempPath(), "bridge-farm-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly SPSite site;
        private readonly SPWeb web;

        public PermissionBridgeTests()
        {
            // Every Id here is a new GUID, so the test finds the list by title, the field by
            // internal name and the item by its fixed ID 1, never by a GUID.
            File.WriteAllText(farmPath, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='http://sp.test/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + Guid.NewGuid() + @"' Title='Salaries' Url='Lists/Salaries' BaseTemplate='100' BaseType='0' NextId='2'>
          <Fields>
            <Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
            <Field ID='" + Guid.NewGuid() + @"' Name='Salary' StaticName='Salary' DisplayName='Salary' Type='Number'/>
          </Fields>
          <Views><View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='Lists/Salaries/AllItems.aspx' DefaultView='TRUE'/></Views>
          <Items><Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Ann</Value><Value Name='Salary'>5000</Value></Item></Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmPath);
            site = new SPSite("http://sp.test/");
            web = site.OpenWeb();
        }

        public void Dispose()
        {
            web.Dispose();
            site.Dispose();
            File.Delete(farmPath);
        }

        [Fact]
        public void WithoutTheProductEveryColumnAndViewIsAllowed()
        {
            SPList list = web.Lists["Salaries"];
            SPField salary = list.Fields.GetFieldByInternalName("Salary");
            SPListItem item = list.GetItemById(1);
            SPUser user = web.CurrentUser;

            // With no product installed, ProductExists and Enabled are both false, and every
            // access or edit check below returns true.
            IColumnPermission columns = PermissionFactory.Create<IColumnPermission>(list);
            Assert.False(columns.ProductExists);
            Assert.False(columns.Enabled);
            Assert.True(columns.DoesUserHavePermissionToAccessField(user, salary));
            Assert.True(columns.DoesUserHavePermissionToAccessField(item, user, SPControlMode.Edit, "Salary"));
            Assert.True(columns.DoesUserHavePermissionToEditField(user, salary));
            // Assert.Equal compares the two sequences in order, so GetAccessibleFields must return
            // every field of the list, in the list's own order.
            Assert.Equal(list.Fields.Cast<SPField>().Select(f => f.Id), columns.GetAccessibleFields(user, SPControlMode.Display).Select(f => f.Id));

            IVeiwPermission views = PermissionFactory.Create<IVeiwPermission>(list);
            Assert.True(views.DoesUserHavePermissionToAccessView(user, list.DefaultView));

            // The factory knows only the column and view interfaces; any other type argument
            // throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => PermissionFactory.Create<IDisposable>(list));

            // The List Management products' column API over the bridge (the adapter for the older product API).
            var columnApi = new ColumnAPIV1Adapter(list);
            // The adapter goes through the same bridge, so its edit and display checks are also
            // allowed when the product is absent.
            Assert.True(columnApi.CanUserEditField(item, salary, user));
            Assert.True(columnApi.CanUserAccessField(item, salary, user, SPControlMode.Display));
        }
    }
}
