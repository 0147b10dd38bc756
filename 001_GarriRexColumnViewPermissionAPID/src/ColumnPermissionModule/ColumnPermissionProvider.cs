/*
 * Answers field permission questions for one SharePoint list. Each call builds a ValidationContext
 * from an item or from the list, together with the requesting user, the list's setting repository
 * and the feature flag. It passes that context to a fresh handler chain from
 * ColumnPermissionHandlerChainGenerator and reads the typed result. The single-field checks narrow
 * the context to a one-entry field pool and then test flag bits of the returned permission. The
 * feature flag is looked up once per provider and reused by every later call.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule;
using ElriFen.SharePoint.Security;
using FieldPermissionType = GarriRex.ColumnViewPermission.API.ColumnPermissionModule.FieldPermissionType;
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionModule
{
    public class ColumnPermissionProvider : IColumnPermissionProvider
    {
        /// <summary>
        /// This is the list whose parent site is checked for the feature and for which the
        /// repository is built in the constructor.
        /// </summary>
        private SPList List { get; set; }
        private ColumnPermissionSettingRepository ColumnPermissionSettingRepository { get; set; }
        /// <summary>
        /// Null until IsFeatureActivated is first read; after that it holds the cached lookup
        /// result.
        /// </summary>
        private bool? isFeatureActivated;
        public bool IsFeatureActivated
        {
            get
            {
                if (!isFeatureActivated.HasValue)
                {
                    // Only the first read queries the site. Later reads on this instance return
                    // the stored value, even if the feature has been activated or removed since
                    // then.
                    isFeatureActivated = VerifyIsFeatureActivated(List.ParentWeb.Site);
                }
                return isFeatureActivated.Value;
            }
        }

        public ColumnPermissionProvider(SPList list)
        {
            this.List = list;
            ColumnPermissionSettingRepository = new ColumnPermissionSettingRepository(list);
        }

        public bool DoesItemFieldHiddenForUser(SPListItem listItem, SPField field, SPUser user, SPControlMode controlMode)
        {
            bool isHidden = false;
            // The pool holds only the requested field, keyed by its title, so the chain's result
            // is expected to contain exactly one entry.
            ValidationContext emptyContext = new ValidationContext(listItem, user, ColumnPermissionSettingRepository, IsFeatureActivated, GetFieldPool(new List<SPField> { field }));
            ItemFieldsPermission fieldsPermission = ColumnPermissionHandlerChainGenerator.CreateColumnPermissionHandler().AnalyzeFields<ItemFieldsPermission>(emptyContext);
            // Any count other than one, including zero, leaves the field reported as not hidden.
            if (fieldsPermission.FieldPermissions.Count == 1)
            {
                // FieldPermissionType here is the flags type aliased from
                // API.ColumnPermissionModule, not the Hidden and ReadOnly enum in the settings
                // module. Each mode tests its own bit: for example, a Type carrying Hidden_Edit
                // but not Hidden_Display is hidden in Edit mode and shown in Display mode.
                switch (controlMode)
                {
                    case SPControlMode.New:
                        isHidden = (fieldsPermission.FieldPermissions[0].Type & FieldPermissionType.Hidden_New) != 0;
                        break;
                    case SPControlMode.Edit:
                        isHidden = (fieldsPermission.FieldPermissions[0].Type & FieldPermissionType.Hidden_Edit) != 0;
                        break;
                    case SPControlMode.Display:
                        isHidden = (fieldsPermission.FieldPermissions[0].Type & FieldPermissionType.Hidden_Display) != 0;
                        break;
                    // Modes other than New, Edit and Display never hide the field.
                    default:
                        break;
                }
            }
            return isHidden;
        }

        public bool DoesItemFieldReadOnlyForUser(SPListItem listItem, SPField field, SPUser user)
        {
            bool isReadOnly = false;
            ValidationContext emptyContext = new ValidationContext(listItem, user, ColumnPermissionSettingRepository, IsFeatureActivated, GetFieldPool(new List<SPField> { field }));
            ItemFieldsPermission fieldsPermission = ColumnPermissionHandlerChainGenerator.CreateColumnPermissionHandler().AnalyzeFields<ItemFieldsPermission>(emptyContext);
            if (fieldsPermission.FieldPermissions.Count == 1)
            {
                // ReadOnly is a single bit of the flags value, and it is tested regardless of the
                // form mode.
                isReadOnly = (fieldsPermission.FieldPermissions[0].Type & FieldPermissionType.ReadOnly) != 0;
            }
            return isReadOnly;
        }

        public ItemFieldsPermission GetAllItemFieldsPermission(SPListItem listItem, SPUser user)
        {
            // Uses the constructor overload without a field pool, unlike the single-field and
            // specific-field methods.
            ValidationContext emptyContext = new ValidationContext(listItem, user, ColumnPermissionSettingRepository, IsFeatureActivated);
            return ColumnPermissionHandlerChainGenerator.CreateColumnPermissionHandler().AnalyzeFields<ItemFieldsPermission>(emptyContext);
        }

        public ItemFieldsPermission GetSpecificItemFieldsPermission(SPListItem listItem, SPUser user, List<SPField> fields)
        {
            ValidationContext emptyContext = new ValidationContext(listItem, user, ColumnPermissionSettingRepository, IsFeatureActivated, GetFieldPool(fields));
            return ColumnPermissionHandlerChainGenerator.CreateColumnPermissionHandler().AnalyzeFields<ItemFieldsPermission>(emptyContext);
        }

        public ListFieldsMayBeStatus GetListFieldsMayBeStatus(SPUser user)
        {
            // Built on the list rather than on an item, and the chain is asked for a
            // ListFieldsMayBeStatus instead of an ItemFieldsPermission.
            ValidationContext emptyContext = new ValidationContext(List, user, ColumnPermissionSettingRepository, IsFeatureActivated);
            return ColumnPermissionHandlerChainGenerator.CreateColumnPermissionHandler().AnalyzeFields<ListFieldsMayBeStatus>(emptyContext);
        }

        private bool VerifyIsFeatureActivated(SPSite site)
        {
            bool featureActivated = false;
            // The delegate writes its answer into the captured local, which is read after the call
            // returns; the delegate queries the SPSite it is handed, not the outer site argument.
            SecurityUtility.RunWithAccountsChainPrivileges(site, delegate(SPSite delegateSite)
            {
                // The feature counts as activated when the site collection's feature collection
                // returns a non-null entry for this fixed id.
                featureActivated = delegateSite.Features[new Guid("1D27901A-6A24-42c2-A743-BC0CD187002C")] != null;
            });
            return featureActivated;
        }

        private Dictionary<string, SPField> GetFieldPool(IEnumerable<SPField> fields)
        {
            Dictionary<string, SPField> fieldPool = new Dictionary<string, SPField>();
            foreach (SPField field in fields)
            {
                // Dictionary.Add throws ArgumentException when two fields share a title, and a
                // null sequence fails at the foreach.
                fieldPool.Add(field.Title, field);
            }
            return fieldPool;
        }
    }
}
