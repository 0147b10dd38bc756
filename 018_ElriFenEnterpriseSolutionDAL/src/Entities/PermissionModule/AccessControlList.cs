/*
 * Maps a named access control list owned by one UserProfile through UserProfileId and linked to
 * many Roles through the RoleAccessControlList table.
 */
using System;
using System.Collections.Generic;
using Castle.ActiveRecord;
using NHibernate.Criterion;
using ElriFen.EnterpriseSolution.DAL.Entities.TaskModule;

namespace ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule
{
    [ActiveRecord("AccessControlList")]
    public class AccessControlList : ActiveRecordBase<AccessControlList>
    {
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set; }

        [Version("Version")]
        public int Version { get; set; }

        [Property("Name")]
        public string Name { get; set; }

        [BelongsTo("UserProfileId")]
        public UserProfile User { get; set; }

        /// <summary>
        /// Role.AccessControlLists maps this same link table with ColumnKey and ColumnRef swapped,
        /// so both sides must keep matching column names.
        /// </summary>
        [HasAndBelongsToMany(typeof(Role), Table = "RoleAccessControlList", ColumnKey = "AccessControlListId", ColumnRef = "RoleId")]
        public IList<Role> Roles { get; set; }
    }
}
