using System;
using System.Linq;
using System.Web.Script.Serialization;
using ElriFen.PermissionBoost.Settings;
using Microsoft.SharePoint;

namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>The parts of a list's view permission setting, and the list's views, for the part form.</summary>
    public static class ViewPermissionPartFormController
    {
        public static void SwitchViewPermissionConfPartStatus(SPWeb web, Guid listId, Guid partId, bool enabled)
        {
            SPList list = web.Lists[listId];
            ViewPermissionConf conf = ViewPermissionMainController.LoadViewPermissionConf(list);
            foreach (ViewPermissionConfPart part in conf.PermissionParts.Where(part => part.Id == partId))
            {
                part.Enabled = enabled;
            }
            ViewPermissionMainController.SaveViewPermissionConf(list, conf);
        }

        /// <summary>Every part as JSON.</summary>
        public static string GetAllViewPermissionParts(SPList list)
        {
            return new JavaScriptSerializer().Serialize(ViewPermissionMainController.LoadViewPermissionConf(list).PermissionParts);
        }

        /// <summary>The part as JSON, or an empty string when the setting has no such part.</summary>
        public static string GetPermissionPartConfig(SPList list, Guid permissionPartId)
        {
            ViewPermissionConfPart part = ViewPermissionMainController.LoadViewPermissionConf(list).PermissionParts.FirstOrDefault(p => p.Id == permissionPartId);
            return part == null ? string.Empty : new JavaScriptSerializer().Serialize(part);
        }

        /// <summary>The list's public views (id, title, URL) as JSON.</summary>
        public static string GetListViews(SPList list)
        {
            var views = list.Views.Cast<SPView>()
                .Where(view => !view.Hidden && !view.PersonalView)
                .Select(view => new { Id = view.ID, view.Title, view.Url })
                .ToList();
            return new JavaScriptSerializer().Serialize(views);
        }
    }
}
