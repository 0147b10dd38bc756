/*
 * Pairs a field's id and title with a set of permission flags.
 */
using System;

namespace GarriRex.ColumnViewPermission.API.ColumnPermissionModule
{
    public struct FieldMayBeStatus
    {
        public Guid FieldId { get; set; }
        public string FiledTitle { get; set; }

        public FieldPermissionType Type { get; set; }
    }
}
