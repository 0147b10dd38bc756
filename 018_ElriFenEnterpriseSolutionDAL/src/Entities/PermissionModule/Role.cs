/*
 * Maps a named role that owns many Permission rows. It shares the RoleAccessControlList link table
 * with AccessControlList, so each role can sit in many lists and each list can hold many roles.
 */
using System;
using System.Collections.Generic;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule
{
    [ActiveRecord("Role")]
    public class Role : ActiveRecordBase<Role>
    {
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set; }

        [Version("Version")]
        public int Version { get; set; }

        [Property("Name")]
        public string Name { get; set; }

        [HasMany(typeof(Permission))]
        public IList<Permission> Permissions { get; set; }

        [HasAndBelongsToMany(typeof(AccessControlList), Table = "RoleAccessControlList", ColumnKey = "RoleId", ColumnRef = "AccessControlListId")]
        public IList<AccessControlList> AccessControlLists { get; set; }
    }
}
