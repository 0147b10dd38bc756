/*
 * Contract for listing a site collection's dead users, filtered by deleted and disabled flags, and
 * for removing chosen login names from it, which returns an integer. DeadUserType names three
 * states.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ElriFen.PermissionTracking.SystemInterface.DeadUserModule
{
    public enum DeadUserType
    {
        Disabled = 0,
        Deleted = 1,
        None = 2,
    }

    public interface IDeadUserManager
    {
        int RemoveSiteCollectionDeadUsers(Guid siteId,List<string> loginNames,string sid,string scopeName);

        Collection<DeadUserInfo> GetSiteCollectionDeadUsers(Guid siteId, bool deleted, bool disabled);
    }
}
