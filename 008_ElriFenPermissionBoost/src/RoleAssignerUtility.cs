/*
 * Turns an item's role assignments into RoleAssigner objects and merges lists of them by member.
 * Assignments that consist only of Limited Access (SPRoleType.Guest) are dropped. Guest bindings
 * are removed from mixed assignments, and an assigner is kept only if some role remains. The merge
 * methods change the target list and the assigners already in it, combining roles for a member
 * that appears in both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost
{
    public class RoleAssignerUtility
    {
        public static List<RoleAssigner> GetRoleAssignmentsFromItem(SPListItem item)
        {
            // Each member in the result gets its own fresh role list holding only non-Guest
            // definitions.
            List<RoleAssigner> roleAssigners = new List<RoleAssigner>(); ;

            foreach (SPRoleAssignment roleAssignment in item.RoleAssignments)
            {
                // An assignment bound to Guest alone is skipped here. A binding list with several
                // entries goes on to the per-role filter.
                if (!IsOnlyLimitedAccess(roleAssignment))
                {
                    RoleAssigner roleAssigner = new RoleAssigner();
                    roleAssigner.Member = roleAssignment.Member;

                    List<SPRoleDefinition> roleDefinitions = new List<SPRoleDefinition>();
                    foreach (SPRoleDefinition roleDefinition in roleAssignment.RoleDefinitionBindings)
                    {
                        // Limited Access entries are stripped even from assignments that also
                        // carry other roles.
                        if (roleDefinition.Type != SPRoleType.Guest)
                        {
                            roleDefinitions.Add(roleDefinition);
                        }
                    }
                    // An assignment with no bindings at all yields an empty list and is skipped.
                    if (roleDefinitions.Count > 0)
                    {
                        roleAssigner.Roles = roleDefinitions;
                        roleAssigners.Add(roleAssigner);
                    }
                }
            }

            return roleAssigners;
        }

        /// <summary>
        /// Check if the roleDefinitions of the roleAssignment are only Limited Access
        /// </summary>
        /// <param name="roleAssignment"></param>
        /// <returns></returns>
        private static bool IsOnlyLimitedAccess(SPRoleAssignment roleAssignment)
        {
            bool value = false;
            // Only a single Guest binding counts as Limited Access-only. Zero bindings or several
            // bindings return false.
            if (roleAssignment.RoleDefinitionBindings.Count == 1)
            {
                SPRoleDefinition roleDefinition = roleAssignment.RoleDefinitionBindings[0];
                value = roleDefinition.Type == SPRoleType.Guest;
            }
            return value;
        }

        /// <summary>
        /// Add the RoleAssigner to the collection.  If it contains the same one, it will combine the roles.
        /// </summary>
        /// <param name="roleAssigners"></param>
        /// <param name="roleAssigner"></param>
        public static void AddRoleAssigner(List<RoleAssigner> roleAssigners, RoleAssigner roleAssigner)
        {
            // Members are matched with SPPrincipal.Equals rather than by ID, which differs from
            // how RoleAssigner.Equals compares members.
            if (roleAssigners.Exists(delegate(RoleAssigner delegateRoleAssigner) { return delegateRoleAssigner.Member.Equals(roleAssigner.Member); }))
            {
                RoleAssigner foundRoleAssigner = roleAssigners.Find(delegate(RoleAssigner delegateRoleAssigner) { return delegateRoleAssigner.Member.Equals(roleAssigner.Member); });
                foreach (SPRoleDefinition roleDefinition in roleAssigner.Roles)
                {
                    // Roles are deduplicated with the list's Contains, so a definition is added
                    // only if it is not already in the found assigner's list.
                    if (!foundRoleAssigner.Roles.Contains(roleDefinition))
                    {
                        // This adds to the role list of the assigner already in the target, so any
                        // other holder of that list sees the new role too.
                        foundRoleAssigner.Roles.Add(roleDefinition);
                    }
                }
            }
            else
            {
                // The instance itself is stored, not a copy, so later merges into this member
                // change the caller's object.
                roleAssigners.Add(roleAssigner);
            }
        }

        /// <summary>
        /// Add the collection of RoleAssigner to the other collection.  
        /// If the collection contains the same one, it will combine the roles.
        /// </summary>
        /// <param name="targetRoleAssigners"></param>
        /// <param name="sourceRoleAssigners"></param>
        public static void AddRangeRoleAssigner(List<RoleAssigner> targetRoleAssigners, List<RoleAssigner> sourceRoleAssigners)
        {
            // A null source is ignored, while a null target throws as soon as a source entry is
            // added.
            if (sourceRoleAssigners != null)
            {
                foreach (RoleAssigner roleAssigner in sourceRoleAssigners)
                {
                    AddRoleAssigner(targetRoleAssigners, roleAssigner);
                }
            }
        }
    }
}
