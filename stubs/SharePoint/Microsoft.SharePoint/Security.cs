// Stand-in for Microsoft.SharePoint (the SharePoint server object model), which no registry serves:
// principals, permissions and role assignments, and the enums they use.
//
// Farm-file elements of this area (children of the elements that sp-content's objects wrap, see SPFarm.cs):
//
// Site collection (<Site>):
//   <Users>           <User ID="7" LoginName="DOMAIN\name" Name="Display" Email="" Sid="" Notes=""
//                           IsSiteAdmin="TRUE" IsDomainGroup="FALSE"/> ...
//   <Groups>          <Group ID="9" Name="Members" Description="" Owner="7" OnlyAllowMembersViewMembership="TRUE"
//                            AllowMembersEditMembership="FALSE"> <Member ID="7"/> ... </Group> ...
//   <RoleDefinitions> <RoleDefinition ID="1073741829" Name="Full Control" Type="Administrator"
//                                     BasePermissions="FullMask" Description="" Order="1" Hidden="FALSE"/> ...
//                     (written with SharePoint's standard set on first use when missing)
//   Users and groups share one ID space. "SHAREPOINT\system" is the system account (ID 1073741823).
//   <Features>, <EventReceivers> as below.
// Web (<Web>), list (<List>) and item (<Item>) -- the securable objects:
//   <RoleAssignments> <RoleAssignment Principal="9"> <Binding RoleDefinition="1073741829"/> ... </RoleAssignment>
//   </RoleAssignments>   present = unique permissions; absent = inherited from the parent (item -> list -> web ->
//                        parent web); a root web always has unique permissions.
//   <Features> <Feature ID="guid" Version="1.0.0.0" TimeActivated="..."> <Properties><Property Key Value/>
//              </Properties> </Feature> </Features>   (on farm, web application, site and web)
//   <EventReceivers> <EventReceiver ID="guid" Name="" Type="ItemAdded" Assembly="..." Class="..."
//                    SequenceNumber="10000" Data="" Synchronization="Default"/> </EventReceivers>   (on list, web, site)
//   <Navigation> <QuickLaunch|TopNavigationBar> <Node ID="1" Title="" Url=""> (nested <Node>s) </Node> ...
//   (on web)
// Farm root (<Farm>):
//   <FeatureDefinitions> <FeatureDefinition ID="guid" Name="Folder" Title="" Scope="Site" ReceiverAssembly=""
//                        ReceiverClass="" Version="" Hidden="FALSE"/> </FeatureDefinitions>  (besides the
//                        feature.xml files under the setup path's TEMPLATE\FEATURES\<Name>\feature.xml)
//   <Servers> <Server ID="guid" Name="HOST" Address="" Role="Application"> <Properties>...</Properties>
//             </Server> </Servers>
//   <Solutions> <Solution ID="guid" Name="x.wsp" Deployed="TRUE" Version="1.0.0.0" DeployedWebApplications="guid;guid"/>
//   <Services> <Service Name="" TypeName=""> <Instance Server="HOST" Status="Online"/> </Service> </Services>
//   <JobDefinitions> (farm jobs; web application jobs sit under <WebApplication>)
//     <JobDefinition ID="guid" Name="" Title="" Type="Namespace.Class, Assembly" LockType="None" Server=""
//                    Schedule="every 5 minutes between 0 and 59" LastRunTime="..."> <Properties>...</Properties>
//     </JobDefinition>
// Web application (<WebApplication>):
//   <WebConfigModifications> <WebConfigModification Name="" Path="" Owner="" Sequence="0"
//                            Type="EnsureChildNode" Value=""/> </WebConfigModifications>
//   <JobDefinitions>, <Features>, <Properties> as above.
using System;

namespace Microsoft.SharePoint
{
    [Flags]
    public enum SPBasePermissions : ulong
    {
        EmptyMask = 0,
        ViewListItems = 0x1,
        AddListItems = 0x2,
        EditListItems = 0x4,
        DeleteListItems = 0x8,
        ApproveItems = 0x10,
        OpenItems = 0x20,
        ViewVersions = 0x40,
        DeleteVersions = 0x80,
        CancelCheckout = 0x100,
        ManagePersonalViews = 0x200,
        ManageLists = 0x800,
        ViewFormPages = 0x1000,
        Open = 0x10000,
        ViewPages = 0x20000,
        AddAndCustomizePages = 0x40000,
        ApplyThemeAndBorder = 0x80000,
        ApplyStyleSheets = 0x100000,
        ViewUsageData = 0x200000,
        CreateSSCSite = 0x400000,
        ManageSubwebs = 0x800000,
        CreateGroups = 0x1000000,
        ManagePermissions = 0x2000000,
        BrowseDirectories = 0x4000000,
        BrowseUserInfo = 0x8000000,
        AddDelPrivateWebParts = 0x10000000,
        UpdatePersonalWebParts = 0x20000000,
        ManageWeb = 0x40000000,
        UseClientIntegration = 0x1000000000,
        UseRemoteAPIs = 0x2000000000,
        ManageAlerts = 0x4000000000,
        CreateAlerts = 0x8000000000,
        EditMyUserInfo = 0x10000000000,
        EnumeratePermissions = 0x4000000000000000,
        FullMask = 0x7FFFFFFFFFFFFFFF,
    }

    public enum SPRoleType { None = 0, Guest = 1, Reader = 2, Contributor = 3, WebDesigner = 4, Administrator = 5, Editor = 6 }
}

namespace Microsoft.SharePoint.Utilities
{
    [Flags]
    public enum SPPrincipalType { None = 0, User = 1, DistributionList = 2, SecurityGroup = 4, SharePointGroup = 8, All = 15 }

    [Flags]
    public enum SPPrincipalSource { None = 0, UserInfoList = 1, Windows = 2, MembershipProvider = 4, RoleProvider = 8, All = 15 }
}
