/*
 * Defines per-user view checks for a list: hidden, read-only, whether views can be created, and
 * flags for all or chosen views.
 */
using Microsoft.SharePoint;

namespace GarriRex.ColumnViewPermission.API.ViewPermissionModule
{
    public interface IViewPermissionProvider
    {
        bool DoesViewHiddenForUser(SPView view, SPUser user);

        bool DoesViewReadonlyForUser(SPView view, SPUser user);

        bool DoesUserCanCreateView(SPUser user);
        ViewsPermission GetAllViewsPermission(SPUser user);

        ViewsPermission GetSpecificViewsPermission(SPUser user, System.Collections.Generic.List<SPView> views);
    }
}
