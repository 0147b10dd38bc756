/*
 * Declares removing permissions from selected items for given principals, with separate flags for
 * group and direct removal, returning an int.
 */
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;

namespace ElriFen.PermissionTracking.SystemInterface.RemovePermissionModule
{
   public interface IRemovePermissionManager
   {
       int RemoveUserPermission(string selectedItemsJson,bool removeGroup,bool removeDirectly,System.Collections.Generic.List<PrincipalProfile> principalProfiles,string sid);
   }
}
