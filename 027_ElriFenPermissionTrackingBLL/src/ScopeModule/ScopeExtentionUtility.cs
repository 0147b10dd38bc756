/*
 * Computes a user's effective permissions on a list, list item or web by reopening the site under
 * that user's token. Optionally, it also collects the role assignments that grant those
 * permissions. The list and web extension methods pass in a token and the object. This method
 * finds the owning web, checks that the caller may enumerate permissions, and reads rights for the
 * object's reusable ACL in the user's context. When assignments are requested, it gathers the
 * user's own assignment plus those of associated groups the user belongs to, and returns
 * everything in an SPPermissionInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.ScopeModule
{
    internal static class ScopeExtentionUtility
    {
        #region methods
        internal static SPPermissionInfo GetPermissions(SPUserToken token, ISecurableObject securableObject, bool getAssignments)
        {
            #region variables
            // roleAssignments stays null when getAssignments is false, so callers that read only
            // Permissions receive a null collection.
            SPBasePermissions basePermissions = 0;
            SPPrincipal principal = null;
            List<SPGroup> groupList = new List<SPGroup>();
            Collection<SPRoleAssignment> roleAssignments = null;
            #endregion

            #region Prepare a new context for collection effective permission
            SPWeb web = null;
            // Only these three securable types are accepted; any other ISecurableObject throws
            // ArgumentException before any permission check runs.
            if (securableObject is SPList)
            {
                SPList list = (SPList)securableObject;
                web = list.ParentWeb;
            }
            else if (securableObject is SPListItem)
            {
                SPListItem item = (SPListItem)securableObject;
                web = item.ParentList.ParentWeb;
            }
            else if (securableObject is SPWeb)
            {
                web = (SPWeb)securableObject;
            }
            else
            {
                throw new ArgumentException();
            }

            //Pre-Check: Need to make sure that the context user can enumerate permissions
            if (web.CurrentUser.UserToken.CompareUser(token) == false
                && securableObject.DoesUserHavePermissions(SPBasePermissions.EnumeratePermissions) == false)
            {
                // Thrown only when the token belongs to someone other than the current user and
                // the current user also lacks EnumeratePermissions on the object; checking your
                // own token needs no extra right.
                throw new UnauthorizedAccessException();
            }
            #endregion

            #region Get effective permission
            // The ACL and URLs are read in the caller's context before the new SPSite is opened,
            // because that site runs as the token's user.
            SPReusableAcl reusableACL = securableObject.ReusableAcl;
            string siteUrl = web.Site.Url;
            string serverRelativeUrl = web.ServerRelativeUrl;
            using (SPSite site = new SPSite(siteUrl, token))
            {
                SPWeb ctxWeb = site.OpenWeb(serverRelativeUrl);
                // Rights are evaluated from the object's reusable ACL for the token's user, so
                // permissions inherited from parent scopes are already included.
                basePermissions = site.GetEffectiveRightsForAcl(reusableACL);
                #endregion

                #region Get security via
                if (getAssignments == true)
                {
                    if (ctxWeb.CurrentUser != null)
                    {
                        // In the impersonated web, CurrentUser is the token's user; if it is null,
                        // principal stays null, the group loop keeps nothing, and only the user
                        // lookup below is attempted.
                        principal = ctxWeb.CurrentUser;
                    }

                    // Only the web's associated groups are considered, so membership in other
                    // groups adds no assignment here.
                    foreach (SPGroup group in ctxWeb.AssociatedGroups)
                    {
                        SPUser user = principal as SPUser;
                        if (user != null)
                        {
                            //Remove the group if user is not in that group
                            SPGroup userGroup = null;
                            try
                            {
                                // GetByID throws when the user is not a member; the swallowed
                                // exception leaves userGroup null and the group is skipped.
                                userGroup = user.Groups.GetByID(group.ID);
                            }
                            catch
                            {
                                //do nothing here
                            }
                            if (userGroup != null)
                            {
                                groupList.Add(group);
                            }
                        }
                    }

                    roleAssignments = new Collection<SPRoleAssignment>();
                    SPRoleAssignmentCollection roleAssignment = securableObject.RoleAssignments;

                    //User
                    SPRoleAssignment currentRoleAssignment = null;
                    try
                    {
                        // A failing lookup, for example when the principal has no direct
                        // assignment on the object, is swallowed, so the result may hold group
                        // assignments only.
                        currentRoleAssignment = roleAssignment.GetAssignmentByPrincipal(principal);
                        if (currentRoleAssignment != null)
                        {
                            roleAssignments.Add(currentRoleAssignment);
                        }
                    }
                    catch
                    {
                        //Do nothing
                    }

                    //Groups
                    try
                    {
                        if (groupList != null && groupList.Count > 0)
                        {
                            SPGroup lastGroup = null;
                            foreach (SPGroup group in groupList)
                            {
                                // Only consecutive duplicates are skipped, because just the
                                // previous group's ID is compared; for example, group IDs 3, 3, 5
                                // produce lookups for 3 and 5 only.
                                if (lastGroup == null || group.ID != lastGroup.ID)
                                {
                                    currentRoleAssignment = null;
                                    lastGroup = group;
                                    try
                                    {
                                        currentRoleAssignment = roleAssignment.GetAssignmentByPrincipal(group);
                                    }
                                    catch
                                    {
                                        //Do nothing
                                    }

                                    if (currentRoleAssignment != null)
                                    {
                                        roleAssignments.Add(currentRoleAssignment);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        //Do nothing
                    }
                }
                // The assignments come from the caller's securableObject rather than ctxWeb; the
                // impersonated site is disposed when the using block exits after this return.
                return new SPPermissionInfo(basePermissions, roleAssignments);
                #endregion
            }
        }
        #endregion

    }
}
