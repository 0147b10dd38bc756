/*
 * Builds a list of lowercase account names for disabled users, taking them from an LDAP search of
 * the machine's domain and, when the machine is not a domain controller, from its local WinNT
 * account store. The domain search runs under the current identity first and, if that throws, once
 * more inside HostingEnvironment.Impersonate. Every failure is swallowed, so callers get a partial
 * or empty list rather than an exception. Whether the machine is a domain controller is looked up
 * once and kept in a static field.
 */
namespace ElriFen.License
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices;
    using System.DirectoryServices.ActiveDirectory;
    using System.Web.Hosting;

    internal static class WindowsUserUtility
    {
        private static readonly string SamAccountName = "samaccountname";

        /// <summary>
        /// Uses the LDAP bitwise-AND matching rule to select people whose userAccountControl or
        /// UserFlags has bit 2 set, the account-disabled flag.
        /// </summary>
        private static readonly string DisabledUserFilter = "(&(objectCategory=person)(objectClass=user)(|(userAccountControl:1.2.840.113556.1.4.803:=2)(UserFlags:1.2.840.113556.1.4.803:=2)))";

        /// <summary>
        /// Null until the first IsDomainController call, then holds that answer for the rest of the
        /// AppDomain's life.
        /// </summary>
        private static bool? isCurrentComputerDomainController = null;

        public static List<string> GetDisabledUsers()
        {
            string samName = string.Empty;
            List<string> disabledUsers = new List<string>();
            if (IsInDomain())
            {
                string domainName = GetDomainName();
                string domainPath = string.Format("LDAP://{0}", domainName);
                // Wrapped in a delegate so the same search can be run twice, under two identities.
                Action checkDomainUser = () =>
                {
                    using (DirectoryEntry domainEntry = new DirectoryEntry(domainPath))
                    {
                        using (DirectorySearcher domainSearcher = new DirectorySearcher(domainEntry, DisabledUserFilter))
                        {
                            domainSearcher.SearchScope = SearchScope.Subtree;
                            domainSearcher.CacheResults = false;
                            domainSearcher.PropertiesToLoad.Add(SamAccountName);
                            using (SearchResultCollection searchedUsers = domainSearcher.FindAll())
                            {
                                foreach (SearchResult searchedUser in searchedUsers)
                                {
                                    // Only the first value of the loaded samaccountname property
                                    // is used. Names added before a failure stay in the list when
                                    // the search is retried.
                                    samName = searchedUser.Properties[SamAccountName][0].ToString();
                                    disabledUsers.Add(samName.ToLower());
                                }
                            }
                        }
                    }
                };

                try
                {
                    checkDomainUser();
                }
                catch
                {
                    try
                    {
                        // Retries under the hosting process identity, for callers whose own
                        // identity cannot query the directory.
                        using (HostingEnvironment.Impersonate())
                        {
                            checkDomainUser();
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // Local accounts are enumerated only when the machine is not a domain controller.
            if (!IsDomainController())
            {
                string computerPath = string.Format("WinNT://{0}", Environment.MachineName);
                try
                {
                    using (DirectoryEntry computerEntry = new DirectoryEntry(computerPath))
                    {
                        DirectoryEntries entries = computerEntry.Children;
                        int userFlags;
                        foreach (DirectoryEntry child in entries)
                        {
                            using (child)
                            {
                                if (child.SchemaClassName == "User")
                                {
                                    // Any error in this loop, such as a child with no userFlags
                                    // value, ends the whole local scan and is swallowed by the
                                    // outer catch.
                                    userFlags = (int)child.Properties["userFlags"].Value;
                                    if ((userFlags & 2) == 2)
                                    {
                                        disabledUsers.Add(child.Name.ToLower());
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return disabledUsers;
        }

        /// <summary>
        /// Any failure to reach the machine as a directory server counts as not being a domain
        /// controller, and that false is cached too.
        /// </summary>
        private static bool IsDomainController()
        {
            if (!isCurrentComputerDomainController.HasValue)
            {
                try
                {
                    DirectoryContext directoryContext = new DirectoryContext(DirectoryContextType.DirectoryServer, Environment.MachineName);

                    DomainController domController = DomainController.GetDomainController(directoryContext);
                    isCurrentComputerDomainController = (domController != null);
                }
                catch
                {
                    isCurrentComputerDomainController = false;
                }
            }

            return isCurrentComputerDomainController.Value;
        }

        /// <summary>
        /// Returns an empty string when neither the user's domain nor the computer's domain can be
        /// resolved.
        /// </summary>
        private static string GetDomainName()
        {
            string domain = string.Empty;
            Domain domainObj = GetDomain();
            if (domainObj != null)
            {
                domain = domainObj.Name;
            }

            return domain;
        }

        /// <summary>
        /// Prefers the current user's domain and falls back to the computer's domain. Returns null
        /// when both lookups throw.
        /// </summary>
        private static Domain GetDomain()
        {
            Domain computerDomain = null;
            Domain currentDomain = null;
            try
            {
                currentDomain = Domain.GetCurrentDomain();
            }
            catch
            {
            }

            if (currentDomain != null)
            {
                return currentDomain;
            }

            try
            {
                computerDomain = Domain.GetComputerDomain();
            }
            catch
            {
            }

            return computerDomain;
        }

        /// <summary>
        /// A user domain name that differs from the machine name means a domain account; for
        /// example, user domain CORP on machine WEB01 returns true at once. Otherwise the code asks
        /// Active Directory, and a throw there means false.
        /// </summary>
        private static bool IsInDomain()
        {
            if (!string.Equals(Environment.UserDomainName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                try
                {
                    Domain domain = Domain.GetCurrentDomain();
                    return domain != null;
                }
                catch
                {
                }

                return false;
            }
        }
    }
}
