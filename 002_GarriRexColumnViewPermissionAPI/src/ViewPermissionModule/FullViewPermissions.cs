/*
 * Data holder pairing default-view, create-view and redirect settings with a list of per-view
 * permission entries.
 */
using System.Collections.Generic;

namespace GarriRex.ColumnViewPermission.API.ViewPermissionModule
{
    public class FullViewPermissions
    {
        public bool DisableCreateView { get; set; }
        public string DefaultViewId { get; set; }
        public string DefaultViewName { get; set; }
        public string RedirectPage { get; set; }
        /// <summary>
        /// Starts empty rather than null.
        /// </summary>
        public List<ViewCommandPermissions> Views { get; set; } = new List<ViewCommandPermissions>();
    }
}
