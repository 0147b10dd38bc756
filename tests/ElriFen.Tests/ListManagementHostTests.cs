/*
 * Runs the product in a RunningHost over a farm that Farm writes for the host's URL. In that farm
 * Basic is listed as active on the site collection, and a document library holds two folders, one
 * of which contains a file. The test reads the host's saved farm file to see which features ended
 * up active, posts status commands to the action handler and fetches the about page. Dispose shuts
 * the host down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Xunit;

namespace ElriFen.Tests
{
    /// <summary>022 List Management Basic through the host, on a farm that the test writes with Basic's feature listed on
    /// the site collection: the host activates it (and its receiver the List Management features), the status commands
    /// answer on ActionHandler.aspx, the about page shows its texts.</summary>
    public class ListManagementHostTests : IDisposable
    {
        /// <summary>
        /// Used both in the farm file and in the List parameter of every command, so each command
        /// runs against this library.
        /// </summary>
        private const string LibraryId = "6f2c1a0e-1d4b-4c55-9a0e-3b1e2f00c0a1";
        /// <summary>
        /// Created for each test instance; the host calls Farm with the URL it serves to get the
        /// farm text.
        /// </summary>
        private readonly RunningHost host = new RunningHost(Farm);

        /// <summary>
        /// Item 3 is a file whose Folder is Contracts, so Contracts holds one item and Archive
        /// none, which is what the FolderIsHaveItem checks depend on; NextId 4 follows the highest
        /// item id.
        /// </summary>
        private static string Farm(string url)
        {
            return @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='CONTOSO\ann'>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint' Url='" + url + @"'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/'>
      <Features><Feature Id='1b98839b-b192-46c6-acbe-3b145e9c128b' Version='1.0.0.0'/></Features>
      <Users><User ID='7' LoginName='CONTOSO\ann' Name='Ann' IsSiteAdmin='TRUE'/></Users>
      <Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Home' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <List Id='" + LibraryId + @"' Title='Documents' Url='Shared Documents' BaseTemplate='101' BaseType='1' NextId='4'>
          <Fields>
            <Field ID='{1d22ea11-1e32-424e-89ab-9fedbadb6ce1}' Name='ID' StaticName='ID' DisplayName='ID' Type='Counter' ReadOnly='TRUE'/>
            <Field ID='{fa564e0f-0c70-4ab9-b863-0177e6ddd247}' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/>
          </Fields>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"' FSObjType='1' Folder='' Name='Contracts'><Value Name='Title'>Contracts</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"' FSObjType='1' Folder='' Name='Archive'><Value Name='Title'>Archive</Value></Item>
            <Item ID='3' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Folder='Contracts' Name='a.txt'><Value Name='Title'>A</Value><File><Content>YQ==</Content></File></Item>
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

        /// <summary>
        /// Posts form-encoded fields for the library and parses the JSON reply into a dictionary,
        /// where Succeed comes back as a bool and Message as a string.
        /// </summary>
        private Dictionary<string, object> Command(string form)
        {
            string reply = host.Post("_layouts/15/ElriFen.ListManagement.Basic/ActionHandler.aspx?List=" + LibraryId,
                "application/x-www-form-urlencoded", form, request => { });
            return new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(reply);
        }

        [Fact]
        public void TheHostActivatesBasicAndItsFeaturesAndServesItsPages()
        {
            // Basic's receiver ran when the host activated it: Advanced Filter, the one module this repository installs
            // besides it, is active on the site collection.
            List<string> active = XDocument.Load(host.FarmPath).Descendants("Site").Single().Element("Features").Elements("Feature")
                .Select(f => (string)f.Attribute("Id")).ToList();
            Assert.Contains("1b98839b-b192-46c6-acbe-3b145e9c128b", active);
            Assert.Contains("9ab91faa-d349-4747-a565-d240e0763de6", active);

            // Contracts holds one file, and the reply succeeds with Message "1".
            Dictionary<string, object> full = Command("command=FolderIsHaveItem&param=/Shared%20Documents/Contracts");
            Assert.Equal(true, full["Succeed"]);
            Assert.Equal("1", full["Message"]);
            // Archive holds nothing, so the same command fails.
            Dictionary<string, object> empty = Command("command=FolderIsHaveItem&param=/Shared%20Documents/Archive");
            Assert.Equal(false, empty["Succeed"]);
            // A random id matches no stored edit status, so the query fails with a fixed message.
            Dictionary<string, object> unknown = Command("command=QueryStatus&param=" + Guid.NewGuid());
            Assert.Equal(false, unknown["Succeed"]);
            Assert.Equal("Can not find the edit status.", unknown["Message"]);

            string about = host.Get("_layouts/15/ElriFen/ListManagement/Basic/about.aspx");
            Assert.Contains("<h2 id=\"subtitle\">List Management Basic</h2>", about);
            // The pattern allows whitespace around About inside the title element.
            Assert.Matches(@"<title>\s*About\s*</title>", about);
        }
    }
}
