/*
 * Wraps the list-wide per-field status list returned for one user.
 */
using System.Collections.Generic;

namespace GarriRex.ColumnViewPermission.API.ColumnPermissionModule
{
    public struct ListFieldsMayBeStatus
    {
        public List<FieldMayBeStatus> FieldMayBeStatuses { get; set; }
    }
}
