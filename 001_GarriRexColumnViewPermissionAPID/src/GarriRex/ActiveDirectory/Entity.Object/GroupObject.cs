// The in-house GarriRex.ActiveDirectory library (not in the first commit), the members 001 calls: a domain's users and
// groups found by SID, read over LDAP with System.DirectoryServices.
using System;
using System.DirectoryServices;
using GarriRex.ActiveDirectory.Core;

namespace GarriRex.ActiveDirectory.Entity.Object
{
    /// <summary>
    /// A group of the directory, found by its SID.
    /// </summary>
    public class GroupObject : IDisposable
    {
        private GroupObject(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The group's account name (sAMAccountName), the name after "DOMAIN\" in its login.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The group (objectClass group) whose objectSid is this SID, or null when the domain has none.
        /// </summary>
        public static GroupObject FindOneBySid(IADOperator adOperator, string sid)
        {
            if (string.IsNullOrEmpty(sid))
            {
                return null;
            }
            using (DirectorySearcher searcher = ADSearcher.Create(adOperator, string.Format("(&(objectClass=group)(objectSid={0}))", ADSearcher.Escape(sid)), "sAMAccountName"))
            using (searcher.SearchRoot)
            {
                SearchResult found = searcher.FindOne();
                // Mono gives null, not an empty collection, for an attribute the entry lacks.
                ResultPropertyValueCollection names = found != null ? found.Properties["sAMAccountName"] : null;
                return names != null && names.Count > 0 ? new GroupObject((string)names[0]) : null;
            }
        }

        /// <summary>
        /// Nothing is held open: the directory is read when the group is found.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
