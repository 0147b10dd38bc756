// The in-house GarriRex.ActiveDirectory library (not in the first commit), the members 001 calls: a domain's users and
// groups found by SID, read over LDAP with System.DirectoryServices.
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using GarriRex.ActiveDirectory.Core;

namespace GarriRex.ActiveDirectory.Entity.Object
{
    /// <summary>
    /// A user of the directory, found by its SID, with the SIDs of the groups it is a direct member of.
    /// </summary>
    public class UserObject : IDisposable
    {
        private UserObject(List<string> groupSids)
        {
            GroupSids = groupSids;
        }

        /// <summary>
        /// The SIDs (upper case) of the groups whose member attribute names the user.
        /// </summary>
        public List<string> GroupSids { get; private set; }

        /// <summary>
        /// The user (objectClass user) whose objectSid is this SID, or null when the domain has none.
        /// </summary>
        public static UserObject FindOneBySid(IADOperator adOperator, string sid)
        {
            if (string.IsNullOrEmpty(sid))
            {
                return null;
            }
            using (DirectorySearcher searcher = ADSearcher.Create(adOperator, string.Format("(&(objectClass=user)(objectSid={0}))", ADSearcher.Escape(sid))))
            using (searcher.SearchRoot)
            {
                SearchResult found = searcher.FindOne();
                if (found == null)
                {
                    return null;
                }

                // The path is LDAP://server/DN, or LDAP://DN when the search named no server.
                string distinguishedName = found.Path.Substring("LDAP://".Length);
                int slash = distinguishedName.IndexOf('/');
                if (slash >= 0 && slash < distinguishedName.IndexOf('='))
                {
                    distinguishedName = distinguishedName.Substring(slash + 1);
                }
                var groupSids = new List<string>();
                searcher.Filter = string.Format("(&(objectClass=group)(member={0}))", ADSearcher.Escape(distinguishedName));
                searcher.PropertiesToLoad.Add("objectSid");
                using (SearchResultCollection groups = searcher.FindAll())
                {
                    foreach (SearchResult group in groups)
                    {
                        string groupSid = ADSearcher.GetSid(group);
                        if (groupSid != null)
                        {
                            groupSids.Add(groupSid);
                        }
                    }
                }
                return new UserObject(groupSids);
            }
        }

        /// <summary>
        /// Nothing is held open: the directory is read when the user is found.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
