/*
 * Tests the licence check for one feature definition on a farm file that has a site admin, a
 * second user with a role binding on the web and a two-item list. Gate asks LicenseManager for the
 * licence utility and loads it into a LicenseControl, whose Status and Message the tests compare.
 * SetInstallationDate rewrites the installation date stored in the farm, which moves the trial
 * window. BatchApproval builds a request on the list's page, runs the approval command and parses
 * its JSON reply. The constructor sets AppDomain app path data, and Dispose clears it together
 * with the HttpContext and the farm file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;
using System.Web;
using System.Web.Script.Serialization;
using ElriFen.License;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.ListManagement.Core.License;
using ElriFen.ListManagement.Core.Status;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;
using LicenseControl = ElriFen.ListManagement.Core.License.LicenseControl;
using LicenseMessage = ElriFen.ListManagement.Core.Resources.LicenseMessage;

namespace ElriFen.Tests
{
    /// <summary>024's licence gate of the list management products (LicenseManager builds 020's licence check,
    /// LicenseControl shows it) and its batch approval command, on a farm the test writes.</summary>
    public class ListManagementLicenceTests : IDisposable
    {
        /// <summary>
        /// A fixed id, passed to both LicenseManager and FeatureLicenseManager, so both work on the
        /// same licence record in the farm.
        /// </summary>
        private static readonly Guid FeatureId = new Guid("5c0de7a1-0000-4000-8000-000000000024");
        private static readonly Guid ListId = Guid.NewGuid();
        /// <summary>
        /// This is also the definition's Title in the farm file, and the control's ProductName must
        /// equal it.
        /// </summary>
        private const string ProductName = "Batch Edit";
        private readonly string farmFile = Path.Combine(Path.GetTempPath(), "lm-licence-farm-" + Guid.NewGuid().ToString("N") + ".xml");

        public ListManagementLicenceTests()
        {
            File.WriteAllText(farmFile, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='ELRIFEN\administrator' Administrators='ELRIFEN\administrator'>
  <FeatureDefinitions><FeatureDefinition Id='" + FeatureId + @"' Name='ElriFen.ListManagement.BatchEdit' Title='" + ProductName + @"' Scope='Site' Version='1.0.0.0' /></FeatureDefinitions>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint - 8080' Url='http://127.0.0.1:8080/'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/' Owner='ELRIFEN\administrator'>
      <Users><User ID='1' LoginName='ELRIFEN\administrator' Name='administrator' IsSiteAdmin='TRUE'/><User ID='2' LoginName='ELRIFEN\bob' Name='bob'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home'>
        <RoleAssignments><RoleAssignment Principal='2'><Binding RoleDefinition='1073741826'/></RoleAssignment></RoleAssignments>
        <List Id='" + ListId + @"' Title='Requests' Url='Lists/Requests' BaseTemplate='100' BaseType='0' NextId='3'>
          <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>One</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Two</Value></Item>
          </Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(farmFile);
            // The physical and virtual app paths stay set only for the test; Dispose sets both
            // back to null.
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            AppDomain.CurrentDomain.SetData(".appPath", null);
            AppDomain.CurrentDomain.SetData(".appVPath", null);
            File.Delete(farmFile);
        }

        /// <summary>
        /// Each call builds a new utility and a new control from the farm's current licence data,
        /// so a gate made after SetInstallationDate shows the new date.
        /// </summary>
        private static LicenseControl Gate(SPWeb web)
        {
            LicenseUtilityEx utility = LicenseManager.GetLicenseUtil(web, FeatureId, "BE", "ElriFen.ListManagement.BatchEdit",
                "http://buy.example/", ProductName, new Version(1, 0, 0, 0));
            LicenseControl control = new LicenseControl();
            control.LoadLicenseInfo(utility);
            return control;
        }

        private static void SetInstallationDate(DateTime date)
        {
            // Reads the feature's licence record from the farm, changes only the installation date
            // and saves it back, so the next GetLicenseUtil call works from that date.
            FeatureLicenseCollection farmData = FeatureLicenseManager.GetLicenseCollectionFromFarm(FeatureId);
            farmData.ProductInstallationDate = date;
            farmData.SaveToFarm();
        }

        [Fact]
        public void OnAFreshFarmTheGateShowsTheTrialWithItsDaysLeft()
        {
            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                LicenseUtilityEx utility = LicenseManager.GetLicenseUtil(site.RootWeb, FeatureId, "BE", "ElriFen.ListManagement.BatchEdit",
                    "http://buy.example/", ProductName, new Version(1, 0, 0, 0));
                // A freshly written farm yields a valid trial licence that is tied to the number
                // of users.
                Assert.True(utility.LicenseValid);
                Assert.True(utility.TrialLicense);
                Assert.True(utility.RelatedToUserAmount);
                Assert.Equal(new DateTime(2013, 4, 1), utility.MajorVersionReleaseDate);

                LicenseControl control = Gate(site.RootWeb);
                Assert.Equal(LicenseStatus.Warning, control.Status);
                // On a fresh farm all 30 trial days are left.
                Assert.Equal(string.Format(LicenseMessage.TrailDayLeft, 30), control.Message);
                Assert.Equal(ProductName, control.ProductName);
                Assert.Equal("1.0.0.0", control.Version);
            }
        }

        [Fact]
        public void OnTheLastTrialDayTheGateStillShowsTheTrialAndAfterItShowsInvalid()
        {
            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                // The gate is built once on the fresh farm before the date is changed; its result
                // is not used.
                Gate(site.RootWeb);
                // Installed 29 days ago: 30 - 29 = 1 day left, which is still a warning.
                SetInstallationDate(DateTime.Today.AddDays(-29));
                LicenseControl lastDay = Gate(site.RootWeb);
                Assert.Equal(LicenseStatus.Warning, lastDay.Status);
                Assert.Equal(string.Format(LicenseMessage.TrailDayLeft, 1), lastDay.Message);

                // Installed 31 days ago, which is past the 30 trial days, so the licence is no
                // longer valid.
                SetInstallationDate(DateTime.Today.AddDays(-31));
                LicenseUtilityEx utility = LicenseManager.GetLicenseUtil(site.RootWeb, FeatureId, "BE", "ElriFen.ListManagement.BatchEdit",
                    "http://buy.example/", ProductName, new Version(1, 0, 0, 0));
                Assert.False(utility.LicenseValid);
                LicenseControl expired = Gate(site.RootWeb);
                Assert.Equal(LicenseStatus.Error, expired.Status);
                Assert.Equal(LicenseMessage.Invalid, expired.Message);
                // Both sources give the same text, so the control shows LicenseManager's invalid
                // message.
                Assert.Equal(LicenseManager.InvalidMessage, expired.Message);
                // Verifying an invalid licence throws instead of returning a result.
                Assert.Throws<InvalidLicenseException>(() => utility.VerifyLicense());
            }
        }

        /// <summary>
        /// Builds a request on the list's AllItems page and signs in user only when one is given;
        /// with null, no User is set on the new context.
        /// </summary>
        private static Dictionary<string, object> BatchApproval(string ids, string user = null)
        {
            HttpContext.Current = new HttpContext(
                new HttpRequest("AllItems.aspx", "http://127.0.0.1:8080/Lists/Requests/AllItems.aspx", "List=" + ListId.ToString("B")),
                new HttpResponse(new StringWriter()));
            if (user != null)
            {
                HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(user), new string[0]);
            }
            // The second argument is the reply message when the list has no content approval, and
            // the third when no item can be approved, as the checks below show.
            object result = new BatchApprovalRejectCommand(ids, "no approval", "nothing to approve").Execute();
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>((string)result);
        }

        [Fact]
        public void BatchApprovalOpensOnlyOnAListWithContentApprovalForItemsTheUserMayApprove()
        {
            // The farm file leaves moderation off, so the first message comes back.
            Dictionary<string, object> off = BatchApproval("1,2");
            Assert.Equal(false, off["Succeed"]);
            Assert.Equal("no approval", off["Message"]);

            using (SPSite site = new SPSite("http://127.0.0.1:8080/"))
            {
                SPList list = site.RootWeb.Lists[ListId];
                // Turning content approval on and saving it is what lets the next call succeed.
                list.EnableModeration = true;
                list.Update();
            }

            Dictionary<string, object> on = BatchApproval("1,2");
            Assert.Equal(true, on["Succeed"]);

            // No item has id 7, so there is nothing to approve.
            Dictionary<string, object> none = BatchApproval("7");
            Assert.Equal(false, none["Succeed"]);
            Assert.Equal("nothing to approve", none["Message"]);

            // A reader of the site may approve none of them.
            Dictionary<string, object> reader = BatchApproval("1,2", "ELRIFEN\\bob");
            // A user without approval rights gets the same reply as for a missing item.
            Assert.Equal(false, reader["Succeed"]);
            Assert.Equal("nothing to approve", reader["Message"]);
        }
    }
}
