/*
 * Finds and removes users that SharePoint still lists but the directory reports as deleted or
 * disabled, for one site collection. GetSiteCollectionDeadUsers gathers users from webs with
 * unique permissions through GetSiteUsers and AppendToUser, grouped by directory domain. It then
 * compares each domain's users against the state table returned for that domain.
 * RemoveSiteCollectionDeadUsers deletes the given logins from those webs and records one log
 * detail per login under a saved operation log. The LogDetailInfos list is instance state shared
 * by RemoveSiteCollectionDeadUsers and GetSPSite, and it is cleared at the start of each removal
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.EnterpriseSolution.DAL.Entities.OperationLogModule;
using ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule;
using ElriFen.PermissionTracking.BLL.Resources;
using ElriFen.PermissionTracking.SystemInterface.DeadUserModule;
using ElriFen.ActiveDirectory.Service;
using ElriFen.PermissionTracking.SystemInterface.ExportImportModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using ElriFen.Core.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.DeadUserModule
{
    public class DeadUserManager : IDeadUserManager
    {
        /// <summary>
        /// Collects the log details of the current removal call; GetSPSite adds to it as well, so
        /// one instance should not run two removals at once.
        /// </summary>
        private List<PermissionOperationLogDetailInfo> LogDetailInfos;

        public DeadUserManager()
        {
            LogDetailInfos = new List<PermissionOperationLogDetailInfo>();
        }

        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        public int RemoveSiteCollectionDeadUsers(Guid siteId, List<string> loginNames, string sid, string scopeName)
        {
            // Clearing first keeps details from an earlier call on this instance from being saved
            // again under the new operation log.
            LogDetailInfos.Clear();
            var userProfile = UserProfile.GetUserProfileBySid(sid);

            var operationLogInfo = new OperationLogInfo
                                       {
                                           Created = DateTime.UtcNow,
                                           OperationLogType = OperationLogType.DeadUser,
                                           ActionName = OperationLogType.DeadUser.ToString(),
                                           Operator = userProfile == null? string.Empty: userProfile.Name
                                       };
            // Saved before any work, so the returned Id exists even when the site cannot be opened
            // and no login is processed.
            operationLogInfo.Save();
            
            // Returns null after adding a Failure detail for an invalid site; that detail is still
            // saved below under this operation log.
            var spSite = GetSPSite(siteId, scopeName);
            if (spSite != null)
            {
                foreach (SPWeb spWeb in spSite.AllWebs)
                using (spWeb)
                {
                    // Only webs with their own role assignments are touched; inheriting webs are
                    // left as they are.
                    if (spWeb.HasUniqueRoleAssignments)
                    {
                        // Remembered so the web's own setting is restored on both the success path
                        // and the failure path.
                        var allowUnSafeUpdated = spWeb.AllowUnsafeUpdates;
                        spWeb.AllowUnsafeUpdates = true;
                        try
                        {
                            // ToArray is called on each line, so each removal receives its own
                            // array of the same logins.
                            spWeb.AllUsers.RemoveCollection(loginNames.ToArray());
                            spWeb.SiteUsers.RemoveCollection(loginNames.ToArray());
                        }
                        catch (Exception)
                        {
                            // On failure (also a login already removed through an earlier web) the
                            // web is skipped without Update; AllowUnsafeUpdates is restored.
                            spWeb.AllowUnsafeUpdates = allowUnSafeUpdated;
                            continue;
                        }
                        spWeb.Update();
                        spWeb.AllowUnsafeUpdates = allowUnSafeUpdated;
                    }
                }
                // A login still among the site users after the removals is logged as Failure,
                // every other one as Successful.
                var remaining = spSite.RootWeb.SiteUsers.Cast<SPUser>().Select(user => user.LoginName).ToList();
                // The match is case-insensitive: with logins ["D\\a", "D\\b"] and remaining
                // ["d\\a"], D\\a is logged as Failure and D\\b as Successful.
                LogDetailInfos.AddRange(loginNames.Cast<string>().Select(login => new PermissionOperationLogDetailInfo
                                                                                      {
                                                                                          AccountName = login,
                                                                                          Id = Guid.NewGuid(),
                                                                                          ResultType =
                                                                                              remaining.Contains(login, StringComparer.OrdinalIgnoreCase) ? OperationResultType.Failure : OperationResultType.Successful,
                                                                                          ScopeName = scopeName
                                                                                      }));
                // Disposed here because this SPSite is opened by GetSPSite and is not wrapped in a
                // using block.
                spSite.Dispose();
            }

            foreach (var logDetailInfo in LogDetailInfos)
            {
                logDetailInfo.OperationLogInfo = operationLogInfo;
                logDetailInfo.Save();
            }

            // Callers get the saved operation log's Id, through which the per-login details saved
            // above can be found.
            return operationLogInfo.Id;
        }

        [NotThrowException]
        [SPDoesNotCatchAccessDeniedException]
        [ElevatePrivilege]
        [LogException]
        public Collection<DeadUserInfo> GetSiteCollectionDeadUsers(Guid siteId, bool deleted, bool disabled)
        {
            // Keys are directory domain names; each value is a List<SPUser> with no login repeated
            // across the whole table.
            var siteUsers = GetSiteUsers(siteId);
            var result = new Collection<DeadUserInfo>();

            foreach (string domainName in siteUsers.Keys)
            {
                Hashtable validUsers;

                try
                {
                    // The second argument is the negation of the deleted flag, so the shape of the
                    // returned table depends on which mode was asked for.
                    validUsers = ADUserUtility.GetAllUserAndGroupWithState(domainName, (!deleted));
                }
                catch (Exception)
                {
                    validUsers = null;
                    // A domain whose lookup throws is skipped entirely, and none of its users
                    // appear in the result.
                    continue;
                }

                // A null or empty table also skips the domain; this keeps every user from being
                // reported as deleted when the directory returns nothing.
                if ((validUsers != null) && (validUsers.Count > 0))
                {
                    var unVaildUsers = siteUsers[domainName] as List<SPUser>;

                    if ((unVaildUsers != null) && (unVaildUsers.Count > 0))
                    {
                        foreach (SPUser spUser in unVaildUsers)
                        {
                            // When deleted is false, the disabled argument is not read: every user
                            // found in the table is reported as Disabled.
                            if (!deleted)
                            {
                                if (validUsers.ContainsKey(ADUtility.GetUserName(spUser.LoginName)))
                                {
                                    result.Add(new DeadUserInfo
                                                   {
                                                       LoginName = spUser.LoginName,
                                                       DisplayName = spUser.Name,
                                                       Sid = spUser.Sid,
                                                       UserType = DeadUserType.Disabled.ToString(),
                                                       IsDomainGroup = spUser.IsDomainGroup
                                                   });
                                }
                            }
                            else
                            {
                                // When deleted is true, a user missing from the table is reported
                                // as Deleted.
                                if (!validUsers.ContainsKey(ADUtility.GetUserName(spUser.LoginName)))
                                {
                                    result.Add(new DeadUserInfo
                                                   {
                                                       LoginName = spUser.LoginName,
                                                       DisplayName = spUser.Name,
                                                       Sid = spUser.Sid,
                                                       UserType = DeadUserType.Deleted.ToString(),
                                                       IsDomainGroup = spUser.IsDomainGroup
                                                   });
                                }
                                else
                                {
                                    // A user present in the table is reported as Disabled only if
                                    // disabled was requested, the table value for the user is
                                    // true, and the user is not a domain group; for example, a
                                    // user mapped to false is not reported.
                                    if (disabled &&
                                        (bool)validUsers[ADUtility.GetUserName(spUser.LoginName)] && !spUser.IsDomainGroup)
                                    {
                                        result.Add(new DeadUserInfo
                                                       {
                                                           LoginName = spUser.LoginName,
                                                           DisplayName = spUser.Name,
                                                           Sid = spUser.Sid,
                                                           UserType = DeadUserType.Disabled.ToString(),
                                                           IsDomainGroup = spUser.IsDomainGroup
                                                       });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks every web in the site collection and disposes each one in turn; the shared
        /// loginNames list keeps the first occurrence of a login across all webs.
        /// </summary>
        private Hashtable GetSiteUsers(Guid siteId)
        {
            var hashTable = new Hashtable();
            var loginNames = new List<string>();

            using (var spSite = new SPSite(siteId))
            {
                foreach (SPWeb spWeb in spSite.AllWebs)
                using (spWeb)
                {
                    // Only webs with unique role assignments are read, which matches the webs that
                    // RemoveSiteCollectionDeadUsers changes.
                    if (spWeb.HasUniqueRoleAssignments )
                    {
                        foreach (SPUser spUser in spWeb.SiteUsers)
                        {
                            AppendToUser(loginNames, spUser, hashTable);
                        }

                        // Members of the web's SharePoint groups are gathered too, so users
                        // reached only through a group are included.
                        foreach (SPGroup spGroup in spWeb.Groups)
                        {
                            foreach (SPUser spUser in spGroup.Users)
                            {
                                AppendToUser(loginNames, spUser, hashTable);
                            }
                        }
                    }
                }
            }

            return hashTable;
        }

        /// <summary>
        /// Adds the user to the list of its directory domain, creating that list on first use,
        /// unless the user is filtered out or its login was already added.
        /// </summary>
        private static void AppendToUser(List<string> loginNames, SPUser spUser, Hashtable hashTable)
        {
            // A non-empty Sid of at most 10 characters causes the user to be skipped; an empty Sid
            // passes this check.
            if (spUser.Sid.Length != 0 && spUser.Sid.Length <= 10)
            {
                return;
            }

            // For a domain group whose login contains "s-" (in any case), the domain is taken from
            // the display name; otherwise it is taken from the login name.
            var adDomainName = spUser.IsDomainGroup &&
                               (spUser.LoginName.IndexOf("s-", StringComparison.CurrentCultureIgnoreCase) != -1)
                                   ? ADUtility.GetDomainName(spUser.Name)
                                   : ADUtility.GetDomainName(spUser.LoginName);

            // Users with no resolvable domain are dropped, since they cannot be checked against
            // any directory.
            if ((adDomainName == null) || (adDomainName.Length == 0))
            {
                return;
            }

            if (!hashTable.ContainsKey(adDomainName))
            {
                hashTable.Add(adDomainName, new List<SPUser>());
            }

            var spUsers = hashTable[adDomainName] as List<SPUser>;

            // List.Contains compares case-sensitively, so logins that differ only in case are both
            // kept.
            if (!loginNames.Contains(spUser.LoginName))
            {
                spUsers.Add(spUser);
                loginNames.Add(spUser.LoginName);
            }
        }

        /// <summary>
        /// Opening succeeds only when the root web exists; any failure, including a missing root
        /// web, is turned into a Failure log detail and a null return.
        /// </summary>
        private SPSite GetSPSite(Guid siteId, string scopeName)
        {
            try
            {
                var spSite = new SPSite(siteId);
                if (!spSite.RootWeb.Exists) throw new Exception();

                return spSite;
            }
            catch (Exception)
            {
                LogDetailInfos.Add(new PermissionOperationLogDetailInfo
                                       {
                                           Id = Guid.NewGuid(),
                                           ResultType = OperationResultType.Failure,
                                           Message =
                                               string.Format(
                                                   ElriFen.PermissionTracking.BLL.Resources.DomainResource.Log_InvalidSite,
                                                   scopeName),
                                           ScopeName = scopeName
                                       });
                return null;
            }
        }
    }
}
