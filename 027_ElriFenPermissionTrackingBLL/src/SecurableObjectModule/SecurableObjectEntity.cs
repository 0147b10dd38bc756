/*
 * Changes permissions on securable objects within one SPWeb. It removes, reads, copies, breaks and
 * resets role assignments, and removes users from all of their groups. Each login name is resolved
 * first as a site group name and then as a user. Each change raises the web's AllowUnsafeUpdates,
 * then restores the saved value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.EnterpriseSolution.DAL.ServiceAgents;

namespace ElriFen.PermissionTracking.BLL.SecurableObjectModule
{
    /// <summary>
    /// This is wrapper of SPSecurableObject. 
    /// </summary>
    public class SecurableObjectEntity
    {
        /// <summary>
        /// This web resolves every principal and has its AllowUnsafeUpdates switched during each
        /// change.
        /// </summary>
        SPWeb Web { get; set; }

        public SecurableObjectEntity(SPWeb web)
        {
            this.Web = web;
        }

        /// <summary>
        /// A site group with that name wins over a user. If the group lookup throws, the name is
        /// resolved as a user. An SPException from that second step gives null, and other
        /// exceptions propagate.
        /// </summary>
        private SPPrincipal GetUserFromLoginName(string loginName)
        {
            try
            {
                try
                {
                    return Web.SiteGroups[loginName];
                }
                catch (Exception ex)
                {
                    return PrincipalUtility.EnsureUser(Web, loginName);
                }
            }
            catch (SPException ex)
            {
                return null;
            }
        }

        public void RemoveUserPermission(
            ISecurableObject secObject,
            string[] loginNames
            )
        {
            bool allowUnsafeUpdates = Web.AllowUnsafeUpdates;
            Web.AllowUnsafeUpdates = true;

            SPPrincipal principal = null;
            // Names that resolve to no principal are skipped without any notice.
            foreach (string loginName in loginNames)
            {
                principal = this.GetUserFromLoginName(loginName);
                if (principal != null)
                {
                    secObject.RoleAssignments.Remove(principal);
                }
            }
            Web.AllowUnsafeUpdates = allowUnsafeUpdates;
        }

        public SPRoleAssignment GetUserPermission(
            ISecurableObject secObject,
            string loginName)
        {
            SPRoleAssignment roleAssignment = null;
            SPPrincipal principal = this.GetUserFromLoginName(loginName);
            if (principal != null)
            {
                try
                {
                    // If the principal has no assignment on the object, the exception is swallowed
                    // and null is returned.
                    roleAssignment = secObject.RoleAssignments.GetAssignmentByPrincipal(principal);
                }
                catch
                {
                    //no such role assignment
                }
            }
            return roleAssignment;
        }

        public void SetUserPermission(
            ISecurableObject secObject, 
            SPRoleAssignment roleAssignment, 
            string loginName)
        {
            // A null roleAssignment, for example from GetUserPermission for a principal without an
            // assignment, means nothing is copied.
            if (secObject != null && roleAssignment != null) // for condition that the user does not have unique permission.
            {
                // All() is true on an empty set, so an assignment with no bindings is skipped, as
                // is one whose bindings are all hidden.
                if (!roleAssignment.RoleDefinitionBindings.Cast<SPRoleDefinition>().All(def => def.Hidden))//don't need add permission without any permission level
                {
                    bool allowUnsafeUpdates = Web.AllowUnsafeUpdates;
                    Web.AllowUnsafeUpdates = true;

                    SPPrincipal principal = this.GetUserFromLoginName(loginName);
                    if (principal == null)
                    {
                        return;
                    }
                    SPRoleAssignment newRoleAssignment = new SPRoleAssignment(principal);
                    // The new assignment takes the source's bindings, hidden ones included, for
                    // the target principal.
                    newRoleAssignment.ImportRoleDefinitionBindings(roleAssignment.RoleDefinitionBindings);
                    secObject.RoleAssignments.Add(newRoleAssignment);

                    Web.AllowUnsafeUpdates = allowUnsafeUpdates;
                }
            }
        }

        public void CopyUserPermission(
            ISecurableObject secObject,
            string fromLoginName,
            string toLoginName
            )
        {
            // The source principal's assignment is read from the same object it is copied onto.
            this.SetUserPermission(secObject, this.GetUserPermission(secObject, fromLoginName), toLoginName);
        }

        public void BreakInheritance(ISecurableObject secObject)
        {
            // An object that already has unique assignments is left as it is.
            if (secObject.HasUniqueRoleAssignments)
            {
                return;
            }
            bool allowUnsafeUpdates = Web.AllowUnsafeUpdates;
            Web.AllowUnsafeUpdates = true;

            // Passing true copies the inherited assignments onto the object.
            secObject.BreakRoleInheritance(true);

            Web.AllowUnsafeUpdates = allowUnsafeUpdates;
        }

        public void InheritInheritance(ISecurableObject secObject)
        {
            if (!secObject.HasUniqueRoleAssignments)
            {
                return;
            }
            bool allowUnsafeUpdates = Web.AllowUnsafeUpdates;
            Web.AllowUnsafeUpdates = true;

            // This drops the object's own assignments and makes it inherit from its parent again.
            secObject.ResetRoleInheritance();

            Web.AllowUnsafeUpdates = allowUnsafeUpdates;
        }

        public void RemoveGroupsUserBelongsTo(string[] loginName)
        {
            foreach (string login in loginName)
            {
                RemoveGroupsUserBelongsTo(login);
            }
        }

        public void RemoveGroupsUserBelongsTo(string loginName)
        {
            SPPrincipal principal = this.GetUserFromLoginName(loginName);
            // Only users are removed from groups. A name that resolves to a group, or to nothing,
            // is ignored.
            if (principal == null || principal is SPGroup)
            {
                return;
            }
            SPUser user = principal as SPUser;
            bool allowUnsafeUpdates = Web.AllowUnsafeUpdates;
            Web.AllowUnsafeUpdates = true;

            SPGroupCollection groupsUserBelongsTo = user.Groups;
            // The group list is copied first, because removing a group changes the collection
            // being enumerated.
            foreach (SPGroup group in groupsUserBelongsTo.Cast<SPGroup>().ToList())
            {
                user.Groups.RemoveByID(group.ID);
            }

            Web.AllowUnsafeUpdates = allowUnsafeUpdates;
        }
    }
}
