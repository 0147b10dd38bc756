/*
 * Grants item-fields permission when the part's include section selects all users, or when its
 * principals name the current user directly, through an AD group, or through a SharePoint group.
 * Principals are resolved as in ExcludeSpecifyUserPartColumnPermissionHandler: first as a site
 * user, then as a site group. AD-group membership is tested under the process identity, and
 * SharePoint-group members are enumerated elevated. The first principal that matches returns the
 * part's permission; otherwise the successor runs.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint.Security;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    class IncludeSpecifyUserPartColumnPermissionHandler : PartColumnPermissionHandler
    {

        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            // Select-all is checked before the user null check, so it grants even when no current
            // user is set.
            if (partValidationContext.PermissionPart.IncludeUserSection.IsSelectAllUser)
            {
                return GetItemFieldsPermission<TResult>(partValidationContext);
            }
            if (partValidationContext.User != null)
            {

                // Principals are checked in stored order, null entries are skipped, and the first
                // match returns.
                foreach (string account in partValidationContext.PermissionPart.IncludeUserSection.Principals)
                {
                    if (account != null)
                    {
                        SPUser user = null;
                        try
                        {
                            // An unknown login throws here; the catch leaves user null, so the
                            // name is then tried as a site group.
                            user = partValidationContext.RelateList.ParentWeb.SiteUsers[account];
                        }
                        catch
                        {
                        }
                        if (user != null)
                        {
                            if (user.IsDomainGroup)
                            {
                                bool doesUserInGroup = false;
                                // Domain-group membership is checked under the process identity,
                                // and the result is passed out through the captured local.
                                SecurityUtility.RunWithProcessIdentity(() =>
                                {
                                    doesUserInGroup = DoesUserInGroup(user, partValidationContext.User);
                                });
                                if (doesUserInGroup)
                                {
                                    return GetItemFieldsPermission<TResult>(partValidationContext);
                                }
                            }
                            else
                            {
                                // A plain user grants only on equal site user IDs, for example 7
                                // against 7.
                                if (user.ID == partValidationContext.User.ID)
                                {
                                    return GetItemFieldsPermission<TResult>(partValidationContext);
                                }
                            }
                        }
                        else
                        {
                            SPGroup group;
                            SPSecurity.CodeToRunElevated elevate = null;
                            // Starts false for each principal, is set inside the elevated
                            // delegate, and is read after it returns.
                            bool isGroupMember = false;
                            try
                            {
                                // A name that is neither a user nor a group throws here and is
                                // skipped.
                                group = partValidationContext.RelateList.ParentWeb.SiteGroups[account];
                                if (elevate == null)
                                    elevate = delegate ()
                                    {
                                        foreach (SPUser member in group.Users)
                                        {
                                            if (member.IsDomainGroup)
                                            {
                                                bool doesUserInGroup = false;
                                                SecurityUtility.RunWithProcessIdentity(() =>
                                                {
                                                    doesUserInGroup = DoesUserInGroup(member, partValidationContext.User);
                                                });
                                                if (doesUserInGroup)
                                                {
                                                    isGroupMember = true;
                                                }
                                            }
                                            else
                                            {
                                                if (member.ID == partValidationContext.User.ID)
                                                {
                                                    isGroupMember = true;
                                                }
                                            }
                                        }
                                    };
                                // Any error while enumerating members falls into the empty catch,
                                // so this principal does not grant and the loop moves on to the
                                // next one.
                                SecurityUtility.RunWithElevatedPrivileges(elevate);
                                if (isGroupMember)
                                {
                                    return GetItemFieldsPermission<TResult>(partValidationContext);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            return Successor.AnalyzeFields<TResult>(partValidationContext);
        }
    }
}
