// The in-house ElriFen.ActiveDirectory library (not in the first commit), the members 017 and 027 call: a user's group membership, read over LDAP
// with System.DirectoryServices.
using System;
using System.DirectoryServices;
using System.Security.Principal;
using ElriFen.ActiveDirectory.Service;

namespace ElriFen.ActiveDirectory.Entity.ADObject
{
    /// <summary>
    /// A Windows user of the directory, found by its login name ("DOMAIN\name").
    /// </summary>
    public class UserObject
    {
        private readonly string loginName;

        public UserObject(string loginName)
        {
            this.loginName = loginName;
        }

        /// <summary>
        /// Whether the user is a member, directly or through nested groups, of the group with that SID (the user's
        /// tokenGroups attribute).
        /// </summary>
        public bool BelongsToGroupBySid(string groupSid)
        {
            string domain = ADUtility.GetDomainName(loginName);
            string filter = string.Format("(&(objectCategory=person)(objectClass=user)(sAMAccountName={0}))", ADUtility.GetUserName(loginName));
            using (var root = new DirectoryEntry(string.IsNullOrEmpty(domain) ? "LDAP://RootDSE" : ADUtility.GetDomainPath(domain)))
            using (var searcher = new DirectorySearcher(root, filter))
            {
                SearchResult found = searcher.FindOne();
                if (found == null)
                {
                    return false;
                }
                using (DirectoryEntry user = found.GetDirectoryEntry())
                {
                    user.RefreshCache(new[] { "tokenGroups" });
                    foreach (byte[] sid in user.Properties["tokenGroups"])
                    {
                        if (string.Equals(new SecurityIdentifier(sid, 0).Value, groupSid, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
