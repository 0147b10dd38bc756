/*
 * Answers account questions against Active Directory or the local machine: whether users belong to
 * a group, whether users share a manager, and who a user's manager is. Each public method first
 * splits the login with ResolveLoginName. A domain part equal to this machine's name routes the
 * request to the WinNT provider. Any other domain part routes it to an LDAP search under that
 * domain's root for the matching sAMAccountName. Domain group lists follow memberOf recursively,
 * so nested groups count. Domain group names are reduced to their leading CN value on both sides
 * of a comparison, and no state is kept between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Text;


namespace ElriFen.Calendar
{
    public class ADUserUtility
    {
        /// <summary>
        /// Does Group contains user
        /// </summary>
        public static bool DoesGroupContainUsers(string groupName, params string[] loginNames)
        {
            // Both arguments are checked before any directory work, so an empty group or an empty
            // login list fails fast with ArgumentNullException.
            if (String.IsNullOrEmpty(groupName))
            {
                throw new ArgumentNullException("groupName");
            }
            if (null == loginNames || 0 == loginNames.Length)
            {
                throw new ArgumentNullException("loginNames");
            }

            string domainName;
            string username;
            // The group name is resolved the same way as a login, so "DOMAIN\\Sales" yields domain
            // "DOMAIN" and name "Sales", and the domain decides which provider is used.
            ResolveLoginName(groupName, out domainName, out username);

            string groupDX500DistinguishedName = string.Empty;
            //if is domain group, convert group name to DN
            if (!IsLocalUser(domainName))
            {
                // For a domain group the comparison value becomes the group's CN (for example
                // "Sales" from "CN=Sales,OU=Groups,DC=example,DC=com"), because GetUserGroups also
                // returns CN values for domain users.
                groupDX500DistinguishedName = GetDomainGroupDistinguishedName(domainName, username);
            }
            else
            {
                // A local group is compared by its bare name, which matches what GetNTUserGroups
                // returns.
                groupName = username;
            }

            // If the domain lookup found nothing, groupName keeps its earlier value rather than
            // becoming empty.
            if (!string.IsNullOrEmpty(groupDX500DistinguishedName))
            {
                groupName = groupDX500DistinguishedName;
            }

            bool result = false;
            // The result is true only if every non-empty login is a member; the first non-member
            // stops the loop with false. Empty entries are skipped, so a list holding only empty
            // strings returns false. List.Contains compares with default string equality, which is
            // case-sensitive.
            foreach (string login in loginNames)
            {
                if (!string.IsNullOrEmpty(login))
                {
                    var groups = GetUserGroups(login);
                    if (groups.Contains(groupName))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                        break;

                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Does two user's manager is same
        /// </summary>
        public static bool HaveTheSameManager(string loginName1, string loginName2, params string[] loginNames)
        {
            // Only the first two logins are checked here; entries in loginNames are checked one by
            // one inside the loop, after earlier comparisons have run.
            if (string.IsNullOrEmpty(loginName1) || string.IsNullOrEmpty(loginName2))
            {
                throw new ArgumentNullException("loginName");
            }

            // Every other login is compared against this one manager distinguished name.
            string userManager1 = GetUserManagerDN(loginName1);
            List<string> allLoginNames = new List<string>() { loginName2 };
            allLoginNames.AddRange(loginNames);
            foreach (string loginName in allLoginNames)
            {
                if (string.IsNullOrEmpty(loginName))
                {
                    throw new ArgumentNullException("loginNames");
                }
                string userManager2 = GetUserManagerDN(loginName);
                // The comparison ignores case. Two null managers (for example, two local accounts
                // or two users without a manager attribute) compare equal and count as the same
                // manager.
                if (string.Equals(userManager1, userManager2, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Returns the manager's CN value, such as "Jane" from
        /// "CN=Jane,OU=Staff,DC=example,DC=com", or null when no manager distinguished name was
        /// found.
        /// </summary>
        public static string GetUserManagerName(string loginName)
        {
            var dn = GetUserManagerDN(loginName);
            if (!string.IsNullOrEmpty(dn))
            {
                return DN2CN(dn);
            }

            return null;
        }

        /// <summary>
        /// Get User's manager DistinguisedName
        /// </summary>
        public static string GetUserManagerDN(string loginName)
        {
            string domainName;
            string username;
            // An invalid login, such as an unsupported claim, or a local account yields null
            // instead of a lookup.
            if (ResolveLoginName(loginName, out domainName, out username))
            {
                //is domain acccount or local account
                if (!IsLocalUser(domainName))
                {
                    return GetUserManagerDN(domainName, username);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the user's all groups with DistinguishedName
        /// </summary>
        public static List<string> GetUserGroups(string loginName)
        {
            // Starts empty, so an unresolvable login returns an empty list rather than null.
            List<string> result = new List<string>();

            string domainName;
            string username;
            if (ResolveLoginName(loginName, out domainName, out username))
            {
                //is domain acccount or local account
                if (IsLocalUser(domainName))
                {
                    result = GetNTUserGroups(domainName, username);
                }
                else
                {
                    result = GetDomainUserGroups(domainName, username);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the raw "manager" attribute, a distinguished name. A missing user or attribute
        /// leaves the result null. Both directory entries are disposed before returning.
        /// </summary>
        private static string GetUserManagerDN(string domainName, string username)
        {
            string distinguishedName = null;
            using (var rootDirectoryEntry = GetDomainDirectoryEntry(domainName))
            {
                using (var user = GetUserOrGroupDirecrotyEntry(username, rootDirectoryEntry, false))
                {
                    //get user to manager
                    if (user != null && user.Properties.Contains("manager"))
                    {
                        distinguishedName = user.Properties["manager"].Value.ToString();
                    }
                }
            }
            return distinguishedName;
        }

        /// <summary>
        /// Finds the user's distinguished name first, then walks memberOf from that entry. Without
        /// a matching user, the result is an empty list.
        /// </summary>
        private static List<string> GetDomainUserGroups(string domainName, string username)
        {
            List<string> result = new List<string>();

            //get user dn
            string userDN = null;
            using (var rootDirectoryEntry = GetDomainDirectoryEntry(domainName))
            {
                using (var user = GetUserOrGroupDirecrotyEntry(username, rootDirectoryEntry, false))
                {
                    if (user != null)
                    {
                        userDN = user.Properties["distinguishedname"].Value.ToString();
                    }
                }
            }

            if (userDN == null)
            {
                return result;
            }

            //sequential read all groups dn
            var groupDistinguishedNames = ReadGroupDistinguishedNames("LDAP://" + userDN, true);

            foreach (object o in groupDistinguishedNames)
            {
                // Each group distinguished name is reduced to its CN value so it can be compared
                // with the value DoesGroupContainUsers builds.
                string dn500 = DN2CN(o.ToString());
                result.Add(dn500);
            }

            return result;
        }

        /// <summary>
        /// Despite the variable name, the value returned is the CN part of the group's
        /// distinguished name. An empty string is returned when no group with that sAMAccountName
        /// exists.
        /// </summary>
        private static string GetDomainGroupDistinguishedName(string domainName, string groupName)
        {
            string dn500 = string.Empty;
            //Get the Distinguished name for domain group
            using (var rootDirectoryEntry = GetDomainDirectoryEntry(domainName))
            {
                using (var group = GetUserOrGroupDirecrotyEntry(groupName, rootDirectoryEntry, true))
                {
                    if (group != null)
                    {
                        dn500 = group.Properties["distinguishedname"].Value.ToString();
                    }
                }
            }

            dn500 = DN2CN(dn500);

            return dn500;
        }

        /// <summary>
        /// Takes the text between "CN=" and the first comma. Values that do not start with "CN="
        /// (ignoring case) come back unchanged; the value must not be null.
        /// </summary>
        private static string DN2CN(string distinguishedName)
        {
            string returnDN = distinguishedName;
            if (distinguishedName.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
            {
                returnDN = distinguishedName.Split(',')[0].Substring("CN=".Length);
            }

            return returnDN;
        }

        /// <summary>
        /// An account counts as local only when its domain part equals this machine's name,
        /// ignoring case; a null domain is not local.
        /// </summary>
        private static bool IsLocalUser(string domainName)
        {
            return string.Equals(domainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
        }

        //resolve to domainName and accunt
        private static bool ResolveLoginName(string loginName, out string domainName, out string username)
        {
            bool isValidLogin = true;
            domainName = null;
            username = null;

            //SP saved Login Name verson
            if (loginName.StartsWith("i:0") || loginName.StartsWith("c:0"))
            {
                //claim
                if (loginName.StartsWith("i:0#.w|") && loginName.Length > "i:0#.w|".Length)
                {
                    loginName = loginName.Substring("i:0#.w|".Length);
                }
                else
                {
                    //skip sharePoint group
                    isValidLogin = false;
                }
            }

            if (isValidLogin)
            {
                // Only a backslash triggers the split, but the split also breaks on forward
                // slashes, so "DOMAIN\\a/b" yields three parts and is rejected.
                if (loginName.Contains(@"\"))
                {
                    string[] accountParts = loginName.Split(new char[] { '\\', '/' });
                    if (accountParts.Length == 2)
                    {
                        domainName = accountParts[0];
                        username = accountParts[1];
                    }
                    else
                    {
                        isValidLogin = false;
                    }
                }
                else
                {
                    domainName = null;
                    username = loginName;
                }
            }

            return isValidLogin;

        }

        //load this workstation user groups
        private static List<string> GetNTUserGroups(string machineName, string username)
        {
            List<string> result = new List<string>();


            // The WinNT provider addresses the machine directly. The ADSI "Groups" method on the
            // found user enumerates its local group objects, and each one is wrapped in a
            // DirectoryEntry to read its plain name.
            var AD = new DirectoryEntry("WinNT://" + machineName);
            foreach (var child in AD.Children.Find(username, "user").Invoke("Groups") as IEnumerable)
            {
                using (var groupAD = new DirectoryEntry(child))
                {
                    result.Add(groupAD.Name);
                }
            }

            return result;
        }

        /// <summary>
        /// Searches the whole subtree under root for one object of the given category with that
        /// sAMAccountName. It loads only distinguishedname and manager. It returns null when
        /// nothing matches; otherwise the caller owns and disposes the returned entry.
        /// </summary>
        private static DirectoryEntry GetUserOrGroupDirecrotyEntry(string username, DirectoryEntry root, bool isGroup)
        {
            DirectoryEntry userOrGroup = null;
            using (var searcher = new DirectorySearcher(root))
            {
                // Set the filter based on the SamAccountName
                searcher.Filter = string.Format("(&(objectCategory={1})(SAMAccountName={0}))", EscapeLdapFilterValue(username), isGroup ? "group" : "user");
                searcher.SearchScope = SearchScope.Subtree;
                searcher.CacheResults = false;

                // Find DistinguishedName
                searcher.PropertiesToLoad.Add("distinguishedname");
                searcher.PropertiesToLoad.Add("manager");
                var found = searcher.FindOne();
                userOrGroup = found == null ? null : found.GetDirectoryEntry();
            }

            return userOrGroup;
        }

        /// <summary>
        /// Applies LDAP filter escaping one character at a time, so "a*(b)" becomes "a\2a\28b\29".
        /// The backslash is handled like any other character, so escapes are never doubled. Null or
        /// empty input is returned as is.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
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
                        builder.Append(ch);
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Locates the named domain and returns the DirectoryEntry for its root, which callers use
        /// as the search base and dispose.
        /// </summary>
        private static DirectoryEntry GetDomainDirectoryEntry(string domainName)
        {
            var domian = Domain.GetDomain(new DirectoryContext(DirectoryContextType.Domain, domainName));
            return domian.GetDirectoryEntry();
        }

        /// <summary>
        /// Collects every group distinguished name reachable through memberOf, starting from the
        /// given LDAP path.
        /// </summary>
        private static ArrayList ReadGroupDistinguishedNames(string userDnPath, bool recursive)
        {
            ArrayList groups = new ArrayList();
            return AttributeValuesMultiString("memberOf", userDnPath, groups, recursive);

        }

        /// <summary>
        /// Adds each value of the attribute that is not already collected, then recurses into that
        /// value as an LDAP path when recursive is set. The Contains check runs before recursion,
        /// so a cycle of groups that contain each other stops instead of looping. The same list
        /// instance is filled and returned at every depth.
        /// </summary>
        private static ArrayList AttributeValuesMultiString(string attributeName, string objectDnPath,
                                                 ArrayList valuesCollection, bool recursive)
        {
            using (var ctx = new DirectoryEntry(objectDnPath))
            {
                IEnumerator e = ctx.Properties[attributeName].GetEnumerator();
                // Enumerate attribute list
                while (e.MoveNext())
                {
                    if (null != e.Current
                        && !valuesCollection.Contains(e.Current.ToString()))

                    {
                        valuesCollection.Add(e.Current.ToString());

                        if (recursive)
                        {

                            AttributeValuesMultiString(attributeName, "LDAP://" + e.Current.ToString(),
                                                       valuesCollection, recursive);
                        }
                    }
                }

                ctx.Close();
                ctx.Dispose();
                return valuesCollection;
            }
        }
    }
}
