namespace Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class UIResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal UIResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.UIResource", typeof(UIResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AlertDialog_GrantGroupToGroupMessage {
            get {
                return ResourceManager.GetString("AlertDialog_GrantGroupToGroupMessage", resourceCulture);
            }
        }
        
        internal static string Authentication_ErroMessage {
            get {
                return ResourceManager.GetString("Authentication_ErroMessage", resourceCulture);
            }
        }
        
        internal static string ButtonTitle_Close {
            get {
                return ResourceManager.GetString("ButtonTitle_Close", resourceCulture);
            }
        }
        
        internal static string CAMDialog_Button_Cancel {
            get {
                return ResourceManager.GetString("CAMDialog_Button_Cancel", resourceCulture);
            }
        }
        
        internal static string CAMDialog_Button_Ok {
            get {
                return ResourceManager.GetString("CAMDialog_Button_Ok", resourceCulture);
            }
        }
        
        internal static string CAMDialog_CopyTitle {
            get {
                return ResourceManager.GetString("CAMDialog_CopyTitle", resourceCulture);
            }
        }
        
        internal static string CAMDialog_MoveTitle {
            get {
                return ResourceManager.GetString("CAMDialog_MoveTitle", resourceCulture);
            }
        }
        
        internal static string CAMDialog_SelectGroups_Description {
            get {
                return ResourceManager.GetString("CAMDialog_SelectGroups_Description", resourceCulture);
            }
        }
        
        internal static string CAMDialog_SelectGroups_NoneSelected {
            get {
                return ResourceManager.GetString("CAMDialog_SelectGroups_NoneSelected", resourceCulture);
            }
        }
        
        internal static string CAMDialog_SelectGroups_Title {
            get {
                return ResourceManager.GetString("CAMDialog_SelectGroups_Title", resourceCulture);
            }
        }
        
        internal static string CAMDialog_SelectUsers_Descripton {
            get {
                return ResourceManager.GetString("CAMDialog_SelectUsers_Descripton", resourceCulture);
            }
        }
        
        internal static string CAMDialog_SelectUsers_Title {
            get {
                return ResourceManager.GetString("CAMDialog_SelectUsers_Title", resourceCulture);
            }
        }
        
        internal static string CAMDialog_SelectUsers_Users {
            get {
                return ResourceManager.GetString("CAMDialog_SelectUsers_Users", resourceCulture);
            }
        }
        
        internal static string CAMDialog_SharePointGroups {
            get {
                return ResourceManager.GetString("CAMDialog_SharePointGroups", resourceCulture);
            }
        }
        
        internal static string CheckDomainMembersDialog_CancelButton {
            get {
                return ResourceManager.GetString("CheckDomainMembersDialog_CancelButton", resourceCulture);
            }
        }
        
        internal static string CheckDomainMembersDialog_Column_DisplayName {
            get {
                return ResourceManager.GetString("CheckDomainMembersDialog_Column_DisplayName", resourceCulture);
            }
        }
        
        internal static string CheckDomainMembersDialog_Column_LoginName {
            get {
                return ResourceManager.GetString("CheckDomainMembersDialog_Column_LoginName", resourceCulture);
            }
        }
        
        internal static string CheckDomainMembersDialog_ExportButton {
            get {
                return ResourceManager.GetString("CheckDomainMembersDialog_ExportButton", resourceCulture);
            }
        }
        
        internal static string CheckDomainMembersDialog_Title {
            get {
                return ResourceManager.GetString("CheckDomainMembersDialog_Title", resourceCulture);
            }
        }
        
        internal static string CheckMembersGroupDialog_CancelButton {
            get {
                return ResourceManager.GetString("CheckMembersGroupDialog_CancelButton", resourceCulture);
            }
        }
        
        internal static string CheckMembersGroupDialog_Description {
            get {
                return ResourceManager.GetString("CheckMembersGroupDialog_Description", resourceCulture);
            }
        }
        
        internal static string CheckMembersGroupDialog_DomainGroups {
            get {
                return ResourceManager.GetString("CheckMembersGroupDialog_DomainGroups", resourceCulture);
            }
        }
        
        internal static string CheckMembersGroupDialog_FormGroups {
            get {
                return ResourceManager.GetString("CheckMembersGroupDialog_FormGroups", resourceCulture);
            }
        }
        
        internal static string CheckMembersGroupDialog_NotFoundGroup {
            get {
                return ResourceManager.GetString("CheckMembersGroupDialog_NotFoundGroup", resourceCulture);
            }
        }
        
        internal static string CheckMembersGroupDialog_SharePointGroups {
            get {
                return ResourceManager.GetString("CheckMembersGroupDialog_SharePointGroups", resourceCulture);
            }
        }
        
        internal static string CheckMembersGroupDialog_Title {
            get {
                return ResourceManager.GetString("CheckMembersGroupDialog_Title", resourceCulture);
            }
        }
        
        internal static string CloneDialog_SelectNoOperation {
            get {
                return ResourceManager.GetString("CloneDialog_SelectNoOperation", resourceCulture);
            }
        }
        
        internal static string ClonePermission_Validate_Members_Form_NoLocal {
            get {
                return ResourceManager.GetString("ClonePermission_Validate_Members_Form_NoLocal", resourceCulture);
            }
        }
        
        internal static string ConfirmDialog_BreakInheritance {
            get {
                return ResourceManager.GetString("ConfirmDialog_BreakInheritance", resourceCulture);
            }
        }
        
        internal static string ConfirmDialog_CancelLabel {
            get {
                return ResourceManager.GetString("ConfirmDialog_CancelLabel", resourceCulture);
            }
        }
        
        internal static string ConfirmDialog_NoLabel {
            get {
                return ResourceManager.GetString("ConfirmDialog_NoLabel", resourceCulture);
            }
        }
        
        internal static string ConfirmDialog_OkLabel {
            get {
                return ResourceManager.GetString("ConfirmDialog_OkLabel", resourceCulture);
            }
        }
        
        internal static string ConfirmDialog_YesLabel {
            get {
                return ResourceManager.GetString("ConfirmDialog_YesLabel", resourceCulture);
            }
        }
        
        internal static string Confirm_DeleteDomainGroupsFromSiteCollection {
            get {
                return ResourceManager.GetString("Confirm_DeleteDomainGroupsFromSiteCollection", resourceCulture);
            }
        }
        
        internal static string Confirm_DeletePermission_Break {
            get {
                return ResourceManager.GetString("Confirm_DeletePermission_Break", resourceCulture);
            }
        }
        
        internal static string Confirm_DeletePermission_NoBreak {
            get {
                return ResourceManager.GetString("Confirm_DeletePermission_NoBreak", resourceCulture);
            }
        }
        
        internal static string Confirm_DeleteSharePointGroup {
            get {
                return ResourceManager.GetString("Confirm_DeleteSharePointGroup", resourceCulture);
            }
        }
        
        internal static string Confirm_DeleteUsersFromSharePointGroup {
            get {
                return ResourceManager.GetString("Confirm_DeleteUsersFromSharePointGroup", resourceCulture);
            }
        }
        
        internal static string Confirm_DeleteUsersFromSiteCollection {
            get {
                return ResourceManager.GetString("Confirm_DeleteUsersFromSiteCollection", resourceCulture);
            }
        }
        
        internal static string Confirm_HasUniquePermission {
            get {
                return ResourceManager.GetString("Confirm_HasUniquePermission", resourceCulture);
            }
        }
        
        internal static string CVPImportDialog_Cancel {
            get {
                return ResourceManager.GetString("CVPImportDialog_Cancel", resourceCulture);
            }
        }
        
        internal static string CVPImportDialog_Ok {
            get {
                return ResourceManager.GetString("CVPImportDialog_Ok", resourceCulture);
            }
        }
        
        internal static string CVP_NoFeatureDescription {
            get {
                return ResourceManager.GetString("CVP_NoFeatureDescription", resourceCulture);
            }
        }
        
        internal static string CVP_UploadFileErrorMessage {
            get {
                return ResourceManager.GetString("CVP_UploadFileErrorMessage", resourceCulture);
            }
        }
        
        internal static string CVP_UploadFileTitle {
            get {
                return ResourceManager.GetString("CVP_UploadFileTitle", resourceCulture);
            }
        }
        
        internal static string DataGridTitle_Description {
            get {
                return ResourceManager.GetString("DataGridTitle_Description", resourceCulture);
            }
        }
        
        internal static string DataGridTitle_Id {
            get {
                return ResourceManager.GetString("DataGridTitle_Id", resourceCulture);
            }
        }
        
        internal static string DataGridTitle_Items {
            get {
                return ResourceManager.GetString("DataGridTitle_Items", resourceCulture);
            }
        }
        
        internal static string DataGridTitle_Name {
            get {
                return ResourceManager.GetString("DataGridTitle_Name", resourceCulture);
            }
        }
        
        internal static string DataGridTitle_Port {
            get {
                return ResourceManager.GetString("DataGridTitle_Port", resourceCulture);
            }
        }
        
        internal static string DataGridTitle_Title {
            get {
                return ResourceManager.GetString("DataGridTitle_Title", resourceCulture);
            }
        }
        
        internal static string DataGridTitle_Type {
            get {
                return ResourceManager.GetString("DataGridTitle_Type", resourceCulture);
            }
        }
        
        internal static string DataGridTitle_URL {
            get {
                return ResourceManager.GetString("DataGridTitle_URL", resourceCulture);
            }
        }
        
        internal static string DataGrid_NoDataMessage {
            get {
                return ResourceManager.GetString("DataGrid_NoDataMessage", resourceCulture);
            }
        }
        
        internal static string DataGrid_PageFormatTemplate {
            get {
                return ResourceManager.GetString("DataGrid_PageFormatTemplate", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_BreakInheritOption {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_BreakInheritOption", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_Close {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_Close", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_InheritOption {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_InheritOption", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_No {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_No", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_Operations {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_Operations", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_OperationsDescription {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_OperationsDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_Scope {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_Scope", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_ScopeDescription {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_ScopeDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_Title {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_Title", resourceCulture);
            }
        }
        
        internal static string Dialog_BreakInheritance_Yes {
            get {
                return ResourceManager.GetString("Dialog_BreakInheritance_Yes", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_DeadAccounts {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_DeadAccounts", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_DeadAccountsDescription {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_DeadAccountsDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_DeletedInDomain {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_DeletedInDomain", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_DisabledInDomain {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_DisabledInDomain", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_Notes {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_Notes", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_PrevBack {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_PrevBack", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_PrevCancel {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_PrevCancel", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_PrevClear {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_PrevClear", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_ResultClose {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_ResultClose", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_Scope {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_Scope", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_ScopeCancel {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_ScopeCancel", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_ScopeDescription {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_ScopeDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_ScopeNext {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_ScopeNext", resourceCulture);
            }
        }
        
        internal static string Dialog_CleanDeadAccount_Title {
            get {
                return ResourceManager.GetString("Dialog_CleanDeadAccount_Title", resourceCulture);
            }
        }
        
        internal static string Dialog_ClearDeadUserResult_DisplayName {
            get {
                return ResourceManager.GetString("Dialog_ClearDeadUserResult_DisplayName", resourceCulture);
            }
        }
        
        internal static string Dialog_ClearDeadUserResult_LoginName {
            get {
                return ResourceManager.GetString("Dialog_ClearDeadUserResult_LoginName", resourceCulture);
            }
        }
        
        internal static string Dialog_ClearDeadUserResult_StatusInDomain {
            get {
                return ResourceManager.GetString("Dialog_ClearDeadUserResult_StatusInDomain", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_Cancel {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_Cancel", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_Clone {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_Clone", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_From {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_From", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_FromDescription {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_FromDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_From_UserName {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_From_UserName", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_GroupAndUser {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_GroupAndUser", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_GroupMembership {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_GroupMembership", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_IncludeSub {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_IncludeSub", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_Rule {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_Rule", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_RuleDescription {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_RuleDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_Scope {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_Scope", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_ScopeDescription {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_ScopeDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_Title {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_Title", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_To {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_To", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_ToDescription {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_ToDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_ClonePermission_To_UserName {
            get {
                return ResourceManager.GetString("Dialog_ClonePermission_To_UserName", resourceCulture);
            }
        }
        
        internal static string Dialog_Confirm_ClearLogs {
            get {
                return ResourceManager.GetString("Dialog_Confirm_ClearLogs", resourceCulture);
            }
        }
        
        internal static string Dialog_Confirm_Title {
            get {
                return ResourceManager.GetString("Dialog_Confirm_Title", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_Cancel {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_Cancel", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_ChoosePermissions {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_ChoosePermissions", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_ChoosePermissionsContentTitle {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_ChoosePermissionsContentTitle", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_ChoosePermissionsDesc {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_ChoosePermissionsDesc", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_Ok {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_Ok", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_Title {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_Title", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_UsersOrGroups {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_UsersOrGroups", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_UsersOrGroupsContentTitle {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_UsersOrGroupsContentTitle", resourceCulture);
            }
        }
        
        internal static string Dialog_EditPermission_UsersOrGroupsDesc {
            get {
                return ResourceManager.GetString("Dialog_EditPermission_UsersOrGroupsDesc", resourceCulture);
            }
        }
        
        internal static string Dialog_Loading_Loading {
            get {
                return ResourceManager.GetString("Dialog_Loading_Loading", resourceCulture);
            }
        }
        
        internal static string Dialog_Loading_Prompt {
            get {
                return ResourceManager.GetString("Dialog_Loading_Prompt", resourceCulture);
            }
        }
        
        internal static string Dialog_OperationDetailError_Close {
            get {
                return ResourceManager.GetString("Dialog_OperationDetailError_Close", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_AccountName {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_AccountName", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_AccountName01 {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_AccountName01", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_AccountNameDescription {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_AccountNameDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_Cancel {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_Cancel", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_Remove {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_Remove", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_RemovePermission {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_RemovePermission", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_RemovePermissionDescription {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_RemovePermissionDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_RemovePermissionDirectly {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_RemovePermissionDirectly", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_RemovePermissionGroups {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_RemovePermissionGroups", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_Scopes {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_Scopes", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_ScopesDescription {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_ScopesDescription", resourceCulture);
            }
        }
        
        internal static string Dialog_RemovePermission_Title {
            get {
                return ResourceManager.GetString("Dialog_RemovePermission_Title", resourceCulture);
            }
        }
        
        internal static string Dialog_ResultDetail_Close {
            get {
                return ResourceManager.GetString("Dialog_ResultDetail_Close", resourceCulture);
            }
        }
        
        internal static string Dialog_ResultDetail_Title_Clone {
            get {
                return ResourceManager.GetString("Dialog_ResultDetail_Title_Clone", resourceCulture);
            }
        }
        
        internal static string Dialog_ResultDetail_Title_DeletePermission {
            get {
                return ResourceManager.GetString("Dialog_ResultDetail_Title_DeletePermission", resourceCulture);
            }
        }
        
        internal static string Dialog_ResultDetail_Title_EditPermission {
            get {
                return ResourceManager.GetString("Dialog_ResultDetail_Title_EditPermission", resourceCulture);
            }
        }
        
        internal static string Dialog_ResultDetail_Title_Inheritance {
            get {
                return ResourceManager.GetString("Dialog_ResultDetail_Title_Inheritance", resourceCulture);
            }
        }
        
        internal static string Dialog_ResultDetail_Title_RemoveUser {
            get {
                return ResourceManager.GetString("Dialog_ResultDetail_Title_RemoveUser", resourceCulture);
            }
        }
        
        internal static string Dialog_ResultDetail_Title_RemoveUserPermission {
            get {
                return ResourceManager.GetString("Dialog_ResultDetail_Title_RemoveUserPermission", resourceCulture);
            }
        }
        
        internal static string Dialog_SelectedAbstractItems {
            get {
                return ResourceManager.GetString("Dialog_SelectedAbstractItems", resourceCulture);
            }
        }
        
        internal static string Dialog_SharepointGroups_Title {
            get {
                return ResourceManager.GetString("Dialog_SharepointGroups_Title", resourceCulture);
            }
        }
        
        internal static string Dialog_SharepointGroup_Close {
            get {
                return ResourceManager.GetString("Dialog_SharepointGroup_Close", resourceCulture);
            }
        }
        
        internal static string Dialog_SharepointGroup_Export {
            get {
                return ResourceManager.GetString("Dialog_SharepointGroup_Export", resourceCulture);
            }
        }
        
        internal static string EditPermission_UnselectPermissionLevel {
            get {
                return ResourceManager.GetString("EditPermission_UnselectPermissionLevel", resourceCulture);
            }
        }
        
        internal static string Error_SelectAnOption {
            get {
                return ResourceManager.GetString("Error_SelectAnOption", resourceCulture);
            }
        }
        
        internal static string Excel_CheckDomainGroupMembers_FileName {
            get {
                return ResourceManager.GetString("Excel_CheckDomainGroupMembers_FileName", resourceCulture);
            }
        }
        
        internal static string Excel_CheckDomainGroupMembers_Title {
            get {
                return ResourceManager.GetString("Excel_CheckDomainGroupMembers_Title", resourceCulture);
            }
        }
        
        internal static string Excel_CheckDomainGroupMembers_TitleDescription {
            get {
                return ResourceManager.GetString("Excel_CheckDomainGroupMembers_TitleDescription", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_FileName {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_FileName", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_Header_AccountName {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_Header_AccountName", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_Header_Inheritance {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_Header_Inheritance", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_Header_Level {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_Header_Level", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_Header_Path {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_Header_Path", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_Header_Permissions {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_Header_Permissions", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_Header_Title {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_Header_Title", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_Report {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_Report", resourceCulture);
            }
        }
        
        internal static string Excel_SearchAccountPermission_SheetName {
            get {
                return ResourceManager.GetString("Excel_SearchAccountPermission_SheetName", resourceCulture);
            }
        }
        
        internal static string ExportPermissionSets_ItemDoesNotExists {
            get {
                return ResourceManager.GetString("ExportPermissionSets_ItemDoesNotExists", resourceCulture);
            }
        }
        
        internal static string ExportSharepointGroups_ItemDoesNotExists {
            get {
                return ResourceManager.GetString("ExportSharepointGroups_ItemDoesNotExists", resourceCulture);
            }
        }
        
        internal static string Footer_Description {
            get {
                return ResourceManager.GetString("Footer_Description", resourceCulture);
            }
        }
        
        internal static string GrantDialog_AccountName_Description {
            get {
                return ResourceManager.GetString("GrantDialog_AccountName_Description", resourceCulture);
            }
        }
        
        internal static string GrantDialog_AccountName_Title {
            get {
                return ResourceManager.GetString("GrantDialog_AccountName_Title", resourceCulture);
            }
        }
        
        internal static string GrantDialog_AccountName_UserName {
            get {
                return ResourceManager.GetString("GrantDialog_AccountName_UserName", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Button_Cancel {
            get {
                return ResourceManager.GetString("GrantDialog_Button_Cancel", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Button_Grant {
            get {
                return ResourceManager.GetString("GrantDialog_Button_Grant", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Permissions_AddAccounts {
            get {
                return ResourceManager.GetString("GrantDialog_Permissions_AddAccounts", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Permissions_Description {
            get {
                return ResourceManager.GetString("GrantDialog_Permissions_Description", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Permissions_GrantAccountDirectly {
            get {
                return ResourceManager.GetString("GrantDialog_Permissions_GrantAccountDirectly", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Permissions_Title {
            get {
                return ResourceManager.GetString("GrantDialog_Permissions_Title", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Scopes_Descripton {
            get {
                return ResourceManager.GetString("GrantDialog_Scopes_Descripton", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Scopes_Title {
            get {
                return ResourceManager.GetString("GrantDialog_Scopes_Title", resourceCulture);
            }
        }
        
        internal static string GrantDialog_SelectGroupError {
            get {
                return ResourceManager.GetString("GrantDialog_SelectGroupError", resourceCulture);
            }
        }
        
        internal static string GrantDialog_SelectPermissionLevelsError {
            get {
                return ResourceManager.GetString("GrantDialog_SelectPermissionLevelsError", resourceCulture);
            }
        }
        
        internal static string GrantDialog_Title {
            get {
                return ResourceManager.GetString("GrantDialog_Title", resourceCulture);
            }
        }
        
        internal static string GrantPermissionResultDialog_Title {
            get {
                return ResourceManager.GetString("GrantPermissionResultDialog_Title", resourceCulture);
            }
        }

        internal static string GrantPermission_Validate_Members_Form_NoLocal {
            get {
                return ResourceManager.GetString("GrantPermission_Validate_Members_Form_NoLocal", resourceCulture);
            }
        }
        
        internal static string HelpAction_Name {
            get {
                return ResourceManager.GetString("HelpAction_Name", resourceCulture);
            }
        }
        
        internal static string ImportDialog_Browse {
            get {
                return ResourceManager.GetString("ImportDialog_Browse", resourceCulture);
            }
        }
        
        internal static string ImportDialog_Browse_File {
            get {
                return ResourceManager.GetString("ImportDialog_Browse_File", resourceCulture);
            }
        }
        
        internal static string ImportDialog_DoesNotSelectSPBFileErrorMessage {
            get {
                return ResourceManager.GetString("ImportDialog_DoesNotSelectSPBFileErrorMessage", resourceCulture);
            }
        }
        
        internal static string ImportDialog_ImportPermissionsAccessType {
            get {
                return ResourceManager.GetString("ImportDialog_ImportPermissionsAccessType", resourceCulture);
            }
        }
        
        internal static string ImportDialog_ImportPermissionsAccount {
            get {
                return ResourceManager.GetString("ImportDialog_ImportPermissionsAccount", resourceCulture);
            }
        }
        
        internal static string ImportDialog_LocationDescription {
            get {
                return ResourceManager.GetString("ImportDialog_LocationDescription", resourceCulture);
            }
        }
        
        internal static string ImportDialog_LocationName {
            get {
                return ResourceManager.GetString("ImportDialog_LocationName", resourceCulture);
            }
        }
        
        internal static string ImportDialog_NoteDescription {
            get {
                return ResourceManager.GetString("ImportDialog_NoteDescription", resourceCulture);
            }
        }
        
        internal static string ImportDialog_OperationDescription {
            get {
                return ResourceManager.GetString("ImportDialog_OperationDescription", resourceCulture);
            }
        }
        
        internal static string ImportDialog_OperationName {
            get {
                return ResourceManager.GetString("ImportDialog_OperationName", resourceCulture);
            }
        }
        
        internal static string ImportDialog_OperationReplaceDescription {
            get {
                return ResourceManager.GetString("ImportDialog_OperationReplaceDescription", resourceCulture);
            }
        }
        
        internal static string ImportDialog_ScopeDescription {
            get {
                return ResourceManager.GetString("ImportDialog_ScopeDescription", resourceCulture);
            }
        }
        
        internal static string ImportDialog_ScopeName {
            get {
                return ResourceManager.GetString("ImportDialog_ScopeName", resourceCulture);
            }
        }
        
        internal static string ImportDialog_SelectOneFile {
            get {
                return ResourceManager.GetString("ImportDialog_SelectOneFile", resourceCulture);
            }
        }
        
        internal static string ImportDialog_UploadDescription {
            get {
                return ResourceManager.GetString("ImportDialog_UploadDescription", resourceCulture);
            }
        }
        
        internal static string ImportDialog_WizardCancelButton {
            get {
                return ResourceManager.GetString("ImportDialog_WizardCancelButton", resourceCulture);
            }
        }
        
        internal static string ImportDialog_WizardImportButton {
            get {
                return ResourceManager.GetString("ImportDialog_WizardImportButton", resourceCulture);
            }
        }
        
        internal static string ImportDialog_WizardNextButton {
            get {
                return ResourceManager.GetString("ImportDialog_WizardNextButton", resourceCulture);
            }
        }
        
        internal static string ImportDialog_WizardPreviousButton {
            get {
                return ResourceManager.GetString("ImportDialog_WizardPreviousButton", resourceCulture);
            }
        }
        
        internal static string ImportFile_NoPermissionSettings {
            get {
                return ResourceManager.GetString("ImportFile_NoPermissionSettings", resourceCulture);
            }
        }
        
        internal static string ImportPermissionResultDialog_Title {
            get {
                return ResourceManager.GetString("ImportPermissionResultDialog_Title", resourceCulture);
            }
        }
        
        internal static string ImportPermissionSets_ImportSiteIsNotCurrentSite {
            get {
                return ResourceManager.GetString("ImportPermissionSets_ImportSiteIsNotCurrentSite", resourceCulture);
            }
        }
        
        internal static string LoadingWindow_Text {
            get {
                return ResourceManager.GetString("LoadingWindow_Text", resourceCulture);
            }
        }
        
        internal static string LoginWindow_BasedOn {
            get {
                return ResourceManager.GetString("LoginWindow_BasedOn", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Copyright {
            get {
                return ResourceManager.GetString("LoginWindow_Copyright", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Error {
            get {
                return ResourceManager.GetString("LoginWindow_Error", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Error_InValidUserOrPwd {
            get {
                return ResourceManager.GetString("LoginWindow_Error_InValidUserOrPwd", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Error_NonAdmin {
            get {
                return ResourceManager.GetString("LoginWindow_Error_NonAdmin", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Error_SQL {
            get {
                return ResourceManager.GetString("LoginWindow_Error_SQL", resourceCulture);
            }
        }
        
        internal static string LoginWindow_InitUserName {
            get {
                return ResourceManager.GetString("LoginWindow_InitUserName", resourceCulture);
            }
        }
        
        internal static string LoginWindow_LoginTo {
            get {
                return ResourceManager.GetString("LoginWindow_LoginTo", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Manufacturer {
            get {
                return ResourceManager.GetString("LoginWindow_Manufacturer", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Password {
            get {
                return ResourceManager.GetString("LoginWindow_Password", resourceCulture);
            }
        }
        
        internal static string LoginWindow_ProductName {
            get {
                return ResourceManager.GetString("LoginWindow_ProductName", resourceCulture);
            }
        }
        
        internal static string LoginWindow_SignIn {
            get {
                return ResourceManager.GetString("LoginWindow_SignIn", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Title {
            get {
                return ResourceManager.GetString("LoginWindow_Title", resourceCulture);
            }
        }
        
        internal static string LoginWindow_ToolTip_Password {
            get {
                return ResourceManager.GetString("LoginWindow_ToolTip_Password", resourceCulture);
            }
        }
        
        internal static string LoginWindow_ToolTip_UserLoginName {
            get {
                return ResourceManager.GetString("LoginWindow_ToolTip_UserLoginName", resourceCulture);
            }
        }
        
        internal static string LoginWindow_UserName {
            get {
                return ResourceManager.GetString("LoginWindow_UserName", resourceCulture);
            }
        }
        
        internal static string LoginWindow_Version {
            get {
                return ResourceManager.GetString("LoginWindow_Version", resourceCulture);
            }
        }
        
        internal static string LoginWindow_VersionAbbreviation {
            get {
                return ResourceManager.GetString("LoginWindow_VersionAbbreviation", resourceCulture);
            }
        }
        
        internal static string Main_LogonUser {
            get {
                return ResourceManager.GetString("Main_LogonUser", resourceCulture);
            }
        }
        
        internal static string Main_SignOut {
            get {
                return ResourceManager.GetString("Main_SignOut", resourceCulture);
            }
        }
        
        internal static string Main_Title {
            get {
                return ResourceManager.GetString("Main_Title", resourceCulture);
            }
        }
        
        internal static string ManageAdmin_Actions {
            get {
                return ResourceManager.GetString("ManageAdmin_Actions", resourceCulture);
            }
        }
        
        internal static string ManageAdmin_Add {
            get {
                return ResourceManager.GetString("ManageAdmin_Add", resourceCulture);
            }
        }
        
        internal static string ManageAdmin_AdminName {
            get {
                return ResourceManager.GetString("ManageAdmin_AdminName", resourceCulture);
            }
        }
        
        internal static string ManageAdmin_Caption {
            get {
                return ResourceManager.GetString("ManageAdmin_Caption", resourceCulture);
            }
        }
        
        internal static string ManageAdmin_DeleteOperationDescription {
            get {
                return ResourceManager.GetString("ManageAdmin_DeleteOperationDescription", resourceCulture);
            }
        }
        
        internal static string ManageAdmin_DeleteTooltip {
            get {
                return ResourceManager.GetString("ManageAdmin_DeleteTooltip", resourceCulture);
            }
        }
        
        internal static string ManageAdmin_Description {
            get {
                return ResourceManager.GetString("ManageAdmin_Description", resourceCulture);
            }
        }
        
        internal static string ManageAdmin_UserName {
            get {
                return ResourceManager.GetString("ManageAdmin_UserName", resourceCulture);
            }
        }
        
        internal static string ManageLanguage_Caption {
            get {
                return ResourceManager.GetString("ManageLanguage_Caption", resourceCulture);
            }
        }
        
        internal static string ManageLanguage_Description {
            get {
                return ResourceManager.GetString("ManageLanguage_Description", resourceCulture);
            }
        }
        
        internal static string ManageLanguage_OKButton {
            get {
                return ResourceManager.GetString("ManageLanguage_OKButton", resourceCulture);
            }
        }
        
        internal static string ManageLanguage_SelectTitle {
            get {
                return ResourceManager.GetString("ManageLanguage_SelectTitle", resourceCulture);
            }
        }
        
        internal static string ManageLicenseDialog_CloseBtn {
            get {
                return ResourceManager.GetString("ManageLicenseDialog_CloseBtn", resourceCulture);
            }
        }
        
        internal static string ManageLicenseDialog_Description {
            get {
                return ResourceManager.GetString("ManageLicenseDialog_Description", resourceCulture);
            }
        }
        
        internal static string ManageLicenseDialog_RegisterBtn {
            get {
                return ResourceManager.GetString("ManageLicenseDialog_RegisterBtn", resourceCulture);
            }
        }
        
        internal static string ManageLicenseDialog_Title {
            get {
                return ResourceManager.GetString("ManageLicenseDialog_Title", resourceCulture);
            }
        }
        
        internal static string ManageLicenseDialog_UploadLicenseFileDescription {
            get {
                return ResourceManager.GetString("ManageLicenseDialog_UploadLicenseFileDescription", resourceCulture);
            }
        }
        
        internal static string ManageLicenseDialog_UploadLicenseTextBoxDescription {
            get {
                return ResourceManager.GetString("ManageLicenseDialog_UploadLicenseTextBoxDescription", resourceCulture);
            }
        }
        
        internal static string ManageLicense_Caption {
            get {
                return ResourceManager.GetString("ManageLicense_Caption", resourceCulture);
            }
        }
        
        internal static string ManageLicense_ExpirationDate {
            get {
                return ResourceManager.GetString("ManageLicense_ExpirationDate", resourceCulture);
            }
        }
        
        internal static string ManageLicense_FarmId {
            get {
                return ResourceManager.GetString("ManageLicense_FarmId", resourceCulture);
            }
        }
        
        internal static string ManageLicense_InvalidLicenseCode {
            get {
                return ResourceManager.GetString("ManageLicense_InvalidLicenseCode", resourceCulture);
            }
        }
        
        internal static string ManageLicense_InvalidLicenseFile {
            get {
                return ResourceManager.GetString("ManageLicense_InvalidLicenseFile", resourceCulture);
            }
        }
        
        internal static string ManageLicense_NumberOfServiceInFarm {
            get {
                return ResourceManager.GetString("ManageLicense_NumberOfServiceInFarm", resourceCulture);
            }
        }
        
        internal static string ManageLicense_PremiumSupportExpirationDate {
            get {
                return ResourceManager.GetString("ManageLicense_PremiumSupportExpirationDate", resourceCulture);
            }
        }
        
        internal static string ManageLicense_PurchaseLink {
            get {
                return ResourceManager.GetString("ManageLicense_PurchaseLink", resourceCulture);
            }
        }
        
        internal static string ManageLicense_PurchaseLinkDescription {
            get {
                return ResourceManager.GetString("ManageLicense_PurchaseLinkDescription", resourceCulture);
            }
        }
        
        internal static string ManageLicense_ServerAmount {
            get {
                return ResourceManager.GetString("ManageLicense_ServerAmount", resourceCulture);
            }
        }
        
        internal static string ManageLicense_Type {
            get {
                return ResourceManager.GetString("ManageLicense_Type", resourceCulture);
            }
        }
        
        internal static string ManageLicense_UploadFail {
            get {
                return ResourceManager.GetString("ManageLicense_UploadFail", resourceCulture);
            }
        }
        
        internal static string ManageLicense_Version {
            get {
                return ResourceManager.GetString("ManageLicense_Version", resourceCulture);
            }
        }
        
        internal static string ManagerLicense_Category {
            get {
                return ResourceManager.GetString("ManagerLicense_Category", resourceCulture);
            }
        }
        
        internal static string ManagerLicense_LicenseRegisteration {
            get {
                return ResourceManager.GetString("ManagerLicense_LicenseRegisteration", resourceCulture);
            }
        }
        
        internal static string ManagerLicense_RegisterBtn {
            get {
                return ResourceManager.GetString("ManagerLicense_RegisterBtn", resourceCulture);
            }
        }
        
        internal static string Navigation_AccountManagement {
            get {
                return ResourceManager.GetString("Navigation_AccountManagement", resourceCulture);
            }
        }
        
        internal static string Navigation_CVP {
            get {
                return ResourceManager.GetString("Navigation_CVP", resourceCulture);
            }
        }
        
        internal static string Navigation_Home {
            get {
                return ResourceManager.GetString("Navigation_Home", resourceCulture);
            }
        }
        
        internal static string Navigation_LanguageManagement {
            get {
                return ResourceManager.GetString("Navigation_LanguageManagement", resourceCulture);
            }
        }
        
        internal static string Navigation_LicenseManagement {
            get {
                return ResourceManager.GetString("Navigation_LicenseManagement", resourceCulture);
            }
        }
        
        internal static string Navigation_Logs {
            get {
                return ResourceManager.GetString("Navigation_Logs", resourceCulture);
            }
        }
        
        internal static string Navigation_ManagePermission {
            get {
                return ResourceManager.GetString("Navigation_ManagePermission", resourceCulture);
            }
        }
        
        internal static string Navigation_PeopleAndGroups {
            get {
                return ResourceManager.GetString("Navigation_PeopleAndGroups", resourceCulture);
            }
        }
        
        internal static string Navigation_SearchPermssion {
            get {
                return ResourceManager.GetString("Navigation_SearchPermssion", resourceCulture);
            }
        }
        
        internal static string Navigation_Settings {
            get {
                return ResourceManager.GetString("Navigation_Settings", resourceCulture);
            }
        }
        
        internal static string PeopleAndGroups_BlankDescription {
            get {
                return ResourceManager.GetString("PeopleAndGroups_BlankDescription", resourceCulture);
            }
        }
        
        internal static string PeopleAndGroups_Showsubsitegroups {
            get {
                return ResourceManager.GetString("PeopleAndGroups_Showsubsitegroups", resourceCulture);
            }
        }
        
        internal static string PeoplePicker_MaxEntity {
            get {
                return ResourceManager.GetString("PeoplePicker_MaxEntity", resourceCulture);
            }
        }
        
        internal static string PeoplePicker_NoMatch {
            get {
                return ResourceManager.GetString("PeoplePicker_NoMatch", resourceCulture);
            }
        }
        
        internal static string PeoplePicker_Required {
            get {
                return ResourceManager.GetString("PeoplePicker_Required", resourceCulture);
            }
        }
        
        internal static string PermissionSettings_Actions {
            get {
                return ResourceManager.GetString("PermissionSettings_Actions", resourceCulture);
            }
        }
        
        internal static string PermissionSettings_Button_Delete {
            get {
                return ResourceManager.GetString("PermissionSettings_Button_Delete", resourceCulture);
            }
        }
        
        internal static string PermissionSettings_Button_Edit {
            get {
                return ResourceManager.GetString("PermissionSettings_Button_Edit", resourceCulture);
            }
        }
        
        internal static string PermissionSettings_Location {
            get {
                return ResourceManager.GetString("PermissionSettings_Location", resourceCulture);
            }
        }
        
        internal static string Product_BuyUrl {
            get {
                return ResourceManager.GetString("Product_BuyUrl", resourceCulture);
            }
        }
        
        internal static string Product_Name {
            get {
                return ResourceManager.GetString("Product_Name", resourceCulture);
            }
        }
        
        internal static string RemoveGroupFromGroup {
            get {
                return ResourceManager.GetString("RemoveGroupFromGroup", resourceCulture);
            }
        }
        
        internal static string RemovePermission_Detail_AccountName {
            get {
                return ResourceManager.GetString("RemovePermission_Detail_AccountName", resourceCulture);
            }
        }
        
        internal static string RemovePermission_Detail_Result {
            get {
                return ResourceManager.GetString("RemovePermission_Detail_Result", resourceCulture);
            }
        }
        
        internal static string RemovePermission_Detail_Scope {
            get {
                return ResourceManager.GetString("RemovePermission_Detail_Scope", resourceCulture);
            }
        }
        
        internal static string RemovePermission_Detail_Url {
            get {
                return ResourceManager.GetString("RemovePermission_Detail_Url", resourceCulture);
            }
        }
        
        internal static string RemovePermission_Validate_Members_Form_NoLocal {
            get {
                return ResourceManager.GetString("RemovePermission_Validate_Members_Form_NoLocal", resourceCulture);
            }
        }
        
        internal static string ScopeTree_ColumnPermissionLabel {
            get {
                return ResourceManager.GetString("ScopeTree_ColumnPermissionLabel", resourceCulture);
            }
        }
        
        internal static string ScopeTree_FarmNodeLabel {
            get {
                return ResourceManager.GetString("ScopeTree_FarmNodeLabel", resourceCulture);
            }
        }
        
        internal static string ScopeTree_ViewPermissionLabel {
            get {
                return ResourceManager.GetString("ScopeTree_ViewPermissionLabel", resourceCulture);
            }
        }
        
        internal static string Search_AccountName {
            get {
                return ResourceManager.GetString("Search_AccountName", resourceCulture);
            }
        }
        
        internal static string Search_Button_Run {
            get {
                return ResourceManager.GetString("Search_Button_Run", resourceCulture);
            }
        }
        
        internal static string Search_ContainsItemPermissionLevels {
            get {
                return ResourceManager.GetString("Search_ContainsItemPermissionLevels", resourceCulture);
            }
        }
        
        internal static string Search_NoSearchFeatureDescription {
            get {
                return ResourceManager.GetString("Search_NoSearchFeatureDescription", resourceCulture);
            }
        }
        
        internal static string Search_OnlyShowUniquePermission {
            get {
                return ResourceManager.GetString("Search_OnlyShowUniquePermission", resourceCulture);
            }
        }
        
        internal static string Search_Validate_Members_Form_NoLocal {
            get {
                return ResourceManager.GetString("Search_Validate_Members_Form_NoLocal", resourceCulture);
            }
        }
        
        internal static string SettingsAction_AccountManagementMenuItem {
            get {
                return ResourceManager.GetString("SettingsAction_AccountManagementMenuItem", resourceCulture);
            }
        }
        
        internal static string SettingsAction_LanguageManagementMenuItem {
            get {
                return ResourceManager.GetString("SettingsAction_LanguageManagementMenuItem", resourceCulture);
            }
        }
        
        internal static string SettingsAction_LicenseManagementMenuItem {
            get {
                return ResourceManager.GetString("SettingsAction_LicenseManagementMenuItem", resourceCulture);
            }
        }
        
        internal static string SettingsAction_LogsMenuItem {
            get {
                return ResourceManager.GetString("SettingsAction_LogsMenuItem", resourceCulture);
            }
        }
        
        internal static string SettingsAction_Name {
            get {
                return ResourceManager.GetString("SettingsAction_Name", resourceCulture);
            }
        }
        
        internal static string SettingsCenter_AdministratorManagement {
            get {
                return ResourceManager.GetString("SettingsCenter_AdministratorManagement", resourceCulture);
            }
        }
        
        internal static string SettingsCenter_LanguageManagement {
            get {
                return ResourceManager.GetString("SettingsCenter_LanguageManagement", resourceCulture);
            }
        }
        
        internal static string SettingsCenter_LicenseManagement {
            get {
                return ResourceManager.GetString("SettingsCenter_LicenseManagement", resourceCulture);
            }
        }
        
        internal static string SettingsCenter_Logs {
            get {
                return ResourceManager.GetString("SettingsCenter_Logs", resourceCulture);
            }
        }
        
        internal static string SettingsCenter_PageTitle {
            get {
                return ResourceManager.GetString("SettingsCenter_PageTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_AddUsers_NoEmpty {
            get {
                return ResourceManager.GetString("SharePointGroup_AddUsers_NoEmpty", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Button_Cancel {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Button_Cancel", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Button_Create {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Button_Create", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_GroupPermission {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_GroupPermission", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_GroupPermission_Permission {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_GroupPermission_Permission", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_GroupPermission_Remark {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_GroupPermission_Remark", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Members {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Members", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Members_Members {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Members_Members", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Members_Remark {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Members_Remark", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_NameAndDesc {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_NameAndDesc", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_NameAndDesc_Desc {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_NameAndDesc_Desc", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_NameAndDesc_Name {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_NameAndDesc_Name", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_NameAndDesc_Remark {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_NameAndDesc_Remark", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Owner {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Owner", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Owner_Owner {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Owner_Owner", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Owner_Remark {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Owner_Remark", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_ResultTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Title {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Title", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Validate_Members {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Validate_Members", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Validate_Name {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Validate_Name", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Create_Validate_Pattern_Name {
            get {
                return ResourceManager.GetString("SharePointGroup_Create_Validate_Pattern_Name", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Delete_ResultTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Delete_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Edit_ResultTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Edit_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Edit_Title {
            get {
                return ResourceManager.GetString("SharePointGroup_Edit_Title", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_AddUsers_DialogTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_AddUsers_DialogTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_AddUsers_Dialog_CancelButton {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_AddUsers_Dialog_CancelButton", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_AddUsers_Dialog_ItemRemark {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_AddUsers_Dialog_ItemRemark", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_AddUsers_Dialog_ItemShortRemark {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_AddUsers_Dialog_ItemShortRemark", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_AddUsers_Dialog_ItemTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_AddUsers_Dialog_ItemTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_AddUsers_Dialog_OKButton {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_AddUsers_Dialog_OKButton", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_AddUsers_ResultTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_AddUsers_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_CopyUsers_ResultTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_CopyUsers_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_MoveUsers_ResultTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_MoveUsers_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Members_Remove_ResultTitle {
            get {
                return ResourceManager.GetString("SharePointGroup_Members_Remove_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Validate_Members_Form_NoLocal {
            get {
                return ResourceManager.GetString("SharePointGroup_Validate_Members_Form_NoLocal", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Validate_Members_NoSharePointGroup {
            get {
                return ResourceManager.GetString("SharePointGroup_Validate_Members_NoSharePointGroup", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Validate_Message_Title {
            get {
                return ResourceManager.GetString("SharePointGroup_Validate_Message_Title", resourceCulture);
            }
        }
        
        internal static string SharePointGroup_Validate_Owner_NoDomainGroup {
            get {
                return ResourceManager.GetString("SharePointGroup_Validate_Owner_NoDomainGroup", resourceCulture);
            }
        }
        
        internal static string SiteCollection_DeleteDomainGroups_ResultTitle {
            get {
                return ResourceManager.GetString("SiteCollection_DeleteDomainGroups_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SiteCollection_DeleteUsers_ResultTitle {
            get {
                return ResourceManager.GetString("SiteCollection_DeleteUsers_ResultTitle", resourceCulture);
            }
        }
        
        internal static string SlidingDoor_ColumnViewPermission {
            get {
                return ResourceManager.GetString("SlidingDoor_ColumnViewPermission", resourceCulture);
            }
        }
        
        internal static string SlidingDoor_CVP {
            get {
                return ResourceManager.GetString("SlidingDoor_CVP", resourceCulture);
            }
        }
        
        internal static string SlidingDoor_PeopleAndGroups {
            get {
                return ResourceManager.GetString("SlidingDoor_PeopleAndGroups", resourceCulture);
            }
        }
        
        internal static string SlidingDoor_PermissionManager {
            get {
                return ResourceManager.GetString("SlidingDoor_PermissionManager", resourceCulture);
            }
        }
        
        internal static string SlidingDoor_PermissionSearch {
            get {
                return ResourceManager.GetString("SlidingDoor_PermissionSearch", resourceCulture);
            }
        }
        
        internal static string Toolbar_AddUsers {
            get {
                return ResourceManager.GetString("Toolbar_AddUsers", resourceCulture);
            }
        }
        
        internal static string Toolbar_AddUsers_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_AddUsers_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_CheckMembership {
            get {
                return ResourceManager.GetString("Toolbar_CheckMembership", resourceCulture);
            }
        }
        
        internal static string Toolbar_CheckMembership_ToolTip {
            get {
                return ResourceManager.GetString("Toolbar_CheckMembership_ToolTip", resourceCulture);
            }
        }
        
        internal static string Toolbar_CopyUsersTo {
            get {
                return ResourceManager.GetString("Toolbar_CopyUsersTo", resourceCulture);
            }
        }
        
        internal static string Toolbar_CopyUsersTo_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_CopyUsersTo_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_DeleteSharePointGroup {
            get {
                return ResourceManager.GetString("Toolbar_DeleteSharePointGroup", resourceCulture);
            }
        }
        
        internal static string Toolbar_DeleteSharePointGroup_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_DeleteSharePointGroup_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_DomainGroups_CheckMembers {
            get {
                return ResourceManager.GetString("Toolbar_DomainGroups_CheckMembers", resourceCulture);
            }
        }
        
        internal static string Toolbar_DomainGroups_CheckMembers_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_DomainGroups_CheckMembers_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_DomainGroups_DeleteGroup {
            get {
                return ResourceManager.GetString("Toolbar_DomainGroups_DeleteGroup", resourceCulture);
            }
        }
        
        internal static string Toolbar_DomainGroups_DeleteGroup_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_DomainGroups_DeleteGroup_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_DomainGroups_ExportAllGroups {
            get {
                return ResourceManager.GetString("Toolbar_DomainGroups_ExportAllGroups", resourceCulture);
            }
        }
        
        internal static string Toolbar_DomainGroups_ExportAllGroups_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_DomainGroups_ExportAllGroups_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_EditSharePointGroup {
            get {
                return ResourceManager.GetString("Toolbar_EditSharePointGroup", resourceCulture);
            }
        }
        
        internal static string Toolbar_EditSharePointGroup_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_EditSharePointGroup_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_ExportAllMembers {
            get {
                return ResourceManager.GetString("Toolbar_ExportAllMembers", resourceCulture);
            }
        }
        
        internal static string Toolbar_ExportAllMembers_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_ExportAllMembers_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_ExportAllUsers {
            get {
                return ResourceManager.GetString("Toolbar_ExportAllUsers", resourceCulture);
            }
        }
        
        internal static string Toolbar_ExportAllUsers_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_ExportAllUsers_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_ExportExcel {
            get {
                return ResourceManager.GetString("Toolbar_ExportExcel", resourceCulture);
            }
        }
        
        internal static string Toolbar_ExportSharePointGroup {
            get {
                return ResourceManager.GetString("Toolbar_ExportSharePointGroup", resourceCulture);
            }
        }
        
        internal static string Toolbar_ExportSharePointGroup_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_ExportSharePointGroup_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_GrantSharePointGroup {
            get {
                return ResourceManager.GetString("Toolbar_GrantSharePointGroup", resourceCulture);
            }
        }
        
        internal static string Toolbar_GrantSharePointGroup_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_GrantSharePointGroup_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ChangeInheritance {
            get {
                return ResourceManager.GetString("Toolbar_Management_ChangeInheritance", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ChangeInheritance_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_ChangeInheritance_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_CleanDeadAccounts {
            get {
                return ResourceManager.GetString("Toolbar_Management_CleanDeadAccounts", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_CleanDeadAccounts_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_CleanDeadAccounts_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ClearAllLogs {
            get {
                return ResourceManager.GetString("Toolbar_Management_ClearAllLogs", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ClearAllLogs_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_ClearAllLogs_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ClonePermission {
            get {
                return ResourceManager.GetString("Toolbar_Management_ClonePermission", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ClonePermission_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_ClonePermission_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ExportPermissions {
            get {
                return ResourceManager.GetString("Toolbar_Management_ExportPermissions", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ExportPermissions_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_ExportPermissions_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_GrantPermission {
            get {
                return ResourceManager.GetString("Toolbar_Management_GrantPermission", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_GrantPermission_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_GrantPermission_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ImportPermissions {
            get {
                return ResourceManager.GetString("Toolbar_Management_ImportPermissions", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ImportPermissions_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_ImportPermissions_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_RemoveUserPermission {
            get {
                return ResourceManager.GetString("Toolbar_Management_RemoveUserPermission", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_RemoveUserPermission_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_RemoveUserPermission_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ViewGroups {
            get {
                return ResourceManager.GetString("Toolbar_Management_ViewGroups", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ViewGroups_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_ViewGroups_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ViewPermissions {
            get {
                return ResourceManager.GetString("Toolbar_Management_ViewPermissions", resourceCulture);
            }
        }
        
        internal static string Toolbar_Management_ViewPermissions_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_Management_ViewPermissions_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_MoveUsersTo {
            get {
                return ResourceManager.GetString("Toolbar_MoveUsersTo", resourceCulture);
            }
        }
        
        internal static string Toolbar_MoveUsersTo_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_MoveUsersTo_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_RemoveUserFromGroup {
            get {
                return ResourceManager.GetString("Toolbar_RemoveUserFromGroup", resourceCulture);
            }
        }
        
        internal static string Toolbar_RemoveUserFromGroup_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_RemoveUserFromGroup_Tooltip", resourceCulture);
            }
        }
        
        internal static string Toolbar_RemoveUsers {
            get {
                return ResourceManager.GetString("Toolbar_RemoveUsers", resourceCulture);
            }
        }
        
        internal static string Toolbar_RemoveUsers_Tooltip {
            get {
                return ResourceManager.GetString("Toolbar_RemoveUsers_Tooltip", resourceCulture);
            }
        }
        
        internal static string TreeControlContextMenu_Refresh {
            get {
                return ResourceManager.GetString("TreeControlContextMenu_Refresh", resourceCulture);
            }
        }
        
        internal static string UserAndGroupDataGridManager_Department {
            get {
                return ResourceManager.GetString("UserAndGroupDataGridManager_Department", resourceCulture);
            }
        }
        
        internal static string UserAndGroupDataGridManager_Email {
            get {
                return ResourceManager.GetString("UserAndGroupDataGridManager_Email", resourceCulture);
            }
        }
        
        internal static string UserAndGroupDataGridManager_Name {
            get {
                return ResourceManager.GetString("UserAndGroupDataGridManager_Name", resourceCulture);
            }
        }
        
        internal static string UserAndGroupDataGridManager_Title {
            get {
                return ResourceManager.GetString("UserAndGroupDataGridManager_Title", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_DomainGroupDiaplsyName {
            get {
                return ResourceManager.GetString("UserAndGroup_DomainGroupDiaplsyName", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_DomainGroupLoginName {
            get {
                return ResourceManager.GetString("UserAndGroup_DomainGroupLoginName", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_Action_AllDomainGroups {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_Action_AllDomainGroups", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_Action_AllGroups {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_Action_AllGroups", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_Action_AllMembers {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_Action_AllMembers", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_Action_AllUsers {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_Action_AllUsers", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_AllDomainGroups_Description {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_AllDomainGroups_Description", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_AllGroups_Description {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_AllGroups_Description", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_AllMembers_Description {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_AllMembers_Description", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_AllUsers_Description {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_AllUsers_Description", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_Failed {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_Failed", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_GroupMembers {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_GroupMembers", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_Export_NotExists {
            get {
                return ResourceManager.GetString("UserAndGroup_Export_NotExists", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_SharePointGroupsDescription {
            get {
                return ResourceManager.GetString("UserAndGroup_SharePointGroupsDescription", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_SharePointGroupsMembers {
            get {
                return ResourceManager.GetString("UserAndGroup_SharePointGroupsMembers", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_SharePointGroupsName {
            get {
                return ResourceManager.GetString("UserAndGroup_SharePointGroupsName", resourceCulture);
            }
        }
        
        internal static string UserAndGroup_SharePointGroupsOwner {
            get {
                return ResourceManager.GetString("UserAndGroup_SharePointGroupsOwner", resourceCulture);
            }
        }
        
        internal static string ViewPermissionDialog_Title {
            get {
                return ResourceManager.GetString("ViewPermissionDialog_Title", resourceCulture);
            }
        }
        
        internal static string Workspace_Location {
            get {
                return ResourceManager.GetString("Workspace_Location", resourceCulture);
            }
        }
    }
}
