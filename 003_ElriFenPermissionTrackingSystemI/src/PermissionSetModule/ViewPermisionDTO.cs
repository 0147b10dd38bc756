/*
 * Bundles permission rows with their grid column layout. Both lists are stored by reference,
 * without copying, so later changes to them show through.
 */
using System.Collections.Generic;
using ElriFen.PermissionTracking.SystemInterface.GridLayoutModule;

namespace ElriFen.PermissionTracking.SystemInterface.PermissionSetModule
{
	public class ViewPermisionDTO
    {
        public ViewPermisionDTO(List<PermissionSet> permissionSets, List<GridLayout> gridLayouts)
        {
            PermissionSets = permissionSets;
            GridLayouts = gridLayouts;
        }
        public List<PermissionSet> PermissionSets { get; private set; }
        public List<GridLayout> GridLayouts { get; private set; }
    }
}
