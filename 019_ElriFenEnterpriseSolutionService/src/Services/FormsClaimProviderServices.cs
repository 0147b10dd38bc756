/*
 * Exposes a SharePoint-hosted service that resolves names to principals, ensures users on a web,
 * adds users to SharePoint groups and lists every group a user belongs to. Public operations run
 * against a site identified by GUID, and most of them run under elevated privileges with
 * AllowUnsafeUpdates switched on, then restore the flag. Forms names are resolved through the
 * farm's forms claim provider, which is found by reflection. GetGroupsFromUser merges three
 * sources: nested Active Directory groups found over LDAP, role-provider roles for forms users,
 * and SharePoint groups reached through the user or matching domain-group entries. Most helpers
 * swallow exceptions and return null, false or an empty collection.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.ServiceModel.Activation;
using System.Text;
using System.Web.Security;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Administration.Claims;
using Microsoft.SharePoint.Client.Services;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.EnterpriseSolution.Services.Contracts;

namespace ElriFen.EnterpriseSolution.Services.Services
{
    /// <summary>
    /// Requiring ASP.NET compatibility means the host must run WCF with ASP.NET compatibility
    /// enabled, which gives the operations access to the SharePoint request context.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [BasicHttpBindingServiceMetadataExchangeEndpointAttribute]
    public class FormsClaimProviderServices : IFormsClaimProvider
    {
        #region IFormsClaimProvider members

        /// <summary>
        /// Runs under the caller's own identity, not elevated. It returns the first match whose
        /// provider name is "Forms", or null when nothing matches or no forms provider is found.
        /// </summary>
        public PrincipalInfo ResolvePrincipal(Guid siteId, string principalName, FormPrincipalType formPrincipalType)
        {
            PrincipalInfo info = null;
            using (SPSite site = new SPSite(siteId))
            {
                // The Default zone URL is the context for claim provider lookup and resolution,
                // whatever zone the caller came in on.
                Uri contextUri = site.WebApplication.GetResponseUri(SPUrlZone.Default);
                // The same FormPrincipalType mapping feeds both the entity types and the provider
                // lookup. For example, All yields User|SecurityGroup, so both member and role
                // entity types are searched.
                string[] entityTypes = SPClaimEntityTypes.ConvertFromPrincipalType(contextUri, GetPrincipalType(formPrincipalType));
                SPFormsClaimProvider formsClaimProvider = GetFormsClaimProvider(contextUri, SPClaimProviderOperationOptions.AllowFormsAuthenticationOnly, GetPrincipalType(formPrincipalType));
                PickerEntity[] pickerEntities = null;
                if (formsClaimProvider != null)
                {
                    pickerEntities = formsClaimProvider.Resolve(contextUri, entityTypes, principalName);
                }
                if (pickerEntities != null && pickerEntities.Length > 0)
                {
                    foreach (PickerEntity pickerEntity in pickerEntities)
                    {
                        // Only the first entity from the forms provider is used, and any later
                        // matches are ignored.
                        if ("Forms".Equals(pickerEntity.ProviderName))
                        {
                            SPPrincipalType principalType = SPPrincipalType.User;
                            // A "FormsRole" entity becomes a SecurityGroup and any other forms
                            // entity becomes a User. The ID is -1 because the principal is
                            // resolved but not added to the site.
                            if ("FormsRole".Equals(pickerEntity.EntityType))
                            {
                                principalType = SPPrincipalType.SecurityGroup;
                            }
                            info = new PrincipalInfo(pickerEntity.Key, pickerEntity.DisplayText, -1, principalType);
                            break;
                        }
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Resolution runs against the root web of the site. Any name EnsureUser accepts returns a
        /// user or domain group with its site user ID. When that fails, the name is looked up as a
        /// site group.
        /// </summary>
        public PrincipalInfo ResolveAllPrincipal(Guid siteId,string principalName)
        {
            PrincipalInfo info = null;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite site = new SPSite(siteId))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        // The original AllowUnsafeUpdates value is saved so it can be put back
                        // after both lookups. EnsureUser writes to the web, so the flag has to be
                        // on during a GET-style request.
                        bool allowUnsafeUpdates = web.AllowUnsafeUpdates;
                        web.AllowUnsafeUpdates = true;
                        SPUser user = null;
                        try
                        {
                            // An exception here, for example from an unknown login, is swallowed
                            // so that the site-group fallback below still runs.
                            user = web.EnsureUser(principalName);
                        }
                        catch (Exception)
                        {
                        }
                        if (user != null)
                        {
                            if (user.IsDomainGroup)
                            {
                                info = new PrincipalInfo(user.LoginName, user.Name, user.ID, SPPrincipalType.SecurityGroup);
                            }
                            else
                            {
                                info = new PrincipalInfo(user.LoginName, user.Name, user.ID, SPPrincipalType.User);
                            }
                        }
                        else
                        {
                            try
                            {
                                // The SiteGroups indexer throws when no group has this name. The
                                // catch then leaves info null, so the method returns null rather
                                // than an error.
                                SPGroup group = web.SiteGroups[principalName];
                                info = new PrincipalInfo(group.LoginName, group.Name, group.ID, SPPrincipalType.SharePointGroup);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        web.AllowUnsafeUpdates = allowUnsafeUpdates;
                    }
                }
            });
            return info;
        }

        /// <summary>
        /// Always throws NotSupportedException, so callers cannot use this contract member.
        /// </summary>
        public IList<PrincipalInfo> SearchPrincipal(Guid siteId,string principalName, FormPrincipalType formPrincipalType, int maxCount, out bool reachMaxCount)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ensures the login on the given web and returns it with its site user ID. Any failure
        /// returns null. The finally block restores AllowUnsafeUpdates even when EnsureUser throws.
        /// </summary>
        public PrincipalInfo EnsureUser(Guid siteId, Guid webId, string loginName)
        {
            PrincipalInfo info = null;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite site = new SPSite(siteId))
                {
                    using (SPWeb web = site.OpenWeb(webId))
                    {
                        bool allowUnsafeUpdates = web.AllowUnsafeUpdates;
                        try
                        {
                            web.AllowUnsafeUpdates = true;
                            SPUser user = web.EnsureUser(loginName);
                            info = new PrincipalInfo(user.LoginName, user.Name, user.ID, GetPrincipalType(user));
                        }
                        catch
                        {
                        }
                        finally
                        {
                            web.AllowUnsafeUpdates = allowUnsafeUpdates;
                        }
                    }
                }
            });
            return info;
        }

        /// <summary>
        /// Gets the claim providers for the context through the manager's non-public
        /// GetClaimProvidersForContext overload that takes (Uri, options,
        /// IEnumerable&lt;string&gt;). It returns the first provider that supports Resolve and is
        /// an SPFormsClaimProvider. The principalType argument does not take part in the lookup.
        /// </summary>
        private SPFormsClaimProvider GetFormsClaimProvider(Uri contextUri, SPClaimProviderOperationOptions mode, SPPrincipalType principalType)
        {
            SPClaimProviderManager manager = SPClaimProviderManager.Local;
            // Reflection binds to the exact parameter signature. If no such non-public instance
            // method exists, methodInfo is null and the method falls through to return null.
            var methodInfo = manager.GetType().GetMethod("GetClaimProvidersForContext", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(Uri), typeof(SPClaimProviderOperationOptions), typeof(IEnumerable<string>) }, null);
            IEnumerable<SPClaimProvider> providers = null;

            if (methodInfo != null)
            {
                // Passing null as the third argument leaves the provider list unfiltered by name,
                // so every provider valid for the context and mode comes back.
                object value = methodInfo.Invoke(manager, new object[] { contextUri, mode, null });
                if (value != null)
                {
                    providers = (IEnumerable<SPClaimProvider>)value;
                }
            }

            if (providers != null)
            {
                foreach (SPClaimProvider claimProvider in providers)
                {
                    if (claimProvider.SupportsResolve && claimProvider is SPFormsClaimProvider)
                    {
                        return claimProvider as SPFormsClaimProvider;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the contract enum to SharePoint flags: Member gives User, Role gives SecurityGroup,
        /// and All gives both OR'd together. Any other value gives None.
        /// </summary>
        private SPPrincipalType GetPrincipalType(FormPrincipalType formPrincipalType)
        {
            SPPrincipalType principalType = SPPrincipalType.None;
            if (formPrincipalType == FormPrincipalType.Member)
            {
                principalType = SPPrincipalType.User;
            }
            else if (formPrincipalType == FormPrincipalType.Role)
            {
                principalType =SPPrincipalType.SecurityGroup;
            }
            else if (formPrincipalType == FormPrincipalType.All)
            {
                principalType = SPPrincipalType.User | SPPrincipalType.SecurityGroup;
            }
            return principalType;
        }

        /// <summary>
        /// Domain groups held as SPUser entries report IsDomainGroup, so they map to SecurityGroup
        /// and everything else maps to User.
        /// </summary>
        private SPPrincipalType GetPrincipalType(SPUser user)
        {
            if (!user.IsDomainGroup)
            {
                return SPPrincipalType.User;
            }
            return SPPrincipalType.SecurityGroup;
        }

        /// <summary>
        /// Same three-way mapping as GetPrincipalType, but onto principal sources: Member gives
        /// MembershipProvider, Role gives RoleProvider, All gives both, and anything else gives
        /// None.
        /// </summary>
        private SPPrincipalSource GetPrincipalSource(FormPrincipalType formPrincipalType)
        {
            SPPrincipalSource principalSource = SPPrincipalSource.None;
            if (formPrincipalType == FormPrincipalType.Member)
            {
                principalSource = SPPrincipalSource.MembershipProvider;
            }
            else if (formPrincipalType == FormPrincipalType.Role)
            {
                principalSource = SPPrincipalSource.RoleProvider;
            }
            else if (formPrincipalType == FormPrincipalType.All)
            {
                principalSource = SPPrincipalSource.RoleProvider | SPPrincipalSource.MembershipProvider;
            }
            return principalSource;
        }

        /// <summary>
        /// Returns true only when the user is ensured, the group is found by ID and the user is
        /// added. Any exception, such as a missing groupId, gives false. The flag is restored in
        /// finally.
        /// </summary>
        public bool AddUser(Guid siteId, Guid webId, int groupId, string loginName)
        {
            bool success = false;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite site = new SPSite(siteId))
                {
                    using (SPWeb web = site.OpenWeb(webId))
                    {
                        bool allowUnsafeUpdates = web.AllowUnsafeUpdates;
                        web.AllowUnsafeUpdates = true;
                        try
                        {
                            SPUser user = web.EnsureUser(loginName);
                            SPGroup group = web.SiteGroups.GetByID(groupId);
                            group.AddUser(user);
                            success = true;
                        }
                        catch
                        {
                            success = false;
                        }
                        finally
                        {
                            web.AllowUnsafeUpdates = allowUnsafeUpdates;
                        }
                    }
                }
            });
            return success;
        }

        /// <summary>
        /// Builds the user's Active Directory group names by LDAP and appends each group's account
        /// name to sids. It needs both a SID and a domain taken from a DOMAIN\name login.
        /// Otherwise, or if the directory search fails, it returns an empty array and sids is
        /// unchanged.
        /// </summary>
        private string[] GetDomainGroupsFromUser(SPUser user, IList<string> sids)
        {
            string sid = string.Empty;
            string loginName = string.Empty;
            string domainName = string.Empty;
            // A SID on the SPUser takes priority, and then the login name is used as-is for the
            // domain split below.
            if (!string.IsNullOrEmpty(user.Sid))
            {
                sid = user.Sid;
                loginName = user.LoginName;
            }
            if (string.IsNullOrEmpty(sid))
            {
                // Without a SID, the binary ID is read as UTF-8. When it carries either checked
                // prefix, the rest after that prefix is taken as the SID. Both prefixes have the
                // same length, so one Substring length serves both.
                string userId = Encoding.UTF8.GetString(user.GetBinaryId());
                if (userId.StartsWith("i:0).w|") || userId.StartsWith("c:0+.w|"))
                {
                    sid = userId.Substring("i:0).w|".Length);
                }
                // The domain is later taken from loginName, so the claim prefix is stripped. For
                // the other prefix the display name is used instead.
                if (user.LoginName.StartsWith("i:0#.w|"))
                {
                    loginName = user.LoginName.Substring("i:0#.w|".Length);
                }
                else if (user.LoginName.StartsWith("c:0+.w|"))
                {
                    loginName = user.Name;
                }
            }

            int endIndex = loginName.IndexOf("\\");
            if (endIndex > 0)
            {
                domainName = loginName.Substring(0, endIndex);
            }

            IList<string> result = new List<string>();
            if (!string.IsNullOrEmpty(sid) && !string.IsNullOrEmpty(domainName))
            {
                string ldapPath = string.Format(@"LDAP://{0}", domainName);
                using (DirectoryEntry de = new DirectoryEntry(ldapPath))
                {
                    using (DirectorySearcher deSearch = new DirectorySearcher(de))
                    {
                        try
                        {
                            // The SID is escaped before going into the filter so that backslash,
                            // star, parentheses or NUL in it cannot change the filter's structure.
                            deSearch.Filter = string.Format("(objectSid={0})", EscapeLdapFilterValue(sid));
                            deSearch.PropertiesToLoad.Add("memberOf");
                            SearchResult searchResult = deSearch.FindOne();
                            // If FindOne finds nothing, searchResult is null and the exception is
                            // swallowed, so the result stays empty.
                            ResultPropertyValueCollection resultPropertyValues = searchResult.Properties["memberOf"];
                            if (resultPropertyValues != null)
                            {
                                string groupName;
                                // Each direct memberOf DN is reduced to its CN and added, then
                                // searched recursively for nested groups and SIDs. Direct groups
                                // are added without a duplicate check, while nested ones are
                                // checked.
                                foreach (var memberOf in resultPropertyValues)
                                {
                                    groupName = FormatDomainGroups(memberOf.ToString());
                                    result.Add(groupName);
                                    GetDomainGroups(de, groupName, result, sids);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            //doNothing
                        }
                    }
                }
            }

            // Copies the list into an array in insertion order: direct groups first, each followed
            // by the nested groups found beneath it.
            string[] resultStr = new string[result.Count];
            {
                int count = 0;
                foreach (var groupName in result)
                {
                    resultStr[count++] = groupName.ToString();
                }
                return resultStr;
            }

        }

        /// <summary>
        /// Finds the group whose cn equals searchVal under the same directory root and recurses
        /// into its parent groups. A name already in resultGroups is never searched again, which
        /// stops loops in cyclic group membership.
        /// </summary>
        private void GetDomainGroups(DirectoryEntry directoryEntry, string searchVal, IList<string> resultGroups, IList<string> sids)
        {
            using (DirectorySearcher deSearch = new DirectorySearcher(directoryEntry))
            {
                try
                {
                    deSearch.Filter = string.Format("(&(objectClass=group)({0}={1}))", "cn", EscapeLdapFilterValue(searchVal));
                    deSearch.PropertiesToLoad.Add("memberOf");
                    deSearch.PropertiesToLoad.Add("objectSID");
                    SearchResult searchResult = deSearch.FindOne();
                    ResultPropertyValueCollection resultPropertyValues = searchResult.Properties["memberOf"];
                    if (resultPropertyValues != null)
                    {
                        string groupName;
                        foreach (var memberOf in resultPropertyValues)
                        {
                            groupName = FormatDomainGroups(memberOf.ToString());
                            // This check is also the recursion guard. Without it, two groups that
                            // are members of each other would recurse until the stack overflowed.
                            if (!resultGroups.Contains(groupName))
                            {
                                resultGroups.Add(groupName);
                                GetDomainGroups(directoryEntry, groupName, resultGroups, sids);
                            }

                        }
                    }
                    // The group's SID is added after its parents have been walked, so sids lists
                    // the outermost groups before the one being searched. A missing objectSID
                    // throws and is swallowed, skipping only this group's SID.
                    object sidObj = searchResult.Properties["objectSID"][0];
                    sids.Add(PeopleEditor.GetAccountFromSid(sidObj as byte[]));
                }
                catch (Exception)
                {
                    //doNothing
                }

            }
        }

        /// <summary>
        /// Escapes the characters that are special in LDAP search filters (RFC 4515) as backslash
        /// plus two hex digits. For example, "a*(b)" becomes "a\2a\28b\29". Null or empty input is
        /// returned unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder builder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        builder.Append(@"\5c");
                        break;
                    case '*':
                        builder.Append(@"\2a");
                        break;
                    case '(':
                        builder.Append(@"\28");
                        break;
                    case ')':
                        builder.Append(@"\29");
                        break;
                    case '\0':
                        builder.Append(@"\00");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the value of the first CN component of a DN. For example,
        /// "CN=Sales,OU=Groups,DC=corp,DC=local" gives "Sales". The split is on every comma, and
        /// the DC value is collected but not returned.
        /// </summary>
        private string FormatDomainGroups(string member)
        {
            string[] subMember = member.Split(',');
            string fieldCN = string.Empty, fieldDC = string.Empty;
            foreach (string part in subMember)
            {
                // The prefix test uses the trimmed part, but Substring cuts the untrimmed part.
                // This only matches when the component has no leading space, which holds for the
                // first component of a DN.
                if (string.IsNullOrEmpty(fieldCN) && part.Trim().StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                {
                    fieldCN = part.Substring("CN=".Length);
                }
                if (string.IsNullOrEmpty(fieldDC) && part.Trim().StartsWith("DC=", StringComparison.OrdinalIgnoreCase))
                {
                    fieldDC = part.Substring("DC=".Length);
                }
            }
            return fieldCN;
        }

        /// <summary>
        /// For a forms claim login, splits the rest after the prefix at the first '|' into provider
        /// and user key. It then asks the zone's forms role provider for that user's roles. For
        /// example, "prov1|user1" gives provider "prov1" and key "user1".
        /// </summary>
        private string[] GetFormRolesFromUser(SPSite site, SPUser user, out string roleProvider)
        {
            string formUserKey = string.Empty;
            string formProvider = string.Empty;
            roleProvider = string.Empty;
            // A login without this prefix, or without a '|' after the first character, leaves
            // formUserKey or formProvider empty. In that case the method returns an empty array.
            if (user.LoginName.StartsWith("i:0#.f|"))
            {
                formUserKey = user.LoginName.Substring("i:0#.f|".Length);
                int index = formUserKey.IndexOf("|");
                if (index > 0)
                {
                    formProvider = formUserKey.Substring(0, index);
                    formUserKey = formUserKey.Substring(index + 1);
                }
            }

            string[] result = new string[0];
            if (site.WebApplication.UseClaimsAuthentication && !string.IsNullOrEmpty(formUserKey) && !string.IsNullOrEmpty(formProvider))
            {
                SPIisSettings iisSetting = null;
                try
                {
                    // Reading IIS settings for the site's zone can throw. If it does, iisSetting
                    // stays null and no roles are looked up.
                    iisSetting = site.WebApplication.IisSettings[site.Zone];
                }
                catch (Exception)
                {
                    //doNothing
                }
                if (iisSetting != null && iisSetting.FormsClaimsAuthenticationProvider != null)
                {
                    string formsClaimsAuthenticationRoleProvider = iisSetting.FormsClaimsAuthenticationProvider.RoleProvider;
                    // The out parameter is set whenever forms settings exist, even if the name is
                    // empty or no provider is registered under it.
                    roleProvider = formsClaimsAuthenticationRoleProvider;
                    if (!string.IsNullOrEmpty(formsClaimsAuthenticationRoleProvider))
                    {
                        // The role provider is looked up by the name configured on the web
                        // application zone, among the providers registered in this process's
                        // configuration. An unknown name gives null and no roles.
                        RoleProvider provider = Roles.Providers[formsClaimsAuthenticationRoleProvider];
                        if (provider != null)
                        {
                            result = provider.GetRolesForUser(formUserKey);
                        }
                    }

                    // A provider may return null, so this keeps the empty-array guarantee that
                    // callers rely on when they iterate.
                    if (result == null)
                    {
                        result = new string[0];
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a role claim login from provider and role name, with both in lower case. For
        /// example, ("RoleProv", "Admins") gives "c:0-.f|roleprov|admins". Callers compare this
        /// with OrdinalIgnoreCase.
        /// </summary>
        private string FormatFormUser(string provider, string name)
        {
            return string.Format("c:0-.f|{0}|{1}", provider.ToLower(), name.ToLower());
        }

        /// <summary>
        /// Ensures the user on the root web, then builds the list in this order: AD security
        /// groups, forms roles, then distinct SharePoint groups. SharePoint groups count when they
        /// are reached through the user itself or through site domain-group entries that match one
        /// of its AD groups or forms roles.
        /// </summary>
        public IList<PrincipalInfo> GetGroupsFromUser(Guid siteId, Guid webId, string name)
        {
            IList<PrincipalInfo> result = null;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite site = new SPSite(siteId))
                {
                    using (SPWeb web = site.OpenWeb())
                    {
                        result = new List<PrincipalInfo>();

                        // The flag is switched on so EnsureUser can add the user. It is not
                        // restored here, and an EnsureUser failure propagates to the caller.
                        web.AllowUnsafeUpdates = true;
                        SPUser user = web.EnsureUser(name);
                        IList<SPUser> spUserList = new List<SPUser>();
                        spUserList.Add(user);

                        IList<string> groupSids = new List<string>();
                        // Only the SIDs gathered through the out-style list are used here, and the
                        // returned group names are ignored.
                        GetDomainGroupsFromUser(user, groupSids);

                        // Site users that are domain groups are collected once and reused for
                        // matching both AD groups and forms roles.
                        IList<SPUser> allDomainGroupsUser = new List<SPUser>();
                        foreach (SPUser siteUser in web.SiteUsers)
                        {
                            if (siteUser.IsDomainGroup)
                            {
                                allDomainGroupsUser.Add(siteUser);
                            }
                        }


                        SPPrincipalInfo principalInfo;
                        foreach (string sid in groupSids)
                        {
                            // Each SID account name is resolved as a Windows security group
                            // against the web application. Names that do not resolve are skipped
                            // entirely.
                            principalInfo = SPUtility.ResolveWindowsPrincipal(site.WebApplication, sid, SPPrincipalType.SecurityGroup, false);
                            if (principalInfo != null)
                            {
                                result.Add(new PrincipalInfo(principalInfo.LoginName, principalInfo.DisplayName, principalInfo.PrincipalId, SPPrincipalType.SecurityGroup));

                                foreach (SPUser domainGroup in allDomainGroupsUser)
                                {
                                    // A site domain-group entry counts as a match if either its
                                    // login name or its display name equals the resolved login,
                                    // ignoring case.
                                    if (principalInfo.LoginName.Equals(domainGroup.LoginName, StringComparison.OrdinalIgnoreCase)
                                        || principalInfo.LoginName.Equals(domainGroup.Name, StringComparison.OrdinalIgnoreCase))
                                    {
                                        spUserList.Add(domainGroup);
                                    }
                                }
                            }
                        }


                        string providerName;
                        string[] formRoles = GetFormRolesFromUser(site, user, out providerName);
                        string ensuredFormsUser;
                        foreach (string formRole in formRoles)
                        {
                            ensuredFormsUser = FormatFormUser(providerName, formRole);
                            foreach (SPUser domainGroup in allDomainGroupsUser)
                            {
                                if (ensuredFormsUser.Equals(domainGroup.LoginName, StringComparison.OrdinalIgnoreCase))
                                {
                                    spUserList.Add(domainGroup);
                                }
                            }

                            // Forms roles are always reported with ID -1, whether or not a
                            // matching site entry was found.
                            result.Add(new PrincipalInfo(ensuredFormsUser, formRole, -1, SPPrincipalType.SecurityGroup));
                        }

                        // The same SharePoint group can be reached through the user and through
                        // several domain groups. Tracking IDs makes each group appear once, in
                        // first-seen order.
                        HashSet<int> addedGroupIds = new HashSet<int>();
                        foreach (SPUser userObj in spUserList)
                        {
                            foreach (SPGroup spgroup in userObj.Groups)
                            {
                                if (!addedGroupIds.Contains(spgroup.ID))
                                {
                                    addedGroupIds.Add(spgroup.ID);
                                    result.Add(new PrincipalInfo(spgroup.LoginName, spgroup.Name, spgroup.ID, SPPrincipalType.SharePointGroup));
                                }
                            }
                        }
                    }
                }
            });


            return result;
        }

        #endregion

    }
}
