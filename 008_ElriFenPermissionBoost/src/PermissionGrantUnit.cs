/*
 * Holds one grant rule: an optional condition, item role names, and form and view permission
 * settings, each with its own enable flag. CheckCondition lets an item through when the condition
 * is off or ProjectGlobal accepts it. AssignItemPermission resolves the role names against the
 * item's web once, through GetRoleDefinitions, and then adds those roles to each member in turn.
 * Exceptions during lookup or per-member assignment are caught and discarded.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.Common;
using ElriFen.SharePoint;

namespace ElriFen.PermissionBoost
{
    public class PermissionGrantUnit
    {
        private bool enableCondition;
        private string condition = string.Empty;
        private bool enableItemPermission;
        /// <summary>
        /// Role names resolved against the item's web when item permissions are granted; starts
        /// empty, so a new unit grants no roles.
        /// </summary>
        private List<string> itemPermissionRoleNames = new List<string>();
        private bool enableColumnPermission;
        private FormPermissionSetting formPermission = new FormPermissionSetting();
        private bool enableViewPermission;
        private ViewPermissionSetting viewPermission = new ViewPermissionSetting();
        public PermissionGrantUnit()
        {

        }
        public bool EnableCondition
        {
            get { return enableCondition; }
            set { enableCondition = value; }
        }
        public string Condition
        {
            get { return condition; }
            set { condition = value; }
        }
        public bool EnableItemPermission
        {
            get { return enableItemPermission; }
            set { enableItemPermission = value; }
        }
        public List<string> ItemPermissionRoleNames
        {
            get { return itemPermissionRoleNames; }
            set { itemPermissionRoleNames = value; }
        }
        public bool EnableColumnPermission
        {
            get { return enableColumnPermission; }
            set { enableColumnPermission = value; }
        }
        public FormPermissionSetting FormPermission
        {
            get { return formPermission; }
            set { formPermission = value; }
        }
        public bool EnableViewPermission
        {
            get { return enableViewPermission; }
            set { enableViewPermission = value; }
        }
        public ViewPermissionSetting ViewPermission
        {
            get { return viewPermission; }
            set { viewPermission = value; }
        }
        /// <summary>
        /// check condition
        /// </summary>
        /// <param name="item">list item</param>
        /// <returns>result</returns>
        internal bool CheckCondition(SPListItem item)
        {
            // Short-circuits: when EnableCondition is false every item passes and the Condition
            // text is never evaluated.
            return (!EnableCondition) || (ProjectGlobal.CheckCondition(item, Condition));
        }
        /// <summary>
        /// assign item permission
        /// </summary>
        /// <param name="item">item</param>
        /// <param name="members">members</param>
        internal void AssignItemPermission(SPListItem item, List<SPPrincipal> members)
        {
            //get Role Definitions
            List<SPRoleDefinition> roleDefinitions = GetRoleDefinitions(item.Web);
            // The role definitions looked up once above are shared by every member; the try sits
            // inside the loop, so an exception for one member still lets the remaining members be
            // processed.
            foreach (SPPrincipal member in members)
            {
                try
                {
                    // An empty role list means no member receives anything. GetRoleDefinitions
                    // also returns an empty list when its lookup throws.
                    if(roleDefinitions.Count>0)
                        PermissionUtility.AddItemPermission(item, member, roleDefinitions);
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// get SPRoleDefinition list
        /// </summary>
        /// <param name="web">web</param>
        /// <returns>SPRoleDefinition list</returns>
        internal List<SPRoleDefinition> GetRoleDefinitions(SPWeb web)
        {
            // Starts as an empty list, so a thrown lookup still gives callers an empty list
            // instead of null.
            List<SPRoleDefinition> roleDefinitions=new List<SPRoleDefinition>();
            try
            {
                roleDefinitions=ProjectGlobal.GetRoleDefinitions(web, ItemPermissionRoleNames);
            }
            catch (Exception)
            {
            }
            return roleDefinitions;
        }
    }
}
