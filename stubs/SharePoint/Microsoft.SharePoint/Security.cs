// Stand-in for Microsoft.SharePoint (the SharePoint server object model), which no registry serves:
// principals, permissions and role assignments, and the enums they use.
//
// Farm-file elements and attributes of this area, children of the elements sp-content's objects wrap (the format is
// documented at the top of SPFarm.cs). Integer IDs are "ID", GUIDs "Id"; booleans TRUE/FALSE.
//
// Farm (<Farm>):
//   Administrators="DOMAIN\a;DOMAIN\b"  farm administrators (SPFarm.CurrentUserIsAdministrator)
//   CompatibilityLevel="14"             SPUtility.IsCompatibilityLevel15Up when 15 or more
//   LogLocation=""                      folder of the ULS-format trace logs (default: setup path's LOGS)
//   OutboundMailServer="smtp.host"      SMTP server of web applications without their own
//   <FeatureDefinitions> <FeatureDefinition Id Name Title Description Scope ReceiverAssembly ReceiverClass Version
//                        ImageUrl> <Properties>...</Properties> </FeatureDefinition>
//                        (besides every TEMPLATE\FEATURES\<Name>\feature.xml under the setup path, in the same form:
//                        <Feature Id Title Scope ReceiverAssembly ReceiverClass ...>)
//   <Servers> <Server Id Name Address> <Properties><Property Key Value [Type]/></Properties> </Server>
//   <Solutions> <Solution Id Name="x.wsp" Deployed Version GlobalDeployed DeployedWebApplications="guid;guid"/>
//   <Services> <Service Id Name TypeName="Namespace.Class, Assembly"> <JobDefinitions>... </Service>
//              (the content web service Name="" and the administration one Name="WSS_Administration" are added
//              on first use)
//   <JobDefinitions> <JobDefinition Id Name Title Type="Namespace.Class, Assembly" LockType Server
//                    Schedule="every 10 minutes between 0 and 59|hourly between 0 and 59" IsDisabled LastRunTime>
//                    <Properties>...</Properties> </JobDefinition>   (also on <WebApplication> and <Service>)
//   <TrustedClaimProviders> <TrustedClaimProvider Name DisplayName/>
// Property values other than strings carry Type="System.Version" (any class name), read back by its Parse method.
//
// Web application (<WebApplication>):
//   Administration="TRUE"               the Central Administration web application
//   UseClaimsAuthentication, OutboundMailSenderAddress, OutboundMailReplyToAddress, OutboundMailServer
//   ContentDatabase="WSS_Content" ContentDatabaseConnectionString DatabaseServer   (defaults of its sites)
//   <IisSettings Zone="Default" Path="web root folder" Port MembershipProvider RoleProvider/>
//   <WebConfigModifications> <WebConfigModification Name Path Owner Sequence Type="EnsureChildNode" Value Applied/>
//   <Features> <Feature Id Version TimeActivated> <Properties><Property Key Value/></Properties> </Feature>
//              (activated features; the same element on <Site>)
//   <JobDefinitions>
//
// Site collection (<Site>):
//   Owner="DOMAIN\name" ContentDatabase ContentDatabaseConnectionString
//   <Users> <User ID="7" LoginName="DOMAIN\name" Name Email Sid Notes Department JobTitle IsSiteAdmin IsDomainGroup>
//           [<Member ID="7"/> or <Member LoginName="DOMAIN\u"/> ... : members of a domain group] </User>
//   <Groups> <Group ID="9" Name Description Owner="7" OnlyAllowMembersViewMembership AllowMembersEditMembership>
//            <Member ID="7"/> ... </Group>
//   <RoleDefinitions> <RoleDefinition ID="1073741829" Name="Full Control" Type="Administrator"
//                     BasePermissions="FullMask" (names or a number) Description Hidden/>
//                     (SharePoint's standard set is written on first use when missing)
//   Users and groups share one ID space; "SHAREPOINT\system" is the system account (ID 1073741823), a site
//   administrator. A user has the permissions of its own role assignments and of the groups and domain groups it is
//   a member of; site administrators and the system account have all. The User Information List (a hidden list of
//   the root web, BaseTemplate 112) is added on first use with an item per user and group.
//   <Features>, <EventReceivers>
//
// Web (<Web>), list (<List>) and item (<Item>) -- the securable objects:
//   <RoleAssignments> <RoleAssignment Principal="9"> <Binding RoleDefinition="1073741829"/> ... </RoleAssignment>
//   </RoleAssignments>   present: unique permissions; absent: inherited from the parent (item -> list -> web ->
//                        parent web); a root web always has unique permissions.
//   <EventReceivers> <EventReceiver Id Name Type="ItemAdded" Assembly Class SequenceNumber/>
//                    (on list, web and site; the item events of a list fire the receivers of all three)
//   Web only: AssociatedGroups="9;10"
//   List only: AnonymousPermMask64="ViewListItems, ..."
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

    /// <summary>The older name of the permission flags (the product aliases it); the same values as SPBasePermissions' first ones.</summary>
    [Flags]
    public enum SPRights
    {
        EmptyMask = 0,
        ViewListItems = 0x1,
        AddListItems = 0x2,
        EditListItems = 0x4,
        DeleteListItems = 0x8,
        FullMask = -1,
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
