using System;
using System.Collections.Generic;
using System.Web;
using System.Reflection;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using SPPermission = Microsoft.SharePoint.SPRights;
using ElriFen.Common;

namespace ElriFen.SharePoint
{
    /// <summary>
    /// The utility for SharePoint security.
    /// </summary>
    public static class PermissionUtility
    {
        /// <summary>
        /// Gets the role definition by role name.
        /// </summary>
        /// <param name="web">The specific SPWeb. This cannot be <c>Null</c>.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>The role definition.</returns>
        public static SPRoleDefinition GetRoleDefinitionByName(SPWeb web, string roleName)
        {
            // Names are compared exactly and case-sensitively, and the first match wins. Null is
            // returned when no name matches.
            foreach (SPRoleDefinition roleDefinition in web.RoleDefinitions)
            {
                if (roleDefinition.Name == roleName)
                {
                    return roleDefinition;
                }
            }

            // Cannot find the role.
            return null;
        }

        /// <summary>
        /// Adds the item permission.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="member">The specific member.</param>
        /// <param name="roleDefinition">The role definition.</param>
        public static void AddItemPermission(SPListItem item, SPPrincipal member, SPRoleDefinition roleDefinition)
        {
            // Breaking inheritance with copying keeps every inherited assignment on the item, so
            // existing access survives when the item gets unique permissions.
            if (!item.HasUniqueRoleAssignments)
            {
                item.BreakRoleInheritance(true);
            }

            // Guest roles are never granted here, but the item has already lost inheritance by
            // this point, even for a Guest call.
            if (roleDefinition.Type != SPRoleType.Guest)
            {
                SPRoleAssignment roleAssignment = null;
                bool needAdd = false;

                // Check whether the current principal has added to the item before.
                try
                {
                    // A principal with no assignment on the item makes this throw. Any exception
                    // is taken to mean that, and a new assignment is built to be added instead of
                    // updated.
                    roleAssignment = item.RoleAssignments.GetAssignmentByPrincipal(member);
                }
                catch (Exception)
                {
                    roleAssignment = new SPRoleAssignment(member);
                    needAdd = true;
                }

                // Check whether the current role has granted to user.
                if (!roleAssignment.RoleDefinitionBindings.Contains(roleDefinition))
                {
                    // Grant the role to the user.
                    try
                    {
                        // A failure while binding is discarded; a failure while adding or
                        // updating reaches the caller.
                        roleAssignment.RoleDefinitionBindings.Add(roleDefinition);
                    }
                    catch (Exception)
                    {
                    }
                }

                // Add the role assignment
                if (needAdd)
                {
                    try
                    {
                        item.RoleAssignments.Add(roleAssignment);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                else
                {
                    try
                    {
                        roleAssignment.Update();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the item permission.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="member">The specific member.</param>
        /// <param name="roleNames">The role definitions.</param>
        public static void AddItemPermission(SPListItem item, SPPrincipal member, IList<string> roleNames)
        {
            // Names that match no role on the item's web are dropped. When none match, nothing is
            // changed and inheritance is left intact.
            IList<SPRoleDefinition> roleDefinitions = new List<SPRoleDefinition>();
            foreach (string roleName in roleNames)
            {
                SPRoleDefinition roleDefinition = GetRoleDefinitionByName(item.Web, roleName);
                if (roleDefinition != null)
                {
                    roleDefinitions.Add(roleDefinition);
                }
            }

            if (roleDefinitions.Count > 0)
            {
                AddItemPermission(item, member, roleDefinitions);
            }
        }

        /// <summary>
        /// Removes the item permission.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="member">The specific member.</param>
        /// <param name="roleNames">The role definition.</param>
        public static void RemoveItemPermission(SPListItem item, SPPrincipal member, IList<string> roleNames)
        {
            // Names that match no role are dropped. When none match, nothing is removed and
            // inheritance is left intact.
            IList<SPRoleDefinition> roleDefinitions = new List<SPRoleDefinition>();
            foreach (string roleName in roleNames)
            {
                SPRoleDefinition roleDefinition = GetRoleDefinitionByName(item.Web, roleName);
                if (roleDefinition != null)
                {
                    roleDefinitions.Add(roleDefinition);
                }
            }

            if (roleDefinitions.Count > 0)
            {
                RemoveItemPermission(item, member, roleDefinitions);
            }
        }

        /// <summary>
        /// Adds the item permissions.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="member">The specific member.</param>
        /// <param name="roleDefinitions">The role definitions.</param>
        public static void AddItemPermission(SPListItem item, SPPrincipal member, IList<SPRoleDefinition> roleDefinitions)
        {
            // Inheritance is broken with copying before any change, so inherited access stays on
            // the item.
            if (!item.HasUniqueRoleAssignments)
            {
                item.BreakRoleInheritance(true);
            }

            SPRoleAssignment roleAssignment = null;
            bool needAdd = false;

            // Check whether the current principal has added to the item before.
            try
            {
                roleAssignment = item.RoleAssignments.GetAssignmentByPrincipal(member);
            }
            catch
            {
                roleAssignment = new SPRoleAssignment(member);
                needAdd = true;
            }

            // needUpdate ensures Update runs only when at least one binding was actually added to
            // an existing assignment.
            bool needUpdate = false;
            foreach (SPRoleDefinition roleDefinition in roleDefinitions)
            {
                TryCatch.Run(
                    delegate
                    {
                        // Check whether the current role has granted to user.
                        if ((roleDefinition.Type != SPRoleType.Guest) &&
                            (!roleAssignment.RoleDefinitionBindings.Contains(roleDefinition)))
                        {
                            // Grant the role to the user.
                            try
                            {
                                roleAssignment.RoleDefinitionBindings.Add(roleDefinition);
                                needUpdate = true;
                            }
                            catch
                            {
                            }
                        }
                    });
            }

            // Add the role assignment
            if (needAdd)
            {
                // A new assignment is added only when it gained a binding. A list of only Guest or
                // unresolved roles therefore adds no empty assignment.
                if (roleAssignment.RoleDefinitionBindings.Count > 0)
                {
                    try
                    {
                        item.RoleAssignments.Add(roleAssignment);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            else
            {
                if (needUpdate)
                {
                    try
                    {
                        roleAssignment.Update();
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the item permission.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="member">The specific member.</param>
        /// <param name="roleDefinitions">The role definitions.</param>
        public static void RemoveItemPermission(SPListItem item, SPPrincipal member, IList<SPRoleDefinition> roleDefinitions)
        {
            // Inheritance is broken even when the principal turns out to hold nothing on the item.
            if (!item.HasUniqueRoleAssignments)
            {
                item.BreakRoleInheritance(true);
            }

            SPRoleAssignment roleAssignment = null;

            try
            {
                roleAssignment = item.RoleAssignments.GetAssignmentByPrincipal(member);
            }
            catch
            {
                // A principal with no assignment on the item has nothing to remove.
                return;
            }

            bool needUpdate = false;
            foreach (SPRoleDefinition roleDefinition in roleDefinitions)
            {
                TryCatch.Run(
                    delegate
                    {
                        // Check whether the current role has granted to user.
                        if ((roleDefinition.Type != SPRoleType.Guest) &&
                            (roleAssignment.RoleDefinitionBindings.Contains(roleDefinition)))
                        {
                            // Remove the role from the user.
                            try
                            {
                                roleAssignment.RoleDefinitionBindings.Remove(roleDefinition);
                                needUpdate = true;
                            }
                            catch
                            {
                            }
                        }
                    });
            }

            // Update the role assignment.
            if (needUpdate)
            {
                try
                {
                    roleAssignment.Update();
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes all item permissions.
        /// </summary>
        /// <param name="item">The specific item.</param>
        public static void RemoveItemAllPermissions(SPListItem item)
        {
            // The web's AllowUnsafeUpdates value is captured before the break and restored after
            // it, so the break leaves that setting as it was.
            if (!item.HasUniqueRoleAssignments)
            {
                bool allowOriginalUnsafeUpdates = item.ParentList.ParentWeb.AllowUnsafeUpdates;
                item.BreakRoleInheritance(true);
                item.ParentList.ParentWeb.AllowUnsafeUpdates = allowOriginalUnsafeUpdates;
            }

            // Member IDs are copied into an array before removal, so the removal does not walk a
            // collection it is changing.
            int roleCount = item.RoleAssignments.Count;
            int[] roleIds = new int[roleCount];

            for (int i = 0; i < roleCount; i++)
            {
                roleIds[i] = item.RoleAssignments[i].Member.ID;
            }

            // Every member that holds an assignment on the item is removed, including those copied
            // from the parent by the break above.
            RemoveMemebersFromRoleAssignments(item.RoleAssignments, roleIds, -1);
        }

        /// <summary>
        /// Removes a role from the item permissions.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="roleDefinition">The specific role definition.</param>
        public static void RemoveItemPermission(SPListItem item, SPRoleDefinition roleDefinition)
        {
            // Strips the role from every principal on the item. Unlike the member overloads, this
            // one does not break inheritance first.
            foreach (SPRoleAssignment roleAssignment in item.RoleAssignments)
            {
                TryCatch.Run(
                    delegate
                    {
                        // Each assignment holding the role is updated on its own, and failures are
                        // discarded.
                        if (roleAssignment.RoleDefinitionBindings.Contains(roleDefinition))
                        {
                            try
                            {
                                roleAssignment.RoleDefinitionBindings.Remove(roleDefinition);
                                roleAssignment.Update();
                            }
                            catch
                            {
                            }
                        }
                    });
            }
        }

        /// <summary>
        /// Removes the item permission.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="member">The specific member.</param>
        public static void RemoveItemPermission(SPListItem item, SPPrincipal member)
        {
            // No inheritance break and no exception handling here: whatever Remove throws reaches
            // the caller.
            item.RoleAssignments.Remove(member);
        }

        /// <summary>
        /// Removes the item permission.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="member">The specific member.</param>
        /// <param name="roleDefinition">The specific role definition.</param>
        public static void RemoveItemPermission(SPListItem item, SPPrincipal member, SPRoleDefinition roleDefinition)
        {
            if (!item.HasUniqueRoleAssignments)
            {
                item.BreakRoleInheritance(true);
            }

            // Guest roles are never removed, but inheritance has already been broken by this
            // point.
            if (roleDefinition.Type != SPRoleType.Guest)
            {
                SPRoleAssignment roleAssignment = null;

                // Check whether the current principal has added to the item before.
                try
                {
                    roleAssignment = item.RoleAssignments.GetAssignmentByPrincipal(member);
                }
                catch
                {
                    // A principal with no assignment on the item has nothing to remove.
                    return;
                }

                // Check whether the current role has granted to user.
                if (roleAssignment.RoleDefinitionBindings.Contains(roleDefinition))
                {
                    // Remove the role from the user.
                    try
                    {
                        roleAssignment.RoleDefinitionBindings.Remove(roleDefinition);
                        roleAssignment.Update();
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Removes the memebers from role assignments.
        /// </summary>
        /// <param name="roleAssignments">The role assignments.</param>
        /// <param name="idsToRemove">The ids to remove.</param>
        /// <param name="roleId">The role id.</param>
        public static void RemoveMemebersFromRoleAssignments(SPRoleAssignmentCollection roleAssignments, int[] idsToRemove, int roleId)
        {
            // RemoveMembers is non-public and reached through reflection. If the member is absent,
            // InvokeMember throws MissingMethodException.
            Type roleAssignmentCollectionType = typeof(SPRoleAssignmentCollection);

            roleAssignmentCollectionType.InvokeMember("RemoveMembers", BindingFlags.InvokeMethod | BindingFlags.NonPublic | BindingFlags.Instance, null, roleAssignments, new object[] { idsToRemove, roleId });
        }

        /// <summary>
        /// Verifies the permissions.
        /// </summary>
        /// <param name="web">The specific web.</param>
        /// <param name="permissions">The specific permission mask.</param>
        public static void VerifyPermissions(SPWeb web, SPBasePermissions permissions)
        {
            // On a missing permission, the browser is sent to AccessDenied.aspx under the layouts
            // folder. The current URL is URL-encoded into Source, so its own query string stays
            // within one parameter value.
            if (!web.DoesUserHavePermissions(permissions))
            {
                // HttpContext.Current is read only on this path, so a denial outside a web request
                // throws.
                SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current,
                    string.Format("Source={0}", HttpUtility.UrlEncode(HttpContext.Current.Request.Url.ToString())));
            }
        }

        /// <summary>
        /// Verifies the permissions.
        /// </summary>
        /// <param name="list">The specific list.</param>
        /// <param name="permissions">The specific permission mask.</param>
        public static void VerifyPermissions(SPList list, SPBasePermissions permissions)
        {
            // Same redirect as the SPWeb overload, with the check made against the list.
            if (!list.DoesUserHavePermissions(permissions))
            {
                SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current,
                    string.Format("Source={0}", HttpUtility.UrlEncode(HttpContext.Current.Request.Url.ToString())));
            }
        }

        /// <summary>
        /// Verifies the permissions.
        /// </summary>
        /// <param name="item">The specific item.</param>
        /// <param name="permissions">The specific permission mask.</param>
        public static void VerifyPermissions(SPListItem item, SPBasePermissions permissions)
        {
            // Same redirect as the SPWeb overload, with the check made against the item.
            if (!item.DoesUserHavePermissions(permissions))
            {
                SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.Static | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current,
                    string.Format("Source={0}", HttpUtility.UrlEncode(HttpContext.Current.Request.Url.ToString())));
            }
        }
    }
}
