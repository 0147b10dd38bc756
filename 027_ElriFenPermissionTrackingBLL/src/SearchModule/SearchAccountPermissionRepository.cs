/*
 * Finds where an account, given as a site group name or a user login, holds permissions under a
 * web, a list or a folder, by running SQL directly against the site's content database. Each
 * public method resolves the account to a set of principal IDs, then picks a query from
 * SqlConstants by scope level, by whether items are included, and by all versus only unique
 * permissions. InternalGetSearchAccountPermission runs that query with paging bounds and reads two
 * result sets. The first gives the matching securable objects, and the second gives permission
 * levels keyed by scope ID, which are grouped and attached to the objects with the same scope ID.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Microsoft.SharePoint;
using ElriFen.ActiveDirectory.Entity.ADObject;
using ElriFen.ActiveDirectory.ServiceUtility;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents;
using ElriFen.PermissionTracking.BLL.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.SearchModule;

namespace ElriFen.PermissionTracking.BLL.SearchModule
{
    public class SearchAccountPermissionRepository
    {
        #region GetPermission
        public SearchAccountPermissionResult GetSearchWebAccountPermission(Guid siteId, Guid webId, string accountName, int startIndex, int endIndex, bool isContainItems, PermissionType permissionType)
        {
            Principal principal;
            var principalIds = GetPrinciplIds(siteId, webId, accountName, out principal);

            var commandText = string.Empty;
            // isContainItems picks the ...ToItem query family and false picks ...ToFolder. Within
            // a family, permissionType picks the All or the Unique text. Any other permissionType
            // leaves commandText as an empty string.
            if(isContainItems)
            {
                switch(permissionType)
                {
                    case PermissionType.AllPermission:
                        commandText = SqlConstants.GetAllWebToItemSql(principalIds);
                        break;
                    case PermissionType.OnlyUniquePermission:
                        commandText = SqlConstants.GetUniqueWebToItemSql(principalIds);
                        break;
                }
            }
            else
            {
                switch(permissionType)
                {
                    case PermissionType.AllPermission:
                        commandText = SqlConstants.GetAllWebToFolderSql(principalIds);
                        break;
                    case PermissionType.OnlyUniquePermission:
                        commandText = SqlConstants.GetUniqueWebToFolderSql(principalIds);
                        break;
                }
            }

            return InternalGetSearchAccountPermission(siteId, webId, Guid.Empty, Guid.Empty, startIndex, endIndex, commandText, principal);
        }

        public SearchAccountPermissionResult GetSearchListAccountPermission(Guid siteId, Guid webId, Guid listId, string accountName, int startIndex, int endIndex, bool isContainItems, PermissionType permissionType)
        {
            Principal principal;
            var principalIds = GetPrinciplIds(siteId, webId, accountName, out principal);

            var commandText = string.Empty;
            if(isContainItems)
            {
                switch(permissionType)
                {
                    case PermissionType.AllPermission:
                        commandText = SqlConstants.GetAllListToItemSql(principalIds);
                        break;
                    case PermissionType.OnlyUniquePermission:
                        commandText = SqlConstants.GetUniqueListToItemSql(principalIds);
                        break;
                }
            }
            else
            {
                switch(permissionType)
                {
                    case PermissionType.AllPermission:
                        commandText = SqlConstants.GetAllListToFolderSql(principalIds);
                        break;
                    case PermissionType.OnlyUniquePermission:
                        commandText = SqlConstants.GetUniqueListToFolderSql(principalIds);
                        break;
                }
            }

            return InternalGetSearchAccountPermission(siteId, webId, listId, Guid.Empty, startIndex, endIndex, commandText, principal);
        }

        public SearchAccountPermissionResult GetSearchFolderAccountPermission(Guid siteId, Guid webId, Guid listId, Guid folderId, string accountName, int startIndex, int endIndex, bool isContainItems, PermissionType permissionType)
        {
            Principal principal;
            var principalIds = GetPrinciplIds(siteId, webId, accountName, out principal);

            var commandText = string.Empty;
            if(isContainItems)
            {
                switch(permissionType)
                {
                    case PermissionType.AllPermission:
                        commandText = SqlConstants.GetAllFolderToItemSql(principalIds);
                        break;
                    case PermissionType.OnlyUniquePermission:
                        commandText = SqlConstants.GetUniqueFolderToItemSql(principalIds);
                        break;
                }
            }
            else
            {
                switch(permissionType)
                {
                    case PermissionType.AllPermission:
                        commandText = SqlConstants.GetAllFolderToFolderSql(principalIds);
                        break;
                    case PermissionType.OnlyUniquePermission:
                        commandText = SqlConstants.GetUniqueFolderToFolderSql(principalIds);
                        break;
                }
            }

            return InternalGetSearchAccountPermission(siteId, webId, listId, folderId, startIndex, endIndex, commandText, principal);
        }

        /// <summary>
        /// Two SPSite handles are used, one here and one in GetPrinciplIds, so the account is
        /// resolved before the database is opened.
        /// </summary>
        private SearchAccountPermissionResult InternalGetSearchAccountPermission(Guid siteId, Guid webId, Guid listId, Guid folderId, int startIndex, int endIndex, string commandText, Principal principal)
        {
            var result = new List<SearchAccountPermission>();

            using(var site = new SPSite(siteId))
            {
                var pathPrefix = string.Empty;
                using(var webPath = site.OpenWeb())
                {
                    pathPrefix = webPath.Url;
                    var serverRelativeUrl = site.ServerRelativeUrl;
                    if(pathPrefix.EndsWith(serverRelativeUrl))
                    {
                        pathPrefix = pathPrefix.Substring(0, pathPrefix.Length - serverRelativeUrl.Length);
                    }
                }

                using(var conn = new SqlConnection(GetConnectionString(site)))
                {
                    conn.Open();

                    // This maps each scope ID to all of its permission levels read from the second
                    // result set.
                    IDictionary<Guid, IList<SearchPermissionLevel>> principalLevels = new Dictionary<Guid, IList<SearchPermissionLevel>>();

                    var cmd = new SqlCommand(commandText, conn);
                    // The timeout is 3600 seconds, one hour, for queries over a whole content
                    // database.
                    cmd.CommandTimeout = 3600;
                    // All six parameters are always bound, whichever query text was chosen, and
                    // their names must match the placeholders in the SqlConstants texts.
                    cmd.Parameters.Add("@SiteId", System.Data.SqlDbType.UniqueIdentifier);
                    cmd.Parameters["@SiteId"].Value = siteId;
                    cmd.Parameters.Add("@WebId", System.Data.SqlDbType.UniqueIdentifier);
                    cmd.Parameters["@WebId"].Value = webId;
                    cmd.Parameters.Add("@ListId", System.Data.SqlDbType.UniqueIdentifier);
                    cmd.Parameters["@ListId"].Value = listId;
                    cmd.Parameters.Add("@FolderId", System.Data.SqlDbType.UniqueIdentifier);
                    cmd.Parameters["@FolderId"].Value = folderId;
                    cmd.Parameters.Add("@StartIndex", System.Data.SqlDbType.Int);
                    cmd.Parameters["@StartIndex"].Value = startIndex;
                    cmd.Parameters.Add("@EndIndex", System.Data.SqlDbType.Int);
                    cmd.Parameters["@EndIndex"].Value = endIndex;

                    using (var reader = cmd.ExecuteReader())
                    {
                        // First result set: each row becomes one SearchAccountPermission, and its
                        // server URL is built from pathPrefix.
                        while (reader.Read())
                        {
                            result.Add(PopulatorSearchAccountPermission(reader, pathPrefix, principal));
                        }

                        // Second result set: column 0 is the scope ID. Several rows for the same
                        // scope are appended to one shared list.
                        reader.NextResult();
                        while (reader.Read())
                        {
                            var scopeId = reader.GetGuid(0);
                            IList<SearchPermissionLevel> levels;
                            if (principalLevels.ContainsKey(scopeId))
                            {
                                levels = principalLevels[scopeId];
                            }
                            else
                            {
                                levels = new List<SearchPermissionLevel>();
                                principalLevels.Add(scopeId, levels);
                            }

                            levels.Add(PopulatorSearchPermissionLevel(reader));
                        }

                        // Results are joined to levels by ScopeId. A result whose scope has no
                        // level rows keeps its PermissionLevels unchanged.
                        foreach (var item in result)
                        {
                            if (principalLevels.ContainsKey(item.ScopeId))
                            {
                                item.PermissionLevels = principalLevels[item.ScopeId];
                            }
                        }
                    }
                }
            }

            // AccountName is the resolved principal's LoginName, which can differ from the
            // accountName the caller passed.
            return new SearchAccountPermissionResult
            {
                ResultType = ResultType.Succeed,
                SearchAccountPermissions = result,
                AccountName = principal.LoginName,
            };
        }

        /// <summary>
        /// Reads columns 1 to 7 of the second result set, and null strings become null through
        /// Convert.
        /// </summary>
        private SearchPermissionLevel PopulatorSearchPermissionLevel(SqlDataReader reader)
        {
            return new SearchPermissionLevel
            {
                PrincipalId = reader.GetInt32(1),
                GrantPermissionType = (GrantPermissionType)reader.GetInt32(2),
                LoginName = Convert(reader.GetSqlString(3)),
                DispalyName = Convert(reader.GetSqlString(4)),
                IsDomainGroup = reader.GetBoolean(5),
                GroupTitle = Convert(reader.GetSqlString(6)),
                RoleTitle = Convert(reader.GetSqlString(7)),
            };
        }

        /// <summary>
        /// Column layout: 0 web ID, 1 scope ID, 2 path, 3 level, 4 title, 5 list ID, 6 item unique
        /// ID, 7 item ID, 8 unique flag. A null list or item GUID becomes Guid.Empty, and a null
        /// item ID becomes -1.
        /// </summary>
        private SearchAccountPermission PopulatorSearchAccountPermission(SqlDataReader reader, string pathPrefix, Principal principal)
        {
            var accountPermission = new SearchAccountPermission();
            accountPermission.WebId = reader.GetGuid(0);
            accountPermission.ScopeId = reader.GetGuid(1);
            var path = reader.GetString(2);
            accountPermission.ServerUrl = string.IsNullOrEmpty(path) ? pathPrefix : string.Format("{0}/{1}", pathPrefix, path);
            accountPermission.DataType = (SearchLevel)reader.GetInt32(3);
            accountPermission.Title = Convert(reader.GetSqlString(4));
            accountPermission.ListId = Convert(reader.GetSqlGuid(5));
            accountPermission.ItemUniqueId = Convert(reader.GetSqlGuid(6));
            accountPermission.ItemId = Convert(reader.GetSqlInt32(7));
            // A flag equal to 1 means unique, and any other value is reported as inherited.
            if (reader.GetInt32(8) == 1)
            {
                accountPermission.PermissionType = SystemInterface.SearchModule.PermissionType.OnlyUniquePermission;
            }
            else
            {
                accountPermission.PermissionType = SystemInterface.SearchModule.PermissionType.InheritedPermission;
            }
            // Every row carries the searched principal rather than a principal from the query.
            accountPermission.PrincipalId = principal.Id;
            accountPermission.PrincipalName = principal.LoginName;
            return accountPermission;
        }
        #endregion

        #region  Util
        /// <summary>
        /// The name is first looked up as a site group. If that lookup throws, it is resolved as a
        /// user through PrincipalUtility.EnsureUser. AllowUnsafeUpdates is switched on for the
        /// lookups, and the earlier value is put back before the web is disposed.
        /// </summary>
        private int[] GetPrinciplIds(Guid siteId, Guid webId, string accountName, out Principal principal)
        {
            var ids = new List<int>();
            using (var site = new SPSite(siteId))
            {
                using (var web = site.OpenWeb(webId))
                {
                    var allowUnsafeUpdates = web.AllowUnsafeUpdates;
                    web.AllowUnsafeUpdates = true;
                    SPPrincipal sPPrincipal;
                    try
                    {
                        sPPrincipal = web.SiteGroups[accountName];
                    }
                    catch
                    {
                        sPPrincipal = PrincipalUtility.EnsureUser(web, accountName);
                    }

                    principal = new Principal(sPPrincipal);
                    // The resolved principal's own ID is always the first entry.
                    ids.Add(principal.Id);

                    // For a Windows user, the IDs of site users that are domain groups are added
                    // too. This happens when the login is authenticated users, "true" or "windows"
                    // (checked case-insensitively) and the principal is not a domain group, or
                    // when the user belongs to the group by SID. An ID that meets both checks is
                    // added twice.
                    if (principal.SharePointPrincipalType == SharePointPrincipalType.User &&
                        principal.AuthenticationType == AuthenticationType.Windows)
                    {
                        var userObj = new UserObject(principal.LoginName);

                        foreach (SPUser user in web.SiteUsers)
                        {
                            var p = new Principal(user);
                            // An exception while checking one site user is swallowed, and the loop
                            // goes on with the next user.
                            try
                            {
                                if (user.IsDomainGroup)
                                {
                                    // When a domain group has no SID, its login name is used as
                                    // the value to match.
                                    var sid = string.IsNullOrEmpty(user.Sid) ? p.LoginName : user.Sid;
                                    if (("NT AUTHORITY\\authenticated users".Equals(p.LoginName, StringComparison.OrdinalIgnoreCase) && !principal.IsDomainGroup) ||
                                       ("true".Equals(p.LoginName, StringComparison.OrdinalIgnoreCase) && !principal.IsDomainGroup) ||
                                       ("windows".Equals(p.LoginName, StringComparison.OrdinalIgnoreCase)) && !principal.IsDomainGroup)
                                    {
                                        ids.Add(user.ID);
                                    }

                                    if (userObj.BelongsToGroupBySid(sid))
                                    {
                                        ids.Add(user.ID);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    web.AllowUnsafeUpdates = allowUnsafeUpdates;
                }
            }

            return ids.ToArray();
        }

        /// <summary>
        /// The connection goes to the content database that holds this site.
        /// </summary>
        private string GetConnectionString(SPSite site)
        {
            return site.ContentDatabase.DatabaseConnectionString;
        }

        /// <summary>
        /// A database NULL becomes Guid.Empty.
        /// </summary>
        private Guid Convert(SqlGuid guid)
        {
            if (guid.IsNull)
            {
                return Guid.Empty;
            }

            return guid.Value;
        }

        /// <summary>
        /// A database NULL becomes -1, for example for an ItemId on a row that is not an item.
        /// </summary>
        private int Convert(SqlInt32 int32)
        {
            if (int32.IsNull)
            {
                return -1;
            }

            return int32.Value;
        }

        /// <summary>
        /// A database NULL becomes a null string, not an empty one.
        /// </summary>
        private string Convert(SqlString sqlString)
        {
            if (sqlString.IsNull)
            {
                return null;
            }

            return sqlString.Value;
        }
        #endregion
    }
}
