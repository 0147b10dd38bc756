/*
 * Holds one field's id, title and combined permission flags for an item.
 */
using System;

namespace GarriRex.ColumnViewPermission.API.ColumnPermissionModule
{
    public struct FieldPermission
    {
        public Guid FieldId { get; set; }
        public string FieldTitle { get; set; }
        public FieldPermissionType Type { get; set; }
    }
}
