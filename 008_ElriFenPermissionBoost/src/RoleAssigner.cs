/*
 * Pairs a principal with a list of role definitions. Two instances are equal when their member IDs
 * match and ProjectGlobal.CollectionContainSameItems accepts both role lists. The hash code is
 * built from the member ID and the role IDs in ascending order, so role order does not change it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;

namespace ElriFen.PermissionBoost
{
    public class RoleAssigner
    {

        private List<SPRoleDefinition> roles = new List<SPRoleDefinition>();

        public SPPrincipal Member
        {
            get { return member; }
            set { member = value; }
        }
        private SPPrincipal member;


        public List<SPRoleDefinition> Roles
        {
            get { return roles; }
            set { roles = value; }
        }

        #region Override

        public override bool Equals(object obj)
        {
            bool ret = false;
            if (obj is RoleAssigner)
            {
                RoleAssigner target = obj as RoleAssigner;
                ret = Member.ID.Equals(target.Member.ID)
                    && ProjectGlobal.CollectionContainSameItems<SPRoleDefinition>(this.Roles, target.Roles);
            }
            return ret;
        }

        public override int GetHashCode()
        {
            // This sorts the Roles list in place, so computing a hash reorders the caller's list.
            this.Roles.Sort(delegate(SPRoleDefinition x, SPRoleDefinition y) { return x.Id.CompareTo(y.Id); });
            StringBuilder unqueString = new StringBuilder();
            unqueString.Append(this.Member.ID);
            foreach (SPRoleDefinition item in this.Roles)
            {
                unqueString.AppendFormat(";{0}",item.Id.ToString());
            }
            // Example: member ID 7 with role IDs 3 and 2 hashes the string "7;2;3".
            return unqueString.ToString().GetHashCode();
        }
        #endregion
    }
}
