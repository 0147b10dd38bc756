/*
 * Wraps the per-view permission list returned for one user.
 */
using System.Collections.Generic;

namespace GarriRex.ColumnViewPermission.API.ViewPermissionModule
{
    public struct ViewsPermission
    {
        public List<ViewPermission> ViewPermissions { get; set; }
    }
}
