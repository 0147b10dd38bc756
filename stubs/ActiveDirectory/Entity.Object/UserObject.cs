// Stand-in for GarriRex.ActiveDirectory.Entity.Object.UserObject: a directory user and the SIDs of its groups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using GarriRex.ActiveDirectory.Core;

namespace GarriRex.ActiveDirectory.Entity.Object
{
    public class UserObject : IDisposable
    {
        private UserObject(XElement entry)
        {
            GroupSids = entry.Elements("MemberOf").Select(member => ((string)member.Attribute("Sid")).ToUpperInvariant()).ToList();
        }

        /// <summary>The SIDs (upper case) of the groups the user is a direct member of.</summary>
        public List<string> GroupSids { get; private set; }

        /// <summary>The user with this SID, or null when the directory has none.</summary>
        public static UserObject FindOneBySid(IADOperator adOperator, string sid)
        {
            XElement entry = Directory.FindBySid(adOperator, "User", sid);
            return entry != null ? new UserObject(entry) : null;
        }

        public void Dispose()
        {
        }
    }
}
