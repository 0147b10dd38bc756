using System;

namespace GarriRex.ColumnViewPermission.API.ColumnPermissionModule
{
    /// <summary>
    /// Flags combine, e.g. 2 | 4 = 6 means hidden on edit form and read-only.
    /// </summary>
    [Flags]
    public enum FieldPermissionType
    {
        Unknow = 0,
        NewItemHidden = 1,
        EditItemHidden = 2,
        EditItemReadonly = 4,
        ViewItemHidden = 8,
    }
}
