/*
 * Works out, for one SharePoint list, whether each view is hidden or read-only for a user and
 * whether the user may create views. Every question starts from the cached setting's enabled
 * parts. It then looks up the grant unit a part holds for the view, and checks whether the part's
 * include and exclude people cover the user. Accounts resolve to site users or site groups, and
 * domain groups are checked through a directory lookup by SID. A provider is bound to one list for
 * its lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.Core.Xml;
using ElriFen.PermissionBoost;
using ElriFen.PermissionBoost.Settings;
using PeopleSelectionSetting = ElriFen.PermissionBoost.Settings.PeopleSelectionSetting;
using ElriFen.SharePoint.Security;
using GarriRex.ActiveDirectory.Core;
using GarriRex.ActiveDirectory.Entity.Object;
using GarriRex.ColumnViewPermission.API.ViewPermissionModule;
using Microsoft.SharePoint;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ViewPermissionModule
{
    /// <summary>
    /// Answers which views of one list a user may see and edit, from the list's stored view permission setting.
    /// A view that no enabled part names follows the setting's default; otherwise the parts that cover the user
    /// decide, and the first answer that differs from the default wins. No setting, or a disabled one, restricts nothing.
    /// </summary>
    public class ViewPermissionProvider : IViewPermissionProvider
    {
        /// <summary>
        /// Property bag key on the list's root folder; the setting is stored under it as XML text.
        /// </summary>
        private const string ViewPermissionSettingKey = "RentaNor_SharePoint_Together_View_Permission_";

        private SPList List { get; set; }

        private ViewPermissionConf setting;

        public ViewPermissionProvider(SPList list)
        {
            List = list;
        }

        /// <summary>Read once per provider, under the system account, from the list's root folder.</summary>
        private ViewPermissionConf Setting
        {
            get
            {
                if (setting == null)
                {
                    ViewPermissionConf stored = null;
                    // stored is assigned inside the delegate from delegateList, the list handed to
                    // it, and read after the call returns; a missing or empty property leaves it
                    // null.
                    SecurityUtility.RunWithSystemAccountPrivileges(List, delegateList =>
                    {
                        object text = delegateList.RootFolder.Properties[ViewPermissionSettingKey];
                        if (text != null && !string.IsNullOrEmpty(text.ToString()))
                        {
                            stored = XmlSerializerT.Deserialize<ViewPermissionConf>(text.ToString());
                        }
                    });
                    // A missing setting becomes a new ViewPermissionConf, so setting is never null
                    // after the first read and the property bag is not read again.
                    setting = stored ?? new ViewPermissionConf();
                }
                return setting;
            }
        }

        /// <summary>
        /// Re-filtered on every enumeration; while the setting is disabled no part counts, even one
        /// marked enabled.
        /// </summary>
        private IEnumerable<ViewPermissionConfPart> EnabledParts
        {
            get
            {
                return Setting.Enabled
                    ? Setting.PermissionParts.Where(part => part.Enabled)
                    : Enumerable.Empty<ViewPermissionConfPart>();
            }
        }

        /// <summary>
        /// Each call recomputes the type for the view from the cached setting and tests only its
        /// Hidden flag.
        /// </summary>
        public bool DoesViewHiddenForUser(SPView view, SPUser user)
        {
            return (GetViewPermissionType(view, user) & ViewPermissionType.Hidden) != 0;
        }

        public bool DoesViewReadonlyForUser(SPView view, SPUser user)
        {
            return (GetViewPermissionType(view, user) & ViewPermissionType.Readonly) != 0;
        }

        /// <summary>
        /// Any enabled part that disables view creation and covers the user denies it. With no such
        /// part, every user may create views, including a null user.
        /// </summary>
        public bool DoesUserCanCreateView(SPUser user)
        {
            return !EnabledParts.Any(part => part.PermissionGrant != null && part.PermissionGrant.DisableCreateView && CoversUser(part, user));
        }

        public ViewsPermission GetAllViewsPermission(SPUser user)
        {
            // One entry per view, in the order of the list's Views collection.
            return GetSpecificViewsPermission(user, List.Views.Cast<SPView>().ToList());
        }

        public ViewsPermission GetSpecificViewsPermission(SPUser user, List<SPView> views)
        {
            return new ViewsPermission
            {
                ViewPermissions = views.Select(view => new ViewPermission
                {
                    ViewId = view.ID,
                    ViewTitle = view.Title,
                    Type = GetViewPermissionType(view, user)
                }).ToList()
            };
        }

        /// <summary>
        /// The default hides a view when it is Invisible. A covering part's level then overrides it: Invisible
        /// hides a view the default shows; Read or ReadAndWrite shows a view the default hides (Read read-only).
        /// </summary>
        private ViewPermissionType GetViewPermissionType(SPView view, SPUser user)
        {
            // Parts that name the view, whichever users they cover; with none, the default answers
            // at once.
            List<ViewPermissionConfPart> namingParts = EnabledParts.Where(part => FindUnit(part, view) != null).ToList();
            if (namingParts.Count == 0)
            {
                return DefaultHidden ? ViewPermissionType.Hidden : ViewPermissionType.Unknow;
            }

            PermissionLevel? level = null;
            // Covering parts are tried in setting order. A level that agrees with the default is
            // kept and the loop goes on, and the first level that disagrees ends it. Example: the
            // default is Invisible, part A gives this user Invisible and part B gives Read. A
            // keeps the view hidden and B differs, so the result is Readonly.
            foreach (ViewPermissionConfPart part in namingParts.Where(part => CoversUser(part, user)))
            {
                PermissionLevel partLevel = FindUnit(part, view).PermissionLevel;
                bool partHides = partLevel == PermissionLevel.Invisible;
                level = partLevel;
                if (partHides != DefaultHidden)
                {
                    break;
                }
            }

            // Parts name the view but none covers this user, so the default decides.
            if (level == null)
            {
                return DefaultHidden ? ViewPermissionType.Hidden : ViewPermissionType.Unknow;
            }
            // ReadAndWrite and any other level fall to Unknow, the same answer a showing default
            // gives.
            switch (level.Value)
            {
                case PermissionLevel.Invisible:
                    return ViewPermissionType.Hidden;
                case PermissionLevel.Read:
                    return ViewPermissionType.Readonly;
                default:
                    return ViewPermissionType.Unknow;
            }
        }

        private bool DefaultHidden
        {
            // Always false while the setting is disabled, so a disabled setting never hides a view
            // by default.
            get { return Setting.Enabled && Setting.DefaultViewPermissionType == DefaultViewPermissionType.Invisible; }
        }

        /// <summary>
        /// An id match wins. Otherwise a unit with an empty ViewId matches by title, exactly and
        /// case-sensitively. Example: such a unit named "All Items" matches a view titled "All
        /// Items" but not "all items".
        /// </summary>
        private static ViewPermissionGrantUnit FindUnit(ViewPermissionConfPart part, SPView view)
        {
            if (part.PermissionGrant == null)
            {
                return null;
            }
            return part.PermissionGrant.Views.FirstOrDefault(unit => unit.ViewId == view.ID)
                ?? part.PermissionGrant.Views.FirstOrDefault(unit => unit.ViewId == Guid.Empty && string.Equals(unit.ViewName, view.Title, StringComparison.Ordinal));
        }

        private bool CoversUser(ViewPermissionConfPart part, SPUser user)
        {
            // Exclusion counts only when EnableExcludePeople is set, and it is checked first, so
            // an excluded user stays out even when also included. Without an include list, a part
            // covers nobody.
            if (part.EnableExcludePeople && part.ExcludePeoples != null && IsSelected(part.ExcludePeoples, user))
            {
                return false;
            }
            return part.IncludePeoples != null && IsSelected(part.IncludePeoples, user);
        }

        /// <summary>
        /// All people; anonymous (no user) when allowed; or a listed user, site group or domain group holding the user.
        /// </summary>
        private bool IsSelected(PeopleSelectionSetting people, SPUser user)
        {
            // With no user, only the anonymous and all-people flags count; listed accounts are
            // never looked at.
            if (user == null)
            {
                return people.IsAnonymousChecked || people.IsSelectAllUser;
            }
            if (people.IsSelectAllUser)
            {
                return true;
            }
            if (people.Principals == null)
            {
                return false;
            }
            // Each account is looked up first among site users by login name, then among site
            // groups by name; both lookups ignore case.
            SPWeb web = List.ParentWeb;
            foreach (string account in people.Principals.Where(account => !string.IsNullOrEmpty(account)))
            {
                SPUser principal = web.SiteUsers.Cast<SPUser>().FirstOrDefault(siteUser => string.Equals(siteUser.LoginName, account, StringComparison.OrdinalIgnoreCase));
                if (principal != null)
                {
                    if (principal.ID == user.ID || (principal.IsDomainGroup && IsInDomainGroup(principal, user)))
                    {
                        return true;
                    }
                    // An account that names a site user is settled here, so a site group with the
                    // same name is never tried.
                    continue;
                }
                SPGroup group = web.SiteGroups.Cast<SPGroup>().FirstOrDefault(siteGroup => string.Equals(siteGroup.Name, account, StringComparison.OrdinalIgnoreCase));
                if (group != null && group.Users.Cast<SPUser>().Any(member => member.ID == user.ID || (member.IsDomainGroup && IsInDomainGroup(member, user))))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsInDomainGroup(SPUser domainGroup, SPUser user)
        {
            // Without both SIDs there is nothing to look up, so the answer is false.
            if (string.IsNullOrEmpty(user.Sid) || string.IsNullOrEmpty(domainGroup.Sid))
            {
                return false;
            }
            // The domain is the part of the group's login before the backslash; for example,
            // "DOM\Staff" gives "DOM". A login without a backslash gives an empty domain name.
            string domainName = domainGroup.LoginName.Contains("\\") ? domainGroup.LoginName.Split('\\')[0] : string.Empty;
            // The directory user is found by the user's SID and disposed after the check. The
            // group's SID is upper-cased before it is sought in that user's GroupSids.
            using (UserObject directoryUser = UserObject.FindOneBySid(new ADOperator(domainName), user.Sid))
            {
                return directoryUser != null && directoryUser.GroupSids.Contains(domainGroup.Sid.ToUpperInvariant());
            }
        }

        /// <summary>Queries the group's domain with the process identity (no login or password).</summary>
        private class ADOperator : IADOperator
        {
            private string DomainName { get; set; }

            public ADOperator(string domainName)
            {
                DomainName = domainName;
            }

            public ADOperatorInfo GetOperatorInfo()
            {
                return new ADOperatorInfo { OperateDomainName = DomainName, UserLoginName = string.Empty, Password = string.Empty };
            }
        }
    }
}
