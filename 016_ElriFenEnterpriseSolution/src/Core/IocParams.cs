/*
 * Holds the string keys used to fetch objects from the IoC application context, grouped by module,
 * plus the name of the configuration file. Each key's value equals its field name, but renaming a
 * field does not change the string that is actually looked up. BasePage uses UserManager to obtain
 * its IUser.
 */
using System.ComponentModel;

namespace ElriFen.EnterpriseSolution.Core
{
    internal static class IocParams
    {
        /// <summary>
        /// A relative file name; how it is resolved to a location is left to the code that reads
        /// it.
        /// </summary>
        public static readonly string ConfigurationFilePath = "Configuration.xml";
        
        #region SystemModuleManager

        /// <summary>
        /// Keys for the system module's managers.
        /// </summary>
        public static readonly string DefaultUserManager = "DefaultUserManager";
        public static readonly string SystemLogManager = "SystemLogManager";

        #endregion
        
        #region SystemPermissionModuleManager

        /// <summary>
        /// Keys for the permission module; UserManager is the one BasePage reads to get its IUser
        /// instance.
        /// </summary>
        public static readonly string UserManager = "UserManager";
        public static readonly string AdminManager = "AdminManager";
        public static readonly string ADUserManager = "ADUserManager";
        public static readonly string TreeManager = "TreeManager";
        public static readonly string DataGridManager = "DataGridManager";
        public static readonly string PermissionExportManager = "PermissionExportManager";
        public static readonly string PermissionImportManager = "PermissionImportManager";
        public static readonly string ChangeInheritanceManager = "ChangeInheritanceManager";
        public static readonly string DeadUserManager = "DeadUserManager";
        public static readonly string CloneAccountPermissionManager = "CloneAccountPermissionManager";
        public static readonly string GrantAccountPermissionManager = "GrantAccountPermissionManager";
        public static readonly string GroupManager = "GroupManager";
        public static readonly string CloneTaskManager = "CloneTaskManager";
        public static readonly string PermissionLevelManager = "PermissionLevelManager";
        public static readonly string RemovePermissionManager = "RemovePermissionManager";
        public static readonly string OperationDetailLogManager = "OperationDetailLogManager";
        public static readonly string OperationLogManager = "OperationLogManager";
        public static readonly string PermissionSetManager = "PermissionSetManager";
        public static readonly string SearchAccountPermissionManager = "SearchAccountPermissionManager";
        public static readonly string PeoplePickerManager = "PeoplePickerManager";
        public static readonly string LicenseManager = "LicenseManager";
        public static readonly string ColumnPermissionManager = "ColumnPermissionManager";
        public static readonly string ViewPermissionManager = "ViewPermissionManager";

        #endregion

        #region SystemCVPModuleManager
        /// <summary>
        /// Keys for the CVP module's managers.
        /// </summary>
        public static readonly string CVPResourceManager = "CVPResourceManager";
        public static readonly string CVPProductManager = "CVPProductManager";
        public static readonly string ConditionManager = "ConditionManager";
        public static readonly string CVPCommonManager = "CVPCommonManager";

        #endregion

        /// <summary>
        /// These three keys sit outside any region but are used the same way.
        /// </summary>
        public static readonly string UserAndGroupDataGridManager = "UserAndGroupDataGridManager";
        public static readonly string GroupMemberManager = "GroupMemberManager";
        public static readonly string ExportExcelManager = "ExportExcelManager";
    }
}
