using System;
using System.Linq;
using System.Web.Script.Serialization;
using ElriFen.Core.Xml;
using ElriFen.PermissionBoost.Settings;
using Microsoft.SharePoint;

namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>
    /// A list's view permission setting as a whole: kept as XML on the list's root folder under the key that
    /// the view permission provider reads.
    /// </summary>
    public static class ViewPermissionMainController
    {
        internal const string SettingKey = "RentaNor_SharePoint_Together_View_Permission_";

        /// <summary>True when the list has a stored setting.</summary>
        internal static bool HasViewPermissionConf(SPList list)
        {
            object text = list.RootFolder.Properties[SettingKey];
            return text != null && text.ToString().Length > 0;
        }

        /// <summary>The stored setting, or a new disabled one without parts.</summary>
        internal static ViewPermissionConf LoadViewPermissionConf(SPList list)
        {
            if (!HasViewPermissionConf(list))
            {
                return new ViewPermissionConf { Id = Guid.NewGuid() };
            }
            return XmlSerializerT.Deserialize<ViewPermissionConf>(list.RootFolder.Properties[SettingKey].ToString());
        }

        public static ViewPermissionConf LoadViewPermissionConf(SPWeb web, Guid listId)
        {
            return LoadViewPermissionConf(web.Lists[listId]);
        }

        public static void SaveViewPermissionConf(SPList list, ViewPermissionConf conf)
        {
            SPFolder rootFolder = list.RootFolder;
            rootFolder.Properties[SettingKey] = XmlSerializerT.Serialize(conf);
            rootFolder.Update();
        }

        public static void SwitchViewPermissionConfState(SPWeb web, Guid listId, bool enabled)
        {
            SPList list = web.Lists[listId];
            ViewPermissionConf conf = LoadViewPermissionConf(list);
            conf.Enabled = enabled;
            SaveViewPermissionConf(list, conf);
        }

        public static void DeleteViewPermissionConfPart(SPWeb web, Guid listId, Guid partId)
        {
            SPList list = web.Lists[listId];
            ViewPermissionConf conf = LoadViewPermissionConf(list);
            conf.PermissionParts.RemoveAll(part => part.Id == partId);
            SaveViewPermissionConf(list, conf);
        }

        /// <summary>The part with this id, or null.</summary>
        public static object GetViewPermissionPartById(SPWeb web, string partId, string listId)
        {
            ViewPermissionConf conf = LoadViewPermissionConf(web.Lists[new Guid(listId)]);
            Guid id = new Guid(partId);
            return conf.PermissionParts.FirstOrDefault(part => part.Id == id);
        }

        /// <summary>The setting's state and its parts' names and states, as JSON for the settings page.</summary>
        public static string GetClientDataModel(SPList list)
        {
            ViewPermissionConf conf = LoadViewPermissionConf(list);
            var model = new
            {
                ListId = list.ID,
                ListTitle = list.Title,
                Configured = HasViewPermissionConf(list),
                conf.Enabled,
                DefaultViewPermissionType = conf.DefaultViewPermissionType.ToString(),
                Parts = conf.PermissionParts.Select(part => new { part.Id, part.Name, part.Enabled }).ToList()
            };
            return new JavaScriptSerializer().Serialize(model);
        }
    }
}
