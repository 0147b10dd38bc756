/*
 * SharePoint group summary with an id, display name, owner and member strings. The two-argument
 * constructor sets the owner to an empty string and Members to null, so callers must check Members
 * before enumerating it.
 */
using System.Collections.Generic;

namespace ElriFen.PermissionTracking.SystemInterface.PrincipalModule
{
	public class GroupProfile
    {
        public GroupProfile(int id, string displayName)
            :this(id, displayName, string.Empty, null)
        {

        }

        public GroupProfile(int id, string displayName, string groupOwner,List<string> members)
        {
            Id = id;
            DisplayName = displayName;
            GroupOwner = groupOwner;
            Members = members;
        }

        public int Id { get; private set; }
        public string DisplayName { get; private set; }
        public string GroupOwner { get; set; }
        public List<string> Members { get; set; }
    }
}
