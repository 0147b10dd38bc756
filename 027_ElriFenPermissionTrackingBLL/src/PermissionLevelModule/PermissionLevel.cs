/*
 * Checks whether a given permission level id is bound in any role assignment on a web, or on one
 * list of that web. Both checks scan each assignment's role definition bindings and return true at
 * the first definition whose id matches, and false if none does.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.SharePoint;
using ElriFen.PermissionTracking.SystemInterface.PermissionLevelModule;

namespace ElriFen.PermissionTracking.BLL.PermissionLevelModule
{
    internal class PermissionLevel : IPermissionLevel
    {
        public PermissionLevel(int permissionLevelId)
        {
            this.PermissionLevelId = permissionLevelId;
        }

        public bool IsPermissionLevelOnWeb(SPWeb web)
        {
            foreach (SPRoleAssignment assignment in web.RoleAssignments)
            {
                foreach (SPRoleDefinition definition in assignment.RoleDefinitionBindings)
                {
                    if (definition.Id == this.PermissionLevelId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsPermissionLevelOnList(SPWeb web, Guid listId)
        {
            // A list id that is not in the web makes this indexer throw, and the exception reaches
            // the caller.
            SPList list = web.Lists[listId];
            foreach (SPRoleAssignment assignment in list.RoleAssignments)
            {
                foreach (SPRoleDefinition definition in assignment.RoleDefinitionBindings)
                {
                    if (definition.Id == this.PermissionLevelId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fixed at construction and compared with SPRoleDefinition.Id.
        /// </summary>
        public int PermissionLevelId { get; private set; }
    }
}
