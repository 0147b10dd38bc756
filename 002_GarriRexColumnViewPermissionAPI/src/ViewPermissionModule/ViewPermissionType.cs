/*
 * Bit flags for views; Hidden with Readonly combines to 3.
 */
using System;

namespace GarriRex.ColumnViewPermission.API.ViewPermissionModule
{
    [Flags]
    public enum ViewPermissionType
    {
        Unknow = 0,
        Hidden = 1,
        Readonly = 2

    }
}
