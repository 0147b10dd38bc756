/*
 * Holds the inputs shared by the column permission handlers: the securable object being checked,
 * the user, the setting repository, a feature flag and a pool of SPField objects keyed by string.
 * The constructor derives RelateList from the securable object, where an SPList is its own related
 * list and an SPListItem gives its ParentList.
 */
using Microsoft.SharePoint;
using System.Collections.Generic;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;


namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule
{
    internal class ValidationContext
    {
        public SPSecurableObject SecurableObject { get; private set; }
        public SecurableObjectType SecurableObjectType { get; private set; }
        public SPList RelateList { get; private set; }
        public SPUser User { get; private set; }
        public ColumnPermissionSettingRepository ColumnPermissionSettingRepository { get; private set; }
        /// <summary>
        /// The only property with a public setter; the shorter constructor starts it as a new empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, SPField> FieldPool { get; set; }
        public bool IsFeatureActivated { get; private set; }

        /// <summary>
        /// Delegates to the full constructor with a new empty field pool.
        /// </summary>
        public ValidationContext(SPSecurableObject securableObject, SPUser user, ColumnPermissionSettingRepository columnPermissionSettingRepository, bool isFeatureActivated)
            : this(securableObject, user, columnPermissionSettingRepository, isFeatureActivated, new Dictionary<string, SPField>())
        {

        }

        public ValidationContext(SPSecurableObject securableObject, SPUser user, ColumnPermissionSettingRepository columnPermissionSettingRepository, bool isFeatureActivated, Dictionary<string, SPField> fieldPool)
        {
            SecurableObject = securableObject;
            // For any other kind of securable object, such as a web, SecurableObjectType and
            // RelateList keep their default values, and RelateList stays null.
            if (securableObject is SPList)
            {
                SecurableObjectType = SecurableObjectType.SPList;
                RelateList = securableObject as SPList;
            }
            else if (securableObject is SPListItem)
            {
                SecurableObjectType = SecurableObjectType.SPListItem;
                RelateList = (securableObject as SPListItem).ParentList;
            }
            User = user;
            FieldPool = fieldPool;
            ColumnPermissionSettingRepository = columnPermissionSettingRepository;
            IsFeatureActivated = isFeatureActivated;
        }
    }
}
