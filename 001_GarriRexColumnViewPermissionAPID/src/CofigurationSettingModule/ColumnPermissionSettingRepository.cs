/*
 * Loads a list's column permission setting once and answers queries about it. The first read of
 * ColumnPermissionSetting deserializes XML from the list's root folder property bag and caches the
 * result in the private field. Every later call on the same instance uses that cached object, so
 * it does not see changes stored afterwards. When nothing is stored, the repository returns a
 * disabled setting with no parts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using System.Linq;

using System.Xml.Serialization;

using Microsoft.SharePoint;
using ElriFen.Core.Xml;
using ElriFen.SharePoint.Security;



namespace GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule
{
    internal class ColumnPermissionSettingRepository
    {
        private ColumnPermissionSetting columnPermissionSetting;

        private string ColumnPermissionSettingKey { get; set; }

        private SPList List { get; set; }

        public ColumnPermissionSetting ColumnPermissionSetting
        {
            get
            {
                // The load is lazy: GetColumnPermissionSetting runs only while the field is null,
                // and because of its fallback the field is never null after the first call.
                return columnPermissionSetting ?? (columnPermissionSetting = GetColumnPermissionSetting());
            }
        }

        public ColumnPermissionSettingRepository(SPList list)
        {
            this.List = list;
            ColumnPermissionSettingKey = "RentaNor_SharePoint_Together_Permission_";
        }

        public bool IsColumnPermissionSettingEnabled()
        {
            return ColumnPermissionSetting.IsEnabled;
        }

        public bool IsColumnPermissionSettingHasNoPermissionPart()
        {
            return ColumnPermissionSetting.PermissionParts.Count == 0;
        }

        public bool IsAllPermissionPartDisabled()
        {
            // All returns true for an empty list, so a setting with no parts also counts as all
            // disabled.
            return ColumnPermissionSetting.PermissionParts.All(permissionPart => !permissionPart.IsEnabled);
        }

        public List<Guid> FindAllPartIds()
        {
            return ColumnPermissionSetting.PermissionParts.Select(permissionPart => permissionPart.Id).ToList();
        }

        public PermissionPart FindPermissionPart(Guid partId)
        {
            // Returns null when no part has this id; when ids are duplicated, the first part in
            // stored order wins.
            return
                ColumnPermissionSetting.PermissionParts.FirstOrDefault(permissionPart => permissionPart.Id == partId);
        }

        private ColumnPermissionSetting GetColumnPermissionSetting()
        {
            ColumnPermissionSetting deserilizedColumnPermissionSetting = null;
            // The property bag is read in a delegate passed to RunWithSystemAccountPrivileges,
            // which gives the delegate its own list reference; the result leaves the delegate
            // through the captured local.
            SecurityUtility.RunWithSystemAccountPrivileges(List, delegateList =>
            {
                var serializedColumnSetting = String.Empty;

                if (delegateList.RootFolder.Properties.ContainsKey(ColumnPermissionSettingKey))
                {
                    serializedColumnSetting =
                        delegateList.RootFolder.Properties[ColumnPermissionSettingKey].ToString();
                }

                if (!String.IsNullOrEmpty(serializedColumnSetting))
                {
                    deserilizedColumnPermissionSetting = 
                        XmlSerializerT.Deserialize<ColumnPermissionSetting>(serializedColumnSetting);
                }
            });

            // Covers both a missing key and an empty value, so callers can read IsEnabled and
            // PermissionParts without null checks.
            if (deserilizedColumnPermissionSetting == null)
            {
                deserilizedColumnPermissionSetting = new ColumnPermissionSetting()
                {
                    Id = Guid.Empty,
                    IsEnabled = false,
                    PermissionParts = new List<PermissionPart>()
                };
            }

            return deserilizedColumnPermissionSetting;
        }
        
    }
}
