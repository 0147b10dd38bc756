/*
 * Builds and opens a SharePoint farm for the Permission Manager's business-layer tests, written to
 * a temporary folder of its own. The root site has a sub-site with a custom list, a document
 * library holding a folder and a file, four users, three groups bound to permission levels, and a
 * separate Central Administration web application. The IDs that tests need are public read-only
 * fields, created once per instance and put into the XML, so callers can reach objects by ID.
 * Dispose removes the folder with the farm file and its log location.
 */
using System;
using System.IO;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace ElriFen.Tests
{
    /// <summary>
    /// A farm for the Permission Manager's business layer (017, 027): one site collection with a sub-site, a document
    /// library with a folder and a file, a custom list with an item, users alice, bob and carol, the three usual groups and
    /// the usual permission levels; a Central Administration site. Written to a file of its own and opened with SPFarm.Open.
    /// </summary>
    internal sealed class PermissionManagerFarm : IDisposable
    {
        /// <summary>
        /// Each instance gets its own folder, which holds farm.xml and is named as the farm's
        /// LogLocation, so runs never collide.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "pmfarm-" + Guid.NewGuid().ToString("N"));
        public readonly Guid WebApplicationId = Guid.NewGuid();
        public readonly Guid SiteId = Guid.NewGuid();
        public readonly Guid RootWebId = Guid.NewGuid();
        public readonly Guid TeamWebId = Guid.NewGuid();
        public readonly Guid DocumentsId = Guid.NewGuid();
        public readonly Guid TasksId = Guid.NewGuid();
        /// <summary>
        /// The web application's URL is fixed, so it is the same for every instance; only the GUIDs
        /// change between farms.
        /// </summary>
        public const string Url = "http://pm.test/";

        public PermissionManagerFarm()
        {
            Directory.CreateDirectory(Folder);
            string path = Path.Combine(Folder, "farm.xml");
            // In the root web's role assignments, each Principal is a group ID from Groups below,
            // and each Binding names a RoleDefinition ID from RoleDefinitions below. These three
            // blocks must be changed together. The sub-site and both lists have no RoleAssignments
            // of their own. In the library, FSObjType 1 marks the folder item and 0 marks the
            // file. User 7 is in no group, and the Central Administration application is flagged
            // Administration='TRUE' so it is kept apart from the managed web application.
            File.WriteAllText(path, @"<Farm Id='" + Guid.NewGuid() + @"' DefaultUser='PM\admin' Administrators='PM\admin' BuildVersion='14.0.0.0' LogLocation='" + Path.Combine(Folder, "LOGS") + @"'>
  <Servers><Server Id='" + Guid.NewGuid() + @"' Name='WFE1' Role='WebFrontEnd' /><Server Id='" + Guid.NewGuid() + @"' Name='APP1' Role='Application' /></Servers>
  <WebApplication Id='" + WebApplicationId + @"' Name='SharePoint - pm' Url='" + Url + @"'>
    <Site Id='" + SiteId + @"' Url='/' Owner='PM\admin'>
      <Web Id='" + RootWebId + @"' Url='/' Title='Root' Language='1033' Locale='1033' TimeZoneId='UTC'>
        <RoleAssignments>
          <RoleAssignment Principal='4'><Binding RoleDefinition='1073741829' /></RoleAssignment>
          <RoleAssignment Principal='5'><Binding RoleDefinition='1073741827' /></RoleAssignment>
          <RoleAssignment Principal='6'><Binding RoleDefinition='1073741826' /></RoleAssignment>
        </RoleAssignments>
        <Web Id='" + TeamWebId + @"' Url='/team' Title='Team' Language='1033' Locale='1033' TimeZoneId='UTC'>
          <List Id='" + TasksId + @"' Title='Tasks' Url='Lists/Tasks' BaseTemplate='100' BaseType='0' NextId='2'>
            <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
            <Views><View ID='" + Guid.NewGuid() + @"' DisplayName='All Items' Url='Lists/Tasks/AllItems.aspx' DefaultView='TRUE'/></Views>
            <Items><Item ID='1' UniqueId='" + Guid.NewGuid() + @"'><Value Name='Title'>Plan</Value></Item></Items>
          </List>
        </Web>
        <List Id='" + DocumentsId + @"' Title='Documents' Url='Documents' BaseTemplate='101' BaseType='1' NextId='3'>
          <Fields><Field ID='" + Guid.NewGuid() + @"' Name='Title' StaticName='Title' DisplayName='Title' Type='Text'/></Fields>
          <Views><View ID='" + Guid.NewGuid() + @"' DisplayName='All Documents' Url='Documents/Forms/AllItems.aspx' DefaultView='TRUE'/></Views>
          <Items>
            <Item ID='1' UniqueId='" + Guid.NewGuid() + @"' FSObjType='1' Name='Reports'><Value Name='Title'>Reports</Value></Item>
            <Item ID='2' UniqueId='" + Guid.NewGuid() + @"' FSObjType='0' Name='plan.txt'><Value Name='Title'>plan</Value></Item>
          </Items>
        </List>
      </Web>
      <Users>
        <User ID='1' LoginName='PM\admin' Name='admin' Email='admin@pm.test' IsSiteAdmin='TRUE' Sid='S-1-5-21-1' />
        <User ID='2' LoginName='PM\alice' Name='alice' Email='alice@pm.test' Sid='S-1-5-21-2' />
        <User ID='3' LoginName='PM\bob' Name='bob' Email='bob@pm.test' Sid='S-1-5-21-3' />
        <User ID='7' LoginName='PM\carol' Name='carol' Email='carol@pm.test' Sid='S-1-5-21-7' />
      </Users>
      <Groups>
        <Group ID='4' Name='Root Owners' Description='Full control' Owner='1'><Member ID='1' /></Group>
        <Group ID='5' Name='Root Members' Description='Contribute' Owner='1'><Member ID='2' /></Group>
        <Group ID='6' Name='Root Visitors' Description='Read' Owner='1'><Member ID='3' /></Group>
      </Groups>
      <RoleDefinitions>
        <RoleDefinition ID='1073741829' Name='Full Control' Type='Administrator' BasePermissions='FullMask' Order='1' />
        <RoleDefinition ID='1073741827' Name='Contribute' Type='Contributor' BasePermissions='ViewListItems, AddListItems, EditListItems, DeleteListItems, OpenItems, ViewVersions, ViewFormPages, Open, ViewPages, BrowseUserInfo' Order='64' />
        <RoleDefinition ID='1073741826' Name='Read' Type='Reader' BasePermissions='ViewListItems, OpenItems, ViewVersions, ViewFormPages, Open, ViewPages, BrowseUserInfo' Order='128' />
        <RoleDefinition ID='1073741825' Name='Limited Access' Type='Guest' BasePermissions='ViewFormPages, Open, BrowseUserInfo' Order='160' />
      </RoleDefinitions>
    </Site>
  </WebApplication>
  <WebApplication Id='" + Guid.NewGuid() + @"' Name='SharePoint Central Administration v4' Url='http://pm.test:2010/' Administration='TRUE'>
    <Site Id='" + Guid.NewGuid() + @"' Url='/' Owner='PM\admin'><Web Id='" + Guid.NewGuid() + @"' Url='/' Title='Central Administration' /></Site>
  </WebApplication>
</Farm>");
            // The farm is opened only after the file is fully written; from then on, callers can
            // open the site by SiteId.
            SPFarm.Open(path);
        }

        /// <summary>
        /// Each call returns a new SPSite, and the caller must dispose it.
        /// </summary>
        public SPSite OpenSite()
        {
            return new SPSite(SiteId);
        }

        public void Dispose()
        {
            // This deletes the whole folder recursively, including farm.xml and anything written
            // under its log location.
            Directory.Delete(Folder, true);
        }
    }
}
