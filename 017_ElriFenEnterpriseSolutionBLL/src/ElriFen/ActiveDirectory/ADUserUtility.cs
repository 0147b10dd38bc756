using System;
using System.Collections;
using System.DirectoryServices;

namespace ElriFen.ActiveDirectory.Service
{
    /// <summary>
    /// Accounts of a Windows domain, read from its directory over LDAP.
    /// </summary>
    public static class ADUserUtility
    {
        private const int AccountDisabled = 0x2;

        /// <summary>
        /// The domain's users and groups by account name (sAMAccountName), each with whether the account is disabled.
        /// With allAccounts false only the disabled user accounts are listed.
        /// </summary>
        public static Hashtable GetAllUserAndGroupWithState(string domainName, bool allAccounts)
        {
            var accounts = new Hashtable(StringComparer.OrdinalIgnoreCase);
            string filter = allAccounts
                ? "(|(&(objectCategory=person)(objectClass=user))(objectClass=group))"
                : "(&(objectCategory=person)(objectClass=user)(userAccountControl:1.2.840.113556.1.4.803:=2))";
            using (var root = new DirectoryEntry("LDAP://" + domainName))
            using (var searcher = new DirectorySearcher(root, filter, new[] { "sAMAccountName", "userAccountControl" }))
            {
                searcher.PageSize = 1000;
                using (SearchResultCollection results = searcher.FindAll())
                {
                    foreach (SearchResult result in results)
                    {
                        if (result.Properties["sAMAccountName"].Count == 0)
                        {
                            continue;
                        }
                        string name = (string)result.Properties["sAMAccountName"][0];
                        int control = result.Properties["userAccountControl"].Count > 0 ? Convert.ToInt32(result.Properties["userAccountControl"][0]) : 0;
                        accounts[name] = (control & AccountDisabled) == AccountDisabled;
                    }
                }
            }
            return accounts;
        }
    }
}
