/*
 * Bit flags for field restrictions; values combine, so Hidden_New with ReadOnly gives 5.
 */
using System;

namespace GarriRex.ColumnViewPermission.API.ColumnPermissionModule
{
    [Flags]
    public enum FieldPermissionType
    {
        Unknow = 0,
        Hidden_New = 1,
        Hidden_Edit = 2,
        ReadOnly = 4,
        Hidden_Display = 8,
    }
}
