/*
 * Excludes the current user from a permission part when the part's exclude section names them
 * directly, through an AD group, or through a SharePoint group. Each principal string is resolved
 * first as a site user and, failing that, as a site group. A site user that is a domain group is
 * tested with DoesUserInGroup under the process identity, and a plain user is compared by ID. A
 * site group's members are enumerated elevated and tested the same way. Any match returns the
 * empty item-fields permission; otherwise the successor runs.
 */
using Microsoft.SharePoint;
using ElriFen.SharePoint.Security;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    class ExcludeSpecifyUserPartColumnPermissionHandler : PartColumnPermissionHandler
    {

        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            if (partValidationContext.User != null)
            {
                // Principals are checked in stored order, null entries are skipped, and the first
                // match ends the method with a return.
                foreach (string account in partValidationContext.PermissionPart.ExcludeUserSection.Principals)
                {
                    if (account != null)
                    {
                        SPUser user = null;
                        try
                        {
                            // The indexer throws when no site user has this login; the empty catch
                            // turns that into a null user, so the name can be tried as a group.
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
                                // AD-group membership is resolved under the process identity
                                // rather than the caller's. The result leaves the lambda through
                                // the captured local.
                                SecurityUtility.RunWithProcessIdentity(() =>
                                {
                                    doesUserInGroup = DoesUserInGroup(user, partValidationContext.User);
                                });
                                if (doesUserInGroup)
                                {
                                    return GetEmptyItemFieldsPermission<TResult>(partValidationContext);
                                }
                            }
                            else
                            {
                                // A plain user matches only on equal site user IDs, for example
                                // principal ID 12 against current user ID 12.
                                if (user.ID == partValidationContext.User.ID)
                                {
                                    return GetEmptyItemFieldsPermission<TResult>(partValidationContext);
                                }
                            }
                        }
                        else
                        {
                            SPGroup group = null;
                            // If the name is neither a user nor a group, it is skipped.
                            try
                            {
                                // The group indexer also throws for an unknown name; the catch
                                // leaves group null.
                                group = partValidationContext.RelateList.ParentWeb.SiteGroups[account];
                            }
                            catch
                            {
                            }
                            if (group == null)
                            {
                                continue;
                            }
                            try
                            {
                                bool isGroupMember = false;
                                // Members are enumerated elevated; any error inside falls into
                                // the empty catch and the exclusion does not apply, so the part's
                                // settings still hold for the user.
                                SecurityUtility.RunWithElevatedPrivileges(delegate ()
                                {
                                    // Every member is visited. isGroupMember is set by any direct
                                    // ID match or by any AD-group member that contains the user,
                                    // and it is read after the elevated block returns.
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
                                });
                                if (isGroupMember)
                                {
                                    return GetEmptyItemFieldsPermission<TResult>(partValidationContext);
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
