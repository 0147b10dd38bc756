// Faults of the host seen through the products: a view rule's redirect (Response.End, caught by 008's catch-all) after
// the rule was saved in the host's life leaves the host answering the next requests.
using System;
using System.IO;
using System.Net;
using System.Text;
using ElriFen.PermissionBoost;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Xunit;

namespace ElriFen.Tests
{
    public class HostFaultTests
    {
        static readonly Guid ListId = new Guid("5b2c1a0e-1d4b-4c55-9a0e-3b1e2f0031b1");

        /// <summary>A list with a Finance view that a view rule, its redirect page on, hides from Ann.</summary>
        static string Farm(string url)
        {
            string path = Path.Combine(Path.GetTempPath(), "host-faults-" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\admin'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='0f7d993f-10c2-47c2-bc60-42324c30ba2f' Version='1.0.0.0'/></Features>
      <Users>
        <User ID='1' LoginName='CONTOSO\admin' Name='Admin' IsSiteAdmin='TRUE'/>
        <User ID='7' LoginName='CONTOSO\ann' Name='Ann'/>
        <User ID='8' LoginName='CONTOSO\bob' Name='Bob'/>
      </Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments>
          <RoleAssignment Principal='7'><Binding RoleDefinition='1073741827'/></RoleAssignment>
          <RoleAssignment Principal='8'><Binding RoleDefinition='1073741827'/></RoleAssignment>
        </RoleAssignments>
        <List Id='" + ListId + @"' Title='Projects' Url='Lists/Projects' BaseTemplate='100' BaseType='0' NextId='2'>
          <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
          <Views>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='AllItems.aspx' DefaultView='TRUE'><ViewFields><FieldRef Name='Title'/></ViewFields></View>
            <View ID='" + Guid.NewGuid() + @"' DisplayName='Finance' Url='Finance.aspx'><ViewFields><FieldRef Name='Title'/></ViewFields></View>
          </Views>
          <Items><Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Budget</Value></Item></Items>
        </List>
      </Web>
    </Site>
  </WebApplication>
</Farm>");
            SPFarm.Open(path);
            using (SPSite site = new SPSite(url))
            {
                SPList list = site.RootWeb.Lists[ListId];
                PermissionSettingPart part = new PermissionSettingPart(Guid.NewGuid(), PermissionSettingType.ViewPermission);
                part.Name = "Finance hidden from Ann";
                part.Enabled = true;
                part.IncludePeoples.Peoples.Add(@"CONTOSO\ann");
                ViewPermissionSettingUnit finance = new ViewPermissionSettingUnit();
                finance.ViewName = "Finance";
                finance.PermissionLevel = PermissionLevel.Invisible;
                part.PermissionGrantSetting.ViewPermissionSetting.ViewPermissionUnits.Add(finance);
                PermissionAssociationDataV1 data = new PermissionAssociationDataV1();
                data.PermissionSetting2 = new PermissionSetting();
                data.PermissionSetting2.Enabled = true;
                data.PermissionSetting2.RedirectPageSetting.EnableRedirectPage = true;
                data.PermissionSetting2.PermissionParts.Add(part);
                list.RootFolder.Properties[PermissionAssociationDataV1.ELRIFEN_PERMISSIONBOOST_VIEW_PERMISSION_SETTING] = data.Serialize();
                list.RootFolder.Update();
            }
            string text = File.ReadAllText(path);
            File.Delete(path);
            return text;
        }

        static string Get(RunningHost host, string path, string user)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(host.Url + path);
            request.AllowAutoRedirect = false;
            request.Timeout = 120000;
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":any"));
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                if (e.Response == null)
                    throw;
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return (int)response.StatusCode + " " + response.Headers["Location"] + "\n" + reader.ReadToEnd();
        }

        [Fact]
        public void TheHostAnswersEveryPageAfterAViewRulesRedirect()
        {
            using (RunningHost host = new RunningHost(Farm))
            {
                string main = host.Get(PermissionBoostForms.Layouts + "ViewPermissionMainForm.aspx?List=" + ListId);
                Assert.Equal("/_layouts/listedit.aspx?List=" + ListId, PermissionBoostForms.PostBack(host, main, "OKButton", "OK"));
                string sent = Get(host, "Lists/Projects/Finance.aspx", @"CONTOSO\ann");
                Assert.StartsWith("302 ", sent);
                Assert.Contains("RedirectPageForm.aspx", sent.Split('\n')[0]);

                Assert.Contains("Budget", Get(host, "Lists/Projects/Finance.aspx", @"CONTOSO\bob"));
                Assert.Contains("Budget", Get(host, "Lists/Projects/AllItems.aspx", @"CONTOSO\ann"));
            }
        }
    }
}
