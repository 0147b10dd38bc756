/*
 * Builds SharePoint user, group and domain-group rows for permission data grids and spreadsheet
 * exports, each from one site collection and web chosen by ID and URL zone. Every public method
 * creates a DataGridInfo result and hands a lambda to ExecuteOnWeb. ExecuteOnWeb opens the site
 * and web, runs the lambda, then disposes both, so each lambda fills the result's Items with a
 * fully built list before returning. Shared private helpers format display names, resolve group
 * owners and descriptions, and join department and job title from the hidden user information list
 * by principal ID. Domain groups are kept only if they resolve through SPUtility, by claims login
 * prefix or by a SID read through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.TreeModule;
using ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using System.Reflection;
using System.Xml;

namespace ElriFen.PermissionTracking.BLL.UserAndGroupModule
{
    /// <summary>
    /// Implements IUserAndGroupManager. The class keeps no fields, so every call opens its own
    /// SPSite and SPWeb and shares nothing with other calls.
    /// </summary>
    class UserAndGroupDataGridManager : IUserAndGroupManager
    {
        /// <summary>
        /// Holds the department and job title read from one user information list item. It is keyed
        /// by that item's ID so that lookups by user ID can find it.
        /// </summary>
        private class UserInfoCache
        {
            public string JobTitle { get; set; }
            public string Department { get; set; }
        }

        /// <summary>
        /// Returns the site's users whose login name or display name contains the filter, ignoring
        /// case, sorted by formatted name. A null or empty filter keeps every user, so the result
        /// then matches the overload without a filter.
        /// </summary>
        [NotThrowException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        public DataGridInfo<SharePointUserRow> GetAllUsers(Guid siteId, Guid webId, SPUrlZone zone, string filter)
        {
            // DataGridType is set before the web is opened, so it is present even when the lambda
            // fills no rows.
            var dataGridInfo = new DataGridInfo<SharePointUserRow>
                               {
                                   DataGridType = TreeNodeType.Users.ToString()
                               };

            // ExecuteOnWeb runs this lambda synchronously, so Items is assigned before the method
            // returns dataGridInfo.
            ExecuteOnWeb((site, web) =>
                         {
                             // The department and title lookup is built once per call instead of
                             // once per user, because the rows below read it for every user.
                             IDictionary<int, UserInfoCache> userInfoDict =
                                 InternalGetUserInfoCatches(web);

                             // The inner query filters with ToLower on both sides. With filter
                             // "ADM", the login "domain\admin" matches because both sides become
                             // lowercase before Contains runs.
                             dataGridInfo.Items = (from user in
                                                       (from user in web.SiteUsers.Cast<SPUser>()
                                                        where (string.IsNullOrEmpty(filter) ||
                                                               user.LoginName.ToLower().Contains(filter.ToLower()) ||
                                                               user.Name.ToLower().Contains(filter.ToLower()))
                                                        select user)
                                                   select new SharePointUserRow
                                                          {
                                                              // For a domain group, Name is "Name(Login)" under
                                                              // claims authentication and the bare login
                                                              // otherwise. For other users the login stands alone
                                                              // when the display name is empty or equals it. For
                                                              // example, Name "Reader" with login "domain\reader"
                                                              // gives "Reader(domain\reader)".
                                                              Id = user.ID.ToString(),
                                                              SiteId = siteId.ToString(),
                                                              WebId = webId.ToString(),
                                                              UrlZone = web.Site.Zone.ToString(),
                                                              ItemType = DataGridItemType.SharepointUser.ToString(),
                                                              Name =
                                                                  user.IsDomainGroup
                                                                      ? site.WebApplication.UseClaimsAuthentication
                                                                            ? string.Format("{0}({1})", user.Name, user.LoginName)
                                                                            : user.LoginName
                                                                      : (string.IsNullOrEmpty(user.Name) ||
                                                                         user.LoginName.Equals(user.Name))
                                                                            ? user.LoginName
                                                                            : string.Format("{0}({1})", user.Name,
                                                                                            user.LoginName),
                                                              LoginName = user.LoginName,
                                                              Department =
                                                                  userInfoDict.ContainsKey(user.ID)
                                                                      ? userInfoDict[user.ID].Department
                                                                      : null,
                                                              Title =
                                                                  userInfoDict.ContainsKey(user.ID)
                                                                      ? userInfoDict[user.ID].JobTitle
                                                                      : null,
                                                              Email = user.Email
                                                          } into SPUserRow
                                              orderby (SPUserRow.Name)
                                              select SPUserRow).ToList();
                         },
                         siteId, webId, zone);

            // Items stays null here if ExecuteOnWeb ended before the assignment inside the lambda.
            return dataGridInfo;
        }

        /// <summary>
        /// The callback type passed to ExecuteOnWeb. It receives a site and web that are disposed
        /// right after it returns, so it must not keep either of them.
        /// </summary>
        private delegate void RunOnWeb(SPSite site, SPWeb web);

        /// <summary>
        /// Builds the same rows as the filtered overload for every site user, with no filtering,
        /// sorted by formatted name.
        /// </summary>
        [NotThrowException]
        [ElevatePrivilege]
        [LogException]
        [SPDoesNotCatchAccessDeniedException]
        public DataGridInfo<SharePointUserRow> GetAllUsers(Guid siteId, Guid webId, SPUrlZone zone)
        {
            var dataGridInfo = new DataGridInfo<SharePointUserRow>
                                                  {
                                                      DataGridType = TreeNodeType.Users.ToString()
                                                  };

            ExecuteOnWeb((site, web) =>
                                       {
                                           IDictionary<int, UserInfoCache> userInfoDict =
                                               InternalGetUserInfoCatches(web);

                                           // ToList forces the query to run while the web is still
                                           // open; a deferred query would enumerate SiteUsers
                                           // after ExecuteOnWeb had disposed the web.
                                           dataGridInfo.Items = (from user in web.SiteUsers.Cast<SPUser>()
                                                                 select new SharePointUserRow
                                                                            {
                                                                                Id = user.ID.ToString(),
                                                                                SiteId = siteId.ToString(),
                                                                                WebId = webId.ToString(),
                                                                                UrlZone = web.Site.Zone.ToString(),
                                                                                ItemType =
                                                                                    DataGridItemType.SharepointUser.ToString(),
                                                                                Name =
                                                                                    user.IsDomainGroup
                                                                                        ? site.WebApplication.UseClaimsAuthentication
                                                                                              ? string.Format(
                                                                                                    "{0}({1})",
                                                                                                    user.Name,
                                                                                                    user.LoginName)
                                                                                              : user.LoginName
                                                                                        : (string.IsNullOrEmpty(
                                                                                               user.Name) ||
                                                                                           user.LoginName.Equals(
                                                                                               user.Name))
                                                                                              ? user.LoginName
                                                                                              : string.Format(
                                                                                                    "{0}({1})",
                                                                                                    user.Name,
                                                                                                    user.LoginName),
                                                                                LoginName = user.LoginName,
                                                                                Department =
                                                                                    userInfoDict.ContainsKey(user.ID)
                                                                                        ? userInfoDict[user.ID].Department
                                                                                        : null,
                                                                                Title =
                                                                                    userInfoDict.ContainsKey(user.ID)
                                                                                        ? userInfoDict[user.ID].JobTitle
                                                                                        : null,
                                                                                Email = user.Email
                                                                            } into SPUsers
                                                                 orderby SPUsers.Name
                                                                 select SPUsers).ToList();
                                       },
                                       siteId, webId, zone);

            return dataGridInfo;
        }

        /// <summary>
        /// On the root web, showAllGroups chooses between all site groups and only the web's
        /// associated groups. On any other web, only associated groups are returned, whatever the
        /// flag says.
        /// </summary>
        [LogException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        public DataGridInfo<SharePointGroupRow> GetSharePointGroups(Guid siteId, Guid webId, SPUrlZone zone,
                                                                    bool showAllGroups)
        {
            var dataGridInfo = new DataGridInfo<SharePointGroupRow>
            {
                DataGridType = TreeNodeType.SharepointGroups.ToString()
            };

            ExecuteOnWeb((site, web) =>
            {
                // IsRootWeb is checked first, so showAllGroups has an effect only on the top-level
                // web.
                if(web.IsRootWeb)
                {
                    if(showAllGroups)
                    {
                        dataGridInfo.Items = InternalGetSharePointSiteGroups(site, web, zone);
                    }
                    else
                    {
                        dataGridInfo.Items = InternalGetSharePointAssociatedGroups(site, web, zone);
                    }
                }
                else
                {
                    dataGridInfo.Items = InternalGetSharePointAssociatedGroups(site, web, zone);
                }
            }, siteId, webId, zone);

            return dataGridInfo;
        }

        /// <summary>
        /// Lists the members of the site group with ID groupId whose formatted name contains the
        /// filter, sorted by that name, with department and title filled in from the user
        /// information list.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [LogException]
        [ElevatePrivilege]
        [NotThrowException]
        public DataGridInfo<SharePointUserRow> GetSharePointUsers(Guid siteId, Guid webId, SPUrlZone zone, int groupId,
                                                                  string filter)
        {
            var dataGridInfo = new DataGridInfo<SharePointUserRow>
            {
                DataGridType = TreeNodeType.SharepointGroup.ToString()
            };

            ExecuteOnWeb(
                (site, web) =>
                    {
                        // GetByID looks the group up among the site collection's groups, not only
                        // the groups associated with this web.
                        var spGroup = web.SiteGroups.GetByID(groupId);
                        // The final argument is false, so the system account stays in the list
                        // when it belongs to the group.
                        dataGridInfo.Items = InternalGetSharePointUsers(site, web, spGroup.Users, filter, false);
                    }, siteId, webId, zone);

            return dataGridInfo;
        }

        /// <summary>
        /// Lists the domain groups known to the site as DomainUserRow items, sorted by display
        /// name.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        public DataGridInfo<DomainUserRow> GetDomainGroups(Guid siteId, Guid webId, SPUrlZone zone, string filter)
        {
            var dataGridInfo = new DataGridInfo<DomainUserRow>
                                                  {
                                                      DataGridType = TreeNodeType.DomainGroups.ToString()
                                                  };

            ExecuteOnWeb((site, web) =>
            {
                // A user is kept only if it is a domain group, its principal info can be read, and
                // it either has a login name starting with the fixed claims prefix (under claims
                // authentication) or resolves to a Windows principal with a SID (otherwise). The
                // && operators short-circuit, so the slower lookups run only for domain groups.
                dataGridInfo.Items = (from user in web.SiteUsers.Cast<SPUser>()
                                      where user.IsDomainGroup && HasPrincipalInfo(web, user.LoginName) &&
                                            (site.WebApplication.UseClaimsAuthentication
                                                 ? user.LoginName.StartsWith(@"c:0+.w|s")
                                                 : isHasSid(site, user))
                                      orderby user.Name
                                      select new DomainUserRow
                                             {
                                                 Id = user.ID.ToString(),
                                                 SiteId = siteId.ToString(),
                                                 WebId = webId.ToString(),
                                                 UrlZone = web.Site.Zone.ToString(),
                                                 DisplayName = user.Name,
                                                 LoginName = user.LoginName,
                                                 ItemType = DataGridItemType.DomainUser.ToString()
                                             }).ToList();
            }, siteId, webId, zone);

            return dataGridInfo;
        }

        /// <summary>
        /// Uses the same domain-group selection as GetDomainGroups, but each row also lists the
        /// display names of the group's members, sorted, for the spreadsheet export.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        public DataGridInfo<DomainGroupExcelRow> GetDomainGroupsWithMember(Guid siteId, Guid webId, SPUrlZone zone)
        {
            var dataGridInfo = new DataGridInfo<DomainGroupExcelRow>
            {
                DataGridType = TreeNodeType.DomainGroups.ToString()
            };

            ExecuteOnWeb((site, web) =>
            {
                // The flag reports whether the member lookup stopped at its limit. It is shared by
                // every row's lookup and is not read afterwards.
                bool reachedMaxCount;
                dataGridInfo.Items = (from user in web.SiteUsers.Cast<SPUser>()
                                          where user.IsDomainGroup && HasPrincipalInfo(web, user.LoginName) &&
                                                (site.WebApplication.UseClaimsAuthentication
                                                     ? user.LoginName.StartsWith(@"c:0+.w|s")
                                                     : isHasSid(site, user))
                                          orderby user.Name
                                          select new DomainGroupExcelRow
                                                     {
                                                         // Members runs a second
                                                         // SPUtility.GetPrincipalsInGroup call per group,
                                                         // with a fixed maximum count far above the 100 used
                                                         // by HasPrincipalInfo.
                                                         Id = user.ID.ToString(),
                                                         SiteId = siteId.ToString(),
                                                         WebId = webId.ToString(),
                                                         UrlZone = web.Site.Zone.ToString(),
                                                         DisplayName = user.Name,
                                                         LoginName = user.LoginName,
                                                         ItemType = DataGridItemType.DomainUser.ToString(),
                                                         Members = (from spp in SPUtility.GetPrincipalsInGroup(web, user.LoginName, 2147483646, out reachedMaxCount).Cast<SPPrincipalInfo>()
                                                                       orderby spp.DisplayName
                                                                    select spp.DisplayName).ToList()
                                                     }).ToList();
            }, siteId, webId, zone);

            return dataGridInfo;
        }

        /// <summary>
        /// Builds spreadsheet rows for all site groups when showAllGroups is true and for the web's
        /// associated groups otherwise. Unlike GetSharePointGroups, this does not check whether the
        /// web is the root web.
        /// </summary>
        [LogException]
        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        public DataGridInfo<SharePointGroupExcelRow> GetSharepointGroupsWithMemebers(Guid siteId, Guid webId, SPUrlZone zone, bool showAllGroups)
        {
            var spGroupsInfo = new DataGridInfo<SharePointGroupExcelRow>();

            ExecuteOnWeb((site, web) =>
                             {
                                 // One variable receives the full-owner output for every group.
                                 // The rows keep only the short owner name.
                                 string fullOwner = string.Empty;
                                 // Both branches of the conditional produce the same row shape, so
                                 // a single ToList runs whichever query was chosen while the web
                                 // is open.
                                 spGroupsInfo.Items = (showAllGroups
                                             ? from SPGroup spGroup in web.SiteGroups
                                               select new SharePointGroupExcelRow
                                                          {
                                                              Id = spGroup.ID.ToString(),
                                                              Description = spGroup.Description,
                                                              Name = spGroup.Name,
                                                              Owner = InternalGetGroupOwner(spGroup, out fullOwner),
                                                              Members = spGroup.Users.Count,
                                                              AllMembers = (from SPUser user in spGroup.Users
                                                                            orderby user.Name
                                                                            select user.Name).ToList()
                                                          }
                                             :
                                                 from SPGroup spGroup in web.AssociatedGroups
                                                 select new SharePointGroupExcelRow
                                                            {
                                                                Id = spGroup.ID.ToString(),
                                                                Description = spGroup.Description,
                                                                Name = spGroup.Name,
                                                                Owner = InternalGetGroupOwner(spGroup, out fullOwner),
                                                                Members = spGroup.Users.Count,
                                                                AllMembers = (from SPUser user in spGroup.Users
                                                                              orderby user.Name
                                                                              select user.Name).ToList()
                                                            }).ToList();
                             }, siteId, webId, zone);


            return spGroupsInfo;
        }

        /// <summary>
        /// Converts the web's associated groups into rows in the order they are enumerated.
        /// </summary>
        private List<SharePointGroupRow> InternalGetSharePointAssociatedGroups(SPSite site, SPWeb web, SPUrlZone zone)
        {
            var groupList = new List<SharePointGroupRow>();
            // The ID set keeps only the first occurrence of a group, so a group returned more than
            // once by AssociatedGroups appears in the grid once.
            var groupIdList = new HashSet<int>();
            foreach (SPGroup spGroup in web.AssociatedGroups)
            {
                if(!groupIdList.Contains(spGroup.ID))
                {
                    groupList.Add(ConvertToSharePointGroupRow(site, web, spGroup, zone));
                    groupIdList.Add(spGroup.ID);
                }
            }
            return groupList;
        }

        /// <summary>
        /// Returns every site group. Groups associated with this web keep the tree-link
        /// FormatMembers built by ConvertToSharePointGroupRow, while all other groups get a plain
        /// member count.
        /// </summary>
        private List<SharePointGroupRow> InternalGetSharePointSiteGroups(SPSite site, SPWeb web, SPUrlZone zone)
        {
            var groupList = new List<SharePointGroupRow>();
            var groupIdList = new HashSet<int>();
            // This first pass only records the associated group IDs. The second loop needs them to
            // decide each row's FormatMembers.
            foreach (SPGroup spGroup in web.AssociatedGroups)
            {
                if(!groupIdList.Contains(spGroup.ID))
                {
                    groupIdList.Add(spGroup.ID);
                }
            }
            // Every site group produces one row, including associated ones, so the ID set changes
            // only the format and not which groups appear.
            foreach (SPGroup group in web.SiteGroups)
            {
                var sharePointGroupRow = ConvertToSharePointGroupRow(site, web, group, zone);
                if(!groupIdList.Contains(group.ID))
                {
                    // For a group that is not associated and has 4 users, FormatMembers becomes
                    // just "4" instead of the object-like string.
                    sharePointGroupRow.FormatMembers = Convert.ToString(sharePointGroupRow.Members);
                }
                groupList.Add(sharePointGroupRow);
            }
            return groupList;
        }

        /// <summary>
        /// Builds one grid row for a group, taking the site, web and zone IDs from the objects
        /// passed in rather than from the caller's arguments.
        /// </summary>
        private SharePointGroupRow ConvertToSharePointGroupRow(SPSite site, SPWeb web, SPGroup group, SPUrlZone zone)
        {
            string fullOwner = "";
            // The owner lookup also fills fullOwner, which goes into FullOwner while the short
            // name goes into Owner.
            var spGroupOwnerOffice365 = InternalGetGroupOwner(group, out fullOwner);
            var spGroupUserCountOffice365 = group.Users.Count;

            // FormatMembers uses doubled braces to output literal braces. For a web whose ID is
            // printed in "N" format (32 hex digits, no hyphens) and group ID 7 with 3 users, it
            // reads {groupTreeId:'groups<webId>_7', Members: 3}.
            return new SharePointGroupRow
            {
                Id = Convert.ToString(group.ID),
                Description = InternalGetGroupDescription(web, group),
                ItemType = DataGridItemType.SharepointGroup.ToString(),
                ListId = Guid.Empty.ToString(),
                Name = group.Name,
                SiteId = site.ID.ToString(),
                UrlZone = zone.ToString(),
                WebId = web.ID.ToString(),
                Owner = spGroupOwnerOffice365,
                FullOwner = fullOwner,
                FormatMembers = string.Format("{{groupTreeId:'{0}', Members: {1}}}", string.Format("groups{0}_{1}",web.ID.ToString("N"), group.ID),spGroupUserCountOffice365),
                Members = spGroupUserCountOffice365
            };

        }

        /// <summary>
        /// Returns the owner's display name, falling back to the login name when the name is empty.
        /// The out parameter receives a longer owner string.
        /// </summary>
        private string InternalGetGroupOwner(SPGroup group, out string fullowner)
        {

            string groupOwner = string.Empty;
            // A user owner's full form comes from PrincipalUtility.FormatUser, evaluated against
            // the group's parent web.
            if(group.Owner is SPUser)
            {
                SPUser userOwner = group.Owner as SPUser;
                groupOwner = userOwner.Name;
                if(string.IsNullOrEmpty(groupOwner))
                {
                    groupOwner = userOwner.LoginName;
                }
                fullowner = PrincipalUtility.FormatUser(group.ParentWeb, userOwner.LoginName); ;
            }
            else
            {
                // Here the owner is taken to be a group. The as cast gives the group object both
                // for the name lookup and for the fullowner assignment below.
                SPGroup ownerGroup = group.Owner as SPGroup;
                if(group.Owner is SPGroup)
                {
                    groupOwner = ownerGroup.Name;
                    if(string.IsNullOrEmpty(groupOwner))
                    {
                        groupOwner = ownerGroup.LoginName;
                    }
                }
                // For a group owner, fullowner is the group's LoginName, even when the short name
                // came from Name.
                fullowner = ownerGroup.LoginName;
            }
            return groupOwner;
        }

        /// <summary>
        /// Reads a group's description from the Notes field of the hidden user information list
        /// item that has the group's ID. It returns an empty string when the field is not a
        /// multi-line text field.
        /// </summary>
        private string InternalGetGroupDescription(SPWeb web, SPGroup group)
        {
            // The item is fetched by group.ID, so this depends on groups having items in the user
            // information list with the same ID.
            SPListItem userInfoItem = web.SiteUserInfoList.GetItemById(group.ID);
            SPFieldMultiLineText notes = null;
            try
            {
                // Reading the field collection by a built-in ID that the list lacks throws
                // ArgumentException. The catch below turns that into an empty description.
                SPField notesFields = web.SiteUserInfoList.Fields[SPBuiltInFieldId.Notes];
                notes = notesFields as SPFieldMultiLineText;
            }
            catch (ArgumentException)
            {
                // A null notes value sends the method down the empty-description path.
                notes = null;
            }
            string description = string.Empty;
            if (null != notes)
            {
                description = notes.GetFieldValueAsText(userInfoItem[SPBuiltInFieldId.Notes]);
            }
            return description;
        }

        /// <summary>
        /// Opens the site by ID without a zone, opens the web, runs the callback and disposes both.
        /// Unlike ExecuteOnWeb, it does not choose a URL zone.
        /// </summary>
        private void ExcuteOnWeb(RunOnWeb run, Guid siteId, Guid webId)
        {
            using (var site = new SPSite(siteId))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    run(site, web);
                }
            }
        }

        /// <summary>
        /// Passing zone to the SPSite constructor makes zone-dependent values, such as site.Zone
        /// copied into rows, follow the caller's zone. The nested using blocks dispose the web
        /// before the site, even if the callback throws.
        /// </summary>
        private void ExecuteOnWeb(RunOnWeb runOnWeb, Guid siteId, Guid webId, SPUrlZone zone)
        {
            using (var site = new SPSite(siteId, zone))
            {
                using (SPWeb web = site.OpenWeb(webId))
                {
                    runOnWeb(site, web);
                }
            }
        }

        /// <summary>
        /// Builds a user row with the shared name formatting. Department and Title are filled only
        /// when the lookup has an entry for the user's ID and stay null otherwise.
        /// </summary>
        private SharePointUserRow ConvertToSharePointUserRow(SPSite site, SPWeb web, SPUser user,
                                                             IDictionary<int, UserInfoCache> userInfoCaches)
        {
            var sharepointUserRow = new SharePointUserRow
                                    {
                                        Id = Convert.ToString(user.ID),
                                        SiteId = site.ID.ToString(),
                                        WebId = web.ID.ToString(),
                                        UrlZone = site.Zone.ToString(),
                                        ItemType = DataGridItemType.SharepointUser.ToString(),
                                        LoginName = user.LoginName,
                                        Email = user.Email,
                                        Name = InternalUserNameFormatter(user,site.WebApplication.UseClaimsAuthentication)
                                    };

            // Checking ContainsKey first avoids KeyNotFoundException for users that have no item
            // in the user information list.
            if (userInfoCaches.ContainsKey(user.ID))
            {
                var userInfoCache = userInfoCaches[user.ID];
                sharepointUserRow.Department = userInfoCache.Department;
                sharepointUserRow.Title = userInfoCache.JobTitle;
            }

            return sharepointUserRow;
        }

        /// <summary>
        /// Uses the same naming rules as the inline Name expressions in GetAllUsers. Under claims
        /// authentication a domain group shows as "Name(Login)"; otherwise it shows only its login
        /// name.
        /// </summary>
        private string InternalUserNameFormatter(SPUser user, bool UseClaimsAuthentication)
        {
            string name;

            if (user.IsDomainGroup)
            {
                name = UseClaimsAuthentication
                           ? string.Format("{0}({1})", user.Name, user.LoginName)
                           : user.LoginName;
            }
            else
            {
                // Equals is an ordinal, case-sensitive comparison, so a display name that differs
                // from the login only by case still gives "Name(Login)".
                name = (string.IsNullOrEmpty(user.Name) ||
                        user.LoginName.Equals(user.Name))
                           ? user.LoginName
                           : string.Format("{0}({1})", user.Name,
                                           user.LoginName);
            }
            return name;
        }

        /// <summary>
        /// Turns a user collection into filtered rows sorted by formatted name. A null collection
        /// returns an empty list instead of throwing.
        /// </summary>
        private List<SharePointUserRow> InternalGetSharePointUsers(SPSite site, SPWeb web, SPUserCollection userCollection, string filter, bool removeSystemAccount)
        {
            IDictionary<int, UserInfoCache> userInfoCatches =
                                                    InternalGetUserInfoCatches(web);

            var rows = new List<SharePointUserRow>();
            // The system account ID is read once, before the loop, and is used only when
            // removeSystemAccount is true.
            var systemAccountId = site.SystemAccount.ID;
            if(userCollection != null)
            {
                foreach(SPUser user in userCollection)
                {
                    SharePointUserRow sharepointUserRow = ConvertToSharePointUserRow(site, web, user, userInfoCatches);
                    // The filter is matched against the formatted Name. That name includes the
                    // login whenever the display name differs from it, so a search for a login
                    // fragment usually still matches.
                    if(string.IsNullOrEmpty(filter) || sharepointUserRow.Name.ToLower().Contains(filter.ToLower()))
                    {
                        // When removeSystemAccount is false, the short-circuit keeps every user
                        // that passed the filter.
                        if(!removeSystemAccount || systemAccountId != user.ID)
                        {
                            rows.Add(sharepointUserRow);
                        }
                    }
                }
            }
            // The sort runs after filtering, on the formatted names, so row order matches what the
            // grid displays.
            var users = from SPUsers in rows
                        orderby SPUsers.Name
                        select SPUsers;
            return users.ToList();
        }


        /// <summary>
        /// Maps user information list item IDs to department and job title text. Callers look
        /// entries up by SPUser.ID, so this relies on list item IDs matching principal IDs.
        /// </summary>
        private IDictionary<int, UserInfoCache> InternalGetUserInfoCatches(SPWeb web)
        {
            IDictionary<int, UserInfoCache> dict = new Dictionary<int, UserInfoCache>();

            // Both built-in fields are resolved first, so their internal names can limit the query
            // columns and their text formatting can be reused for each item.
            SPField department = web.SiteUserInfoList.Fields[SPBuiltInFieldId.Department];
            SPField job = web.SiteUserInfoList.Fields[SPBuiltInFieldId.JobTitle];

            SPList userProfiles = web.SiteUserInfoList;
            
            // GetItems is called with only the department and job title fields, which limits the
            // columns the query loads.
            foreach(SPListItem listItem in userProfiles.GetItems(department.InternalName, job.InternalName))
            {
                var cache = new UserInfoCache
                            {
                                Department = department.GetFieldValueAsText(listItem[SPBuiltInFieldId.Department]),
                                JobTitle = job.GetFieldValueAsText(listItem[SPBuiltInFieldId.JobTitle])
                            };
                // If an item ID appears twice, the first entry is kept and the later one is
                // skipped instead of throwing.
                if (!dict.ContainsKey(listItem.ID))
                {
                    dict.Add(listItem.ID, cache);
                }

            }
            return dict;
        }

        /// <summary>
        /// Maps user IDs to the value of one named field from each user information list item.
        /// Items without a login name, or whose login does not resolve in web.AllUsers, are
        /// skipped.
        /// </summary>
        private Dictionary<int, Object> GetADPropertyDict(SPWeb web, String propertyName)
        {
            SPList hiddenList = web.SiteUserInfoList;
            var dictonary = new Dictionary<int, object>();

            // Items loads every item of the hidden list, so the cost grows with the number of
            // users in the site collection.
            foreach (SPListItem item in hiddenList.Items)
            {
                // The login name is taken from the item's XML row rather than from a field
                // accessor.
                string userLoginName = GetLoginNameValueFromXml(item.Xml);
                if (String.IsNullOrEmpty(userLoginName))
                {
                    continue;
                }
                SPUser user = null;
                try
                {
                    // The AllUsers indexer throws when no user has this login. The catch below
                    // treats that as a reason to skip the item.
                    user = web.AllUsers[userLoginName];
                }
                catch
                {
                    continue;
                }

                // A missing field value is stored as an empty string, so callers never find null
                // in this dictionary.
                dictonary.Add(user.ID, item[propertyName] ?? String.Empty);

            }
            return dictonary;
        }

        /// <summary>
        /// Parses the XML of one list item and returns its ows_Name attribute.
        /// </summary>
        private string GetLoginNameValueFromXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
            // The root element is in the "#RowsetSchema" namespace, so XPath needs a prefix bound
            // to that namespace to select /z:row.
            manager.AddNamespace("z", "#RowsetSchema");

            XmlNode node = doc.SelectSingleNode(@"/z:row", manager);

            // The value is returned as written in the XML, without trimming.
            return node.Attributes["ows_Name"].Value;
        }

        /// <summary>
        /// Returns true when SPUtility can list the principals for the name, capped at 100. Any
        /// exception counts as false, which makes this usable directly as a query filter.
        /// </summary>
        private bool HasPrincipalInfo(SPWeb web, string name)
        {
            try
            {
                bool reachedMaxCount;
                // Only whether the call succeeds and returns an array matters here; its contents
                // and reachedMaxCount are not read.
                SPPrincipalInfo[] result = SPUtility.GetPrincipalsInGroup(web, name, 100, out reachedMaxCount);
                return result != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Lists the members of the domain group named by groupKey as DomainUserRow items, in the
        /// order SPUtility returns them. These rows carry no Id or ItemType.
        /// </summary>
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [NotThrowException]
        [LogException]
        public DataGridInfo<DomainUserRow> GetDomainUsers(Guid siteId, Guid webId, SPUrlZone zone, string groupKey)
        {
            var userRows = new DataGridInfo<DomainUserRow>();
            ExecuteOnWeb((site, web) =>
            {
                bool reachedMaxCount;
                // The lookup is capped at 25000 principals. Any members beyond that are left out,
                // and reachedMaxCount, which would report this, is not read.
                SPPrincipalInfo[] domainUsers =
                    SPUtility.GetPrincipalsInGroup(web, groupKey, 25000, out reachedMaxCount);
        
                foreach(SPPrincipalInfo domainUser in domainUsers)
                {
                    
                    var userRow = new DomainUserRow
                                  {
                                      DisplayName = domainUser.DisplayName,
                                      LoginName = domainUser.LoginName,
                                      SiteId = site.ID.ToString(),
                                      WebId = web.ID.ToString(),
                                      UrlZone = site.Zone.ToString()
                                  };
                    // Items is created only when the first member is added, so a group with no
                    // members returns a DataGridInfo whose Items is null, not an empty list.
                    if(userRows.Items == null)
                    {
                        userRows.Items = new List<DomainUserRow>();
                    }
                    userRows.Items.Add(userRow);
                }
            }, siteId, webId, zone);

            return userRows;
        }

        /// <summary>
        /// Returns true when the login resolves to a Windows principal whose non-public SID
        /// property is not null. Any failure in the lookup or the reflection counts as false.
        /// </summary>
        private bool isHasSid(SPSite site, SPUser user)
        {
            try
            {
                var spPrincipal = SPUtility.ResolveWindowsPrincipal(site.WebApplication, user.LoginName, SPPrincipalType.All, false);
                // SID is read by reflection from a non-public instance property of the resolved
                // principal; if that property cannot be read, the exception falls into the catch.
                var field = spPrincipal.GetType().GetProperty("SID", BindingFlags.Instance | BindingFlags.NonPublic);
                var sid = field.GetValue(spPrincipal, new object[] { });
                return (sid != null);
            }
            catch
            {
                // Returning false drops the user from the domain-group lists instead of failing
                // the whole query.
                return false;
            }
        }
    }
}
