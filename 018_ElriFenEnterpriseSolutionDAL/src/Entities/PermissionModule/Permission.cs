/*
 * Maps a named permission that belongs to one Role through the RoleId column; Role.Permissions
 * lists the permissions carrying that role's key.
 */
using System;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace ElriFen.EnterpriseSolution.DAL.Entities.PermissionModule
{
    [ActiveRecord("Permission")]
    public class Permission : ActiveRecordBase<Permission>
    {
        [PrimaryKey(PrimaryKeyType.Guid)]
        public Guid Id { get; set; }

        [Version("Version")]
        public int Version { get; set; }

        [Property("Name")]
        public string Name { get; set; }

        [BelongsTo("RoleId")]
        public Role Role { get; set; }
    }
}
