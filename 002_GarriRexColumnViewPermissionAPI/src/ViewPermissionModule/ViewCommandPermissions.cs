/*
 * Permission entry for one view: identifies it by Guid, name and URL, with flags that hide it,
 * make it read-only, or hide commands.
 */
using System;
using System.Web;

namespace GarriRex.ColumnViewPermission.API.ViewPermissionModule
{
    public class ViewCommandPermissions
    {
        /// <summary>
        /// Guid, whereas FullViewPermissions.DefaultViewId is a string.
        /// </summary>
        public Guid ViewId { get; set; }
        public string ViewName { get; set; }
        public string Url { get; set; }
        public bool Hidden { get; set; }
        public bool Readonly { get; set; }
        public bool HideAlert { get; set; }
        public bool HideGridEdit { get; set; }
        public bool HideExportToExcel { get; set; }
        public bool HideOpenFilterPane { get; set; }
        public bool HideOpenDetailPane { get; set; }
    }
}
