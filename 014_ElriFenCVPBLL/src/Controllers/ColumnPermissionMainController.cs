using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.Core.Xml;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using Microsoft.SharePoint;

namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>
    /// A list's column permission setting: kept as XML on the list's root folder under the key that the column
    /// permission engine reads.
    /// </summary>
    public static class ColumnPermissionMainController
    {
        internal const string SettingKey = "RentaNor_SharePoint_Together_Permission_";

        internal static bool HasColumnPermissionConf(SPList list)
        {
            object text = list.RootFolder.Properties[SettingKey];
            return text != null && text.ToString().Length > 0;
        }

        /// <summary>The stored setting, or a new disabled one without parts.</summary>
        public static ColumnPermissionSetting LoadColumnPermissionConf(SPList list)
        {
            if (!HasColumnPermissionConf(list))
            {
                return new ColumnPermissionSetting { Id = Guid.NewGuid(), PermissionParts = new List<PermissionPart>() };
            }
            ColumnPermissionSetting setting = XmlSerializerT.Deserialize<ColumnPermissionSetting>(list.RootFolder.Properties[SettingKey].ToString());
            if (setting.PermissionParts == null)
            {
                setting.PermissionParts = new List<PermissionPart>();
            }
            return setting;
        }

        public static void SaveColumnPermissionConf(SPList list, ColumnPermissionSetting setting)
        {
            SPFolder rootFolder = list.RootFolder;
            rootFolder.Properties[SettingKey] = XmlSerializerT.Serialize(setting);
            rootFolder.Update();
        }

        /// <summary>Applies change to the list's setting and stores it.</summary>
        public static void ChangeColumnPermissionConf(SPList list, Action<ColumnPermissionSetting> change)
        {
            ColumnPermissionSetting setting = LoadColumnPermissionConf(list);
            change(setting);
            SaveColumnPermissionConf(list, setting);
        }

        public static PermissionPart FindPart(ColumnPermissionSetting setting, Guid partId)
        {
            return setting.PermissionParts.FirstOrDefault(part => part.Id == partId);
        }
    }
}
