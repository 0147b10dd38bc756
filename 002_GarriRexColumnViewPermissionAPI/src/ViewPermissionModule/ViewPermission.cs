/*
 * Holds one view's id, title and combined hidden and read-only flags.
 */
using System;

namespace GarriRex.ColumnViewPermission.API.ViewPermissionModule
{
    public struct ViewPermission
    {
        public Guid ViewId { get; set; }

        public string ViewTitle { get; set; }

        public ViewPermissionType Type { get; set; }
    }
}
