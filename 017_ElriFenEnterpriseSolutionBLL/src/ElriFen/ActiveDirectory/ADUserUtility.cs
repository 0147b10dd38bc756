// The in-house ElriFen.ActiveDirectory library (not in the first commit), the members 017 and 027 call: a domain's accounts and their state, read over LDAP
// with System.DirectoryServices.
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
        /// With disabledOnly true only the disabled user accounts are listed.
        /// </summary>
        public static Hashtable GetAllUserAndGroupWithState(string domainName, bool disabledOnly)
        {
            var accounts = new Hashtable(StringComparer.OrdinalIgnoreCase);
            string filter = disabledOnly
                ? "(&(objectCategory=person)(objectClass=user)(userAccountControl:1.2.840.113556.1.4.803:=2))"
                : "(|(&(objectCategory=person)(objectClass=user))(objectClass=group))";
            using (var root = new DirectoryEntry(ADUtility.GetDomainPath(domainName)))
            using (var searcher = new DirectorySearcher(root, filter, new[] { "sAMAccountName", "userAccountControl" }))
            {
                searcher.PageSize = 1000;
                using (SearchResultCollection results = searcher.FindAll())
                {
                    foreach (SearchResult result in results)
                    {
                        // Mono gives null, not an empty collection, for an attribute the entry lacks.
                        ResultPropertyValueCollection names = result.Properties["sAMAccountName"];
                        if (names == null || names.Count == 0)
                        {
                            continue;
                        }
                        string name = (string)names[0];
                        ResultPropertyValueCollection controls = result.Properties["userAccountControl"];
                        int control = controls != null && controls.Count > 0 ? Convert.ToInt32(controls[0]) : 0;
                        accounts[name] = (control & AccountDisabled) == AccountDisabled;
                    }
                }
            }
            return accounts;
        }
    }
}
