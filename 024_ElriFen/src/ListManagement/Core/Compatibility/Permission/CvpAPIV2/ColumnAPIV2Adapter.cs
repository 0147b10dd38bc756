/*
 * Answers IColumnAPI checks from a newer permission provider whose per-field results are flag sets
 * of denied rights. EnsureItemPermDict fetches all field permissions for an item and user in one
 * provider call and maps them by field id. It keeps a few such maps in permissionDict, so repeated
 * field checks on the same item reuse them. Both public checks treat a field with no entry as
 * allowed and turn any exception into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.CoreModule;
using ElriFen.SharePoint.Feature;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.ListManagement.Core.Compatibility.Permission.CvpAPIV2
{
    public class ColumnAPIV2Adapter : IColumnAPI
    {
        private IColumnPermissionProvider provider;
        /// <summary>
        /// Keyed by item ID and user ID joined with an underscore, so item 7 with a null user gives
        /// "7_0".
        /// </summary>
        Dictionary<string, Dictionary<Guid, FieldPermission>> permissionDict = new Dictionary<string, Dictionary<Guid, FieldPermission>>();

        public ColumnAPIV2Adapter(SPList list)
        {
            PermissionFactory factory = new PermissionFactory();
            provider = factory.CreateColumnPermission(list);
        }

        private Dictionary<Guid, FieldPermission> EnsureItemPermDict(SPListItem item, SPUser user)
        {
            if (item == null)
            {
                // A null item yields an empty map, so every field is reported as allowed.
                return new Dictionary<Guid, FieldPermission>();
            }

            // An unsaved item (ID 0) gets a fresh UniqueId if it has none. All unsaved items share
            // the key "0_userId", so they share one cached map for a given user.
            if (item.ID == 0 && item["UniqueId"] == null)
            {
                item["UniqueId"] = Guid.NewGuid();
            }

            string key = string.Format("{0}_{1}", item.ID, user != null ? user.ID : 0);
            Dictionary<Guid, FieldPermission> perms;
            if (permissionDict.ContainsKey(key))
            {
                perms = permissionDict[key];
            }
            else
            {
                // Entries are removed while more than five remain, so the cache holds six maps
                // once the new one is added. The key removed is whichever one the dictionary
                // enumerates first.
                while (permissionDict.Keys.Count > 5)
                {
                    string removekey = permissionDict.Keys.First();
                    permissionDict.Remove(removekey);
                }
                perms = new Dictionary<Guid, FieldPermission>();
                var itemPerms = provider.GetAllItemFieldsPermission(item, user);
                foreach (var p in itemPerms.FieldPermissions)
                {
                    // A later permission for the same field id overwrites the earlier one instead
                    // of throwing.
                    perms[p.FieldId] = p;
                }
                // The map is stored only after the provider call, so a call that throws leaves
                // nothing cached for the key.
                permissionDict.Add(key, perms);
            }
            return perms;
        }

        /// <summary>
        /// The flags mark denied rights, so a field hidden on the edit form or read-only cannot be edited.
        /// </summary>
        public bool CanUserEditField(SPListItem item, SPField field, SPUser user)
        {
            try
            {
                Dictionary<Guid, FieldPermission> itemPerms = EnsureItemPermDict(item, user);
                if (!itemPerms.ContainsKey(field.Id))
                {
                    // A field the provider returned nothing for carries no restriction.
                    return true;
                }
                FieldPermission fieldPerm = itemPerms[field.Id];
                return
                    !fieldPerm.Type.HasFlag(FieldPermissionType.Hidden_Edit) &&
                    !fieldPerm.Type.HasFlag(FieldPermissionType.ReadOnly);
            }
            catch
            {
                // Any failure, including a null field or an error from the provider, denies
                // editing.
                return false;
            }
        }

        public bool CanUserAccessField(SPListItem item, SPField field, SPUser user, SPControlMode model)
        {
            try
            {
                Dictionary<Guid, FieldPermission> itemPerms = EnsureItemPermDict(item, user);
                if (!itemPerms.ContainsKey(field.Id))
                {
                    return true;
                }
                FieldPermission fieldPerm = itemPerms[field.Id];
                // Each form mode checks its own hidden flag; any other mode is allowed.
                switch (model)
                {
                    case SPControlMode.Edit:
                        return !fieldPerm.Type.HasFlag(FieldPermissionType.Hidden_Edit);
                    case SPControlMode.New:
                        return !fieldPerm.Type.HasFlag(FieldPermissionType.Hidden_New);
                    case SPControlMode.Display:
                        return !fieldPerm.Type.HasFlag(FieldPermissionType.Hidden_Display);
                    default:
                        return true;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
