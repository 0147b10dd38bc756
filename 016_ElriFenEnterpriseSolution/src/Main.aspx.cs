/*
 * Serves the main page by filling in its localized labels and by handing two kinds of data to
 * client script: a JSON string table and global window variables. OnInit first resolves four
 * service interfaces from the IocContext application container. That order matters, because
 * GetSecurableSid, IsCVP4Existing and OnPreRender all use those services and would throw on a null
 * one. InitResource writes localized text onto the toolbar buttons and import-dialog literals
 * declared in the designer partial. The public Resource property packs a separate, larger set of
 * UI strings into one flat JSON object. OnPreRender then registers script blocks that publish
 * license information and CVP resources as window variables.
 */
using System;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Text;

using Microsoft.SharePoint;
using System.Collections.Generic;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;

using System.Web.Script.Serialization;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.EnterpriseSolution.SystemInterface.SystemPermissionModule;
using ElriFen.EnterpriseSolution.SystemInterface.LicenseModule;
using ElriFen.CVP.SystemInterface.ResourceModule;
using ElriFen.CVP.SystemInterface.CVPProductModule;

namespace ElriFen.EnterpriseSolution
{
    public partial class Main : BasePage
    {
        /// <summary>
        /// Each of these services is resolved once per request in OnInit with an as cast. If the
        /// container entry does not have the expected type, the property stays null, and the first
        /// member that uses it throws NullReferenceException.
        /// </summary>
        private IUser UserManager { get; set; }
        /// <summary>
        /// Used only in OnPreRender, to fetch the license information that is published to script
        /// as window.permissionManagerLicenseInfo.
        /// </summary>
        private ILicenseManager LicenseManager { get; set; }
        /// <summary>
        /// Supplies the resource set that OnPreRender serializes whole into window.CVPResources on
        /// every request.
        /// </summary>
        private ICVPResourceManager CVPResourceManager { get; set; }
        /// <summary>
        /// Backs IsCVP4Existing; no other member of this class uses it.
        /// </summary>
        private ICVPProductManager CvpProductManager { get; set; }

        /// <summary>
        /// Returns a Base64 string built from the session login name and the securable SID that
        /// UserManager reports for the session's Sid value. Nothing is cached, so every call
        /// repeats the UserManager lookup. It requires OnInit to have run first.
        /// </summary>
        public string GetSecurableSid()
        {
            // The two values are joined as "login|sid", encoded as UTF-8 and then Base64. For
            // example, login "user1" and sid "abc" give "user1|abc", whose nine bytes encode to
            // "dXNlcjF8YWJj". A missing login session value formats as an empty string, leaving
            // just "|sid". A missing Sid session value instead throws NullReferenceException at
            // ToString, before UserManager is reached.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Format("{0}|{1}", Session[SessionParams.UserLoginName], UserManager.GetSecurableSid(Session[SessionParams.Sid].ToString()))));
        }

        /// <summary>
        /// Returns whatever CvpProductManager.DoesCVP4Exist reports. The answer is not cached, so
        /// each call repeats the check, and CvpProductManager must already have been set by OnInit.
        /// </summary>
        public bool IsCVP4Existing()
        {
            return CvpProductManager.DoesCVP4Exist();
        }

        /// <summary>
        /// Returns the client-side string table as JSON text. Every get builds a fresh dictionary
        /// and serializes it again, so reading the property twice in one request repeats all of the
        /// work. The output changes only if the resource values change.
        /// </summary>
        public string Resource
        {
            get
            {
                // JavaScriptSerializer writes a Dictionary<string,string> as a JSON object whose
                // member names are the keys. Its default MaxJsonLength of 2,097,152 characters
                // caps the output. If the combined strings grow past that, Serialize throws
                // InvalidOperationException and the whole property fails.
                var serializer = new JavaScriptSerializer();
                // Each key repeats the exact name of the UIResource member it is read from, so
                // script looks a string up under the same name used in the resource file.
                // Dictionary.Add throws ArgumentException on a repeated key. Adding an entry whose
                // key already appears anywhere in this list therefore makes the property throw
                // instead of overwriting the earlier value.
                var resource = new Dictionary<string, string>();

                // Dialog_BreakInheritance
                resource.Add("Dialog_BreakInheritance_BreakInheritOption", Resources.UIResource.Dialog_BreakInheritance_BreakInheritOption);
                // A resource value that is null is still added and serializes as JSON null, so
                // script sees the key but gets no text for it.
                resource.Add("Dialog_BreakInheritance_Close", Resources.UIResource.Dialog_BreakInheritance_Close);
                resource.Add("Dialog_BreakInheritance_InheritOption", Resources.UIResource.Dialog_BreakInheritance_InheritOption);
                resource.Add("Dialog_BreakInheritance_No", Resources.UIResource.Dialog_BreakInheritance_No);
                resource.Add("Dialog_BreakInheritance_Operations", Resources.UIResource.Dialog_BreakInheritance_Operations);
                resource.Add("Dialog_BreakInheritance_OperationsDescription", Resources.UIResource.Dialog_BreakInheritance_OperationsDescription);
                resource.Add("Dialog_BreakInheritance_Scope", Resources.UIResource.Dialog_BreakInheritance_Scope);
                resource.Add("Dialog_BreakInheritance_ScopeDescription", Resources.UIResource.Dialog_BreakInheritance_ScopeDescription);
                resource.Add("Dialog_BreakInheritance_Title", Resources.UIResource.Dialog_BreakInheritance_Title);
                resource.Add("Dialog_BreakInheritance_Yes", Resources.UIResource.Dialog_BreakInheritance_Yes);

                // Dialog_CleanDeadAccount
                resource.Add("Dialog_CleanDeadAccount_DeadAccounts", Resources.UIResource.Dialog_CleanDeadAccount_DeadAccounts);
                resource.Add("Dialog_CleanDeadAccount_DeadAccountsDescription", Resources.UIResource.Dialog_CleanDeadAccount_DeadAccountsDescription);
                resource.Add("Dialog_CleanDeadAccount_DeletedInDomain", Resources.UIResource.Dialog_CleanDeadAccount_DeletedInDomain);
                resource.Add("Dialog_CleanDeadAccount_DisabledInDomain", Resources.UIResource.Dialog_CleanDeadAccount_DisabledInDomain);
                resource.Add("Dialog_CleanDeadAccount_Notes", Resources.UIResource.Dialog_CleanDeadAccount_Notes);
                // The JSON object is flat. Grouping by dialog exists only in the key prefixes and
                // the heading comments, so script must use the full key text, for example
                // Dialog_CleanDeadAccount_PrevBack.
                resource.Add("Dialog_CleanDeadAccount_PrevBack", Resources.UIResource.Dialog_CleanDeadAccount_PrevBack);
                resource.Add("Dialog_CleanDeadAccount_PrevCancel", Resources.UIResource.Dialog_CleanDeadAccount_PrevCancel);
                resource.Add("Dialog_CleanDeadAccount_PrevClear", Resources.UIResource.Dialog_CleanDeadAccount_PrevClear);
                resource.Add("Dialog_CleanDeadAccount_ResultClose", Resources.UIResource.Dialog_CleanDeadAccount_ResultClose);
                resource.Add("Dialog_CleanDeadAccount_Scope", Resources.UIResource.Dialog_CleanDeadAccount_Scope);
                resource.Add("Dialog_CleanDeadAccount_ScopeCancel", Resources.UIResource.Dialog_CleanDeadAccount_ScopeCancel);
                resource.Add("Dialog_CleanDeadAccount_ScopeDescription", Resources.UIResource.Dialog_CleanDeadAccount_ScopeDescription);
                resource.Add("Dialog_CleanDeadAccount_ScopeNext", Resources.UIResource.Dialog_CleanDeadAccount_ScopeNext);
                resource.Add("Dialog_CleanDeadAccount_Title", Resources.UIResource.Dialog_CleanDeadAccount_Title);

                // Dialog_ResultDetail
                resource.Add("Dialog_ResultDetail_Close", Resources.UIResource.Dialog_ResultDetail_Close);
                // Result-dialog titles for different operations share the
                // Dialog_ResultDetail_Title_ prefix. More titles with this prefix are added
                // further down, among the clone, edit-permission and delete-permission entries.
                resource.Add("Dialog_ResultDetail_Title_RemoveUserPermission", Resources.UIResource.Dialog_ResultDetail_Title_RemoveUserPermission);
                resource.Add("Dialog_ResultDetail_Title_Inheritance", Resources.UIResource.Dialog_ResultDetail_Title_Inheritance);
                resource.Add("Dialog_ResultDetail_Title_RemoveUser", Resources.UIResource.Dialog_ResultDetail_Title_RemoveUser);

                // Dialog_OperationDetailError
                resource.Add("Dialog_OperationDetailError_Close", Resources.UIResource.Dialog_OperationDetailError_Close);
                // From here on, entries no longer follow the heading comments. The heading above
                // covers only the close label, and the keys that follow belong to other dialogs
                // and messages.
                resource.Add("Error_SelectAnOption", Resources.UIResource.Error_SelectAnOption);
                resource.Add("Confirm_HasUniquePermission", Resources.UIResource.Confirm_HasUniquePermission);
                resource.Add("Dialog_ResultDetail_Title_Clone", Resources.UIResource.Dialog_ResultDetail_Title_Clone);
                resource.Add("CloneDialog_SelectNoOperation", Resources.UIResource.CloneDialog_SelectNoOperation);
                resource.Add("ImportDialog_SelectOneFile", Resources.UIResource.ImportDialog_SelectOneFile);
                resource.Add("ImportPermissionResultDialog_Title", Resources.UIResource.ImportPermissionResultDialog_Title);
                resource.Add("Dialog_SharepointGroup_Close", Resources.UIResource.Dialog_SharepointGroup_Close);
                resource.Add("Dialog_SharepointGroup_Export", Resources.UIResource.Dialog_SharepointGroup_Export);
                resource.Add("Dialog_SharepointGroups_Title", Resources.UIResource.Dialog_SharepointGroups_Title);

                resource.Add("Dialog_ClearDeadUserResult_LoginName", Resources.UIResource.Dialog_ClearDeadUserResult_LoginName);
                resource.Add("Dialog_ClearDeadUserResult_DisplayName", Resources.UIResource.Dialog_ClearDeadUserResult_DisplayName);
                resource.Add("Dialog_ClearDeadUserResult_StatusInDomain", Resources.UIResource.Dialog_ClearDeadUserResult_StatusInDomain);

                // The same ImportDialog_UploadDescription text is also written server-side into
                // UploadDescriptionLiteral in InitResource. That resource therefore reaches the
                // page both as rendered markup and inside this JSON.
                resource.Add("ImportDialog_UploadDescription", Resources.UIResource.ImportDialog_UploadDescription);
                resource.Add("DataGrid_NoDataMessage", Resources.UIResource.DataGrid_NoDataMessage);

                resource.Add("Dialog_SelectedAbstractItems", Resources.UIResource.Dialog_SelectedAbstractItems);

                resource.Add("Dialog_RemovePermission_Title", Resources.UIResource.Dialog_RemovePermission_Title);
                resource.Add("Dialog_RemovePermission_Scopes", Resources.UIResource.Dialog_RemovePermission_Scopes);
                resource.Add("Dialog_RemovePermission_ScopesDescription", Resources.UIResource.Dialog_RemovePermission_ScopesDescription);
                resource.Add("Dialog_RemovePermission_AccountName", Resources.UIResource.Dialog_RemovePermission_AccountName);
                resource.Add("Dialog_RemovePermission_AccountNameDescription", Resources.UIResource.Dialog_RemovePermission_AccountNameDescription);
                resource.Add("Dialog_RemovePermission_RemovePermission", Resources.UIResource.Dialog_RemovePermission_RemovePermission);
                resource.Add("Dialog_RemovePermission_RemovePermissionDescription", Resources.UIResource.Dialog_RemovePermission_RemovePermissionDescription);
                resource.Add("Dialog_RemovePermission_RemovePermissionDirectly", Resources.UIResource.Dialog_RemovePermission_RemovePermissionDirectly);
                resource.Add("Dialog_RemovePermission_RemovePermissionGroups", Resources.UIResource.Dialog_RemovePermission_RemovePermissionGroups);
                resource.Add("Dialog_RemovePermission_Remove", Resources.UIResource.Dialog_RemovePermission_Remove);
                resource.Add("Dialog_RemovePermission_Cancel", Resources.UIResource.Dialog_RemovePermission_Cancel);

                // The people-picker messages are copied as stored. Nothing here checks entity
                // counts or required fields; these are only the texts shown when such a check
                // fails.
                resource.Add("PeoplePicker_MaxEntity", Resources.UIResource.PeoplePicker_MaxEntity);
                resource.Add("PeoplePicker_NoMatch", Resources.UIResource.PeoplePicker_NoMatch);
                resource.Add("PeoplePicker_Required", Resources.UIResource.PeoplePicker_Required);

                resource.Add("GrantDialog_Title", Resources.UIResource.GrantDialog_Title);

                resource.Add("GrantDialog_Scopes_Title", Resources.UIResource.GrantDialog_Scopes_Title);
                // Key spellings such as GrantDialog_Scopes_Descripton must match both the resource
                // member and every script lookup exactly. Renaming only one side makes the script
                // lookup return undefined.
                resource.Add("GrantDialog_Scopes_Descripton", Resources.UIResource.GrantDialog_Scopes_Descripton);

                resource.Add("GrantDialog_AccountName_Title", Resources.UIResource.GrantDialog_AccountName_Title);
                resource.Add("GrantDialog_AccountName_Description", Resources.UIResource.GrantDialog_AccountName_Description);
                resource.Add("GrantDialog_AccountName_UserName", Resources.UIResource.GrantDialog_AccountName_UserName);

                resource.Add("GrantDialog_Permissions_Title", Resources.UIResource.GrantDialog_Permissions_Title);
                resource.Add("GrantDialog_Permissions_Description", Resources.UIResource.GrantDialog_Permissions_Description);
                resource.Add("GrantDialog_Permissions_AddAccounts", Resources.UIResource.GrantDialog_Permissions_AddAccounts);
                resource.Add("GrantDialog_SelectGroupError", Resources.UIResource.GrantDialog_SelectGroupError);
                resource.Add("GrantDialog_Permissions_GrantAccountDirectly", Resources.UIResource.GrantDialog_Permissions_GrantAccountDirectly);
                // Each grant-dialog error message is a separate entry, so the group and
                // permission-level errors can be worded independently.
                resource.Add("GrantDialog_SelectPermissionLevelsError", Resources.UIResource.GrantDialog_SelectPermissionLevelsError);

                resource.Add("GrantDialog_Button_Grant", Resources.UIResource.GrantDialog_Button_Grant);
                resource.Add("GrantDialog_Button_Cancel", Resources.UIResource.GrantDialog_Button_Cancel);

                resource.Add("ConfirmDialog_BreakInheritance", Resources.UIResource.ConfirmDialog_BreakInheritance);
                resource.Add("ConfirmDialog_CancelLabel", Resources.UIResource.ConfirmDialog_CancelLabel);
                resource.Add("AlertDialog_GrantGroupToGroupMessage", Resources.UIResource.AlertDialog_GrantGroupToGroupMessage);
                resource.Add("GrantPermissionResultDialog_Title", Resources.UIResource.GrantPermissionResultDialog_Title);

                resource.Add("PermissionSettings_Actions", Resources.UIResource.PermissionSettings_Actions);
                resource.Add("PermissionSettings_Location", Resources.UIResource.PermissionSettings_Location);
                resource.Add("PermissionSettings_Button_Delete", Resources.UIResource.PermissionSettings_Button_Delete);
                resource.Add("PermissionSettings_Button_Edit", Resources.UIResource.PermissionSettings_Button_Edit);

                resource.Add("Dialog_ClonePermission_Title", Resources.UIResource.Dialog_ClonePermission_Title);
                resource.Add("Dialog_ClonePermission_Scope", Resources.UIResource.Dialog_ClonePermission_Scope);
                resource.Add("Dialog_ClonePermission_ScopeDescription", Resources.UIResource.Dialog_ClonePermission_ScopeDescription);
                resource.Add("Dialog_ClonePermission_From", Resources.UIResource.Dialog_ClonePermission_From);
                resource.Add("Dialog_ClonePermission_FromDescription", Resources.UIResource.Dialog_ClonePermission_FromDescription);
                resource.Add("Dialog_ClonePermission_To", Resources.UIResource.Dialog_ClonePermission_To);
                resource.Add("Dialog_ClonePermission_ToDescription", Resources.UIResource.Dialog_ClonePermission_ToDescription);
                resource.Add("Dialog_ClonePermission_Rule", Resources.UIResource.Dialog_ClonePermission_Rule);
                resource.Add("Dialog_ClonePermission_RuleDescription", Resources.UIResource.Dialog_ClonePermission_RuleDescription);
                resource.Add("Dialog_ClonePermission_GroupAndUser", Resources.UIResource.Dialog_ClonePermission_GroupAndUser);
                resource.Add("Dialog_ClonePermission_GroupMembership", Resources.UIResource.Dialog_ClonePermission_GroupMembership);
                resource.Add("Dialog_ClonePermission_IncludeSub", Resources.UIResource.Dialog_ClonePermission_IncludeSub);
                resource.Add("Dialog_ClonePermission_Clone", Resources.UIResource.Dialog_ClonePermission_Clone);
                resource.Add("Dialog_ClonePermission_Cancel", Resources.UIResource.Dialog_ClonePermission_Cancel);

                resource.Add("Dialog_EditPermission_Title", Resources.UIResource.Dialog_EditPermission_Title);
                resource.Add("Dialog_EditPermission_UsersOrGroups", Resources.UIResource.Dialog_EditPermission_UsersOrGroups);
                resource.Add("Dialog_EditPermission_UsersOrGroupsDesc", Resources.UIResource.Dialog_EditPermission_UsersOrGroupsDesc);
                resource.Add("Dialog_EditPermission_UsersOrGroupsContentTitle", Resources.UIResource.Dialog_EditPermission_UsersOrGroupsContentTitle);
                resource.Add("Dialog_EditPermission_ChoosePermissions", Resources.UIResource.Dialog_EditPermission_ChoosePermissions);
                resource.Add("Dialog_EditPermission_ChoosePermissionsDesc", Resources.UIResource.Dialog_EditPermission_ChoosePermissionsDesc);
                resource.Add("Dialog_EditPermission_Ok", Resources.UIResource.Dialog_EditPermission_Ok);
                resource.Add("Dialog_EditPermission_Cancel", Resources.UIResource.Dialog_EditPermission_Cancel);
                resource.Add("Dialog_EditPermission_ChoosePermissionsContentTitle", Resources.UIResource.Dialog_EditPermission_ChoosePermissionsContentTitle);
                resource.Add("Dialog_ResultDetail_Title_EditPermission", Resources.UIResource.Dialog_ResultDetail_Title_EditPermission);
                resource.Add("EditPermission_UnselectPermissionLevel", Resources.UIResource.EditPermission_UnselectPermissionLevel);
                // The two delete-permission confirmations are separate entries with NoBreak and
                // Break variants. Choosing which one to show is left to the consumer of the JSON.
                resource.Add("Confirm_DeletePermission_NoBreak", Resources.UIResource.Confirm_DeletePermission_NoBreak);
                resource.Add("Confirm_DeletePermission_Break", Resources.UIResource.Confirm_DeletePermission_Break);
                resource.Add("Dialog_ResultDetail_Title_DeletePermission", Resources.UIResource.Dialog_ResultDetail_Title_DeletePermission);
                resource.Add("ConfirmDialog_YesLabel", Resources.UIResource.ConfirmDialog_YesLabel);
                resource.Add("ConfirmDialog_NoLabel", Resources.UIResource.ConfirmDialog_NoLabel);
                resource.Add("RemoveGroupFromGroup", Resources.UIResource.RemoveGroupFromGroup);
                resource.Add("ConfirmDialog_OkLabel", Resources.UIResource.ConfirmDialog_OkLabel);

                // DataGrid_PageFormatTemplate is passed through unchanged. Any placeholders inside
                // it are not filled in on the server, so substitution happens wherever the JSON is
                // used.
                resource.Add("DataGrid_PageFormatTemplate", Resources.UIResource.DataGrid_PageFormatTemplate);

                resource.Add("Dialog_Confirm_Title", Resources.UIResource.Dialog_Confirm_Title);
                resource.Add("Dialog_Confirm_ClearLogs", Resources.UIResource.Dialog_Confirm_ClearLogs);

                resource.Add("Navigation_Home", Resources.UIResource.Navigation_Home);
                resource.Add("Navigation_ManagePermission", Resources.UIResource.Navigation_ManagePermission);
                // Navigation_SearchPermssion keeps the resource member's spelling, as required by
                // the key-matching rule above.
                resource.Add("Navigation_SearchPermssion", Resources.UIResource.Navigation_SearchPermssion);
                resource.Add("Navigation_CVP", Resources.UIResource.Navigation_CVP);
                resource.Add("Navigation_PeopleAndGroups", Resources.UIResource.Navigation_PeopleAndGroups);
                resource.Add("CVPImportDialog_Ok", Resources.UIResource.CVPImportDialog_Ok);
                resource.Add("CVPImportDialog_Cancel", Resources.UIResource.CVPImportDialog_Cancel);
                resource.Add("CVP_UploadFileTitle", Resources.UIResource.CVP_UploadFileTitle);
                resource.Add("CVP_UploadFileErrorMessage", Resources.UIResource.CVP_UploadFileErrorMessage);
                resource.Add("SharePointGroup_Create_Title", Resources.UIResource.SharePointGroup_Create_Title);
                resource.Add("SharePointGroup_Edit_Title", Resources.UIResource.SharePointGroup_Edit_Title);

                resource.Add("SharePointGroup_Create_NameAndDesc", Resources.UIResource.SharePointGroup_Create_NameAndDesc);
                resource.Add("SharePointGroup_Create_NameAndDesc_Remark", Resources.UIResource.SharePointGroup_Create_NameAndDesc_Remark);
                resource.Add("SharePointGroup_Create_NameAndDesc_Name", Resources.UIResource.SharePointGroup_Create_NameAndDesc_Name);
                resource.Add("SharePointGroup_Create_NameAndDesc_Desc", Resources.UIResource.SharePointGroup_Create_NameAndDesc_Desc);

                resource.Add("SharePointGroup_Create_Owner", Resources.UIResource.SharePointGroup_Create_Owner);
                resource.Add("SharePointGroup_Create_Owner_Remark", Resources.UIResource.SharePointGroup_Create_Owner_Remark);
                resource.Add("SharePointGroup_Create_Owner_Owner", Resources.UIResource.SharePointGroup_Create_Owner_Owner);

                resource.Add("SharePointGroup_Create_Members", Resources.UIResource.SharePointGroup_Create_Members);
                resource.Add("SharePointGroup_Create_Members_Remark", Resources.UIResource.SharePointGroup_Create_Members_Remark);
                resource.Add("SharePointGroup_Create_Members_Members", Resources.UIResource.SharePointGroup_Create_Members_Members);

                resource.Add("SharePointGroup_Create_GroupPermission", Resources.UIResource.SharePointGroup_Create_GroupPermission);
                resource.Add("SharePointGroup_Create_GroupPermission_Remark", Resources.UIResource.SharePointGroup_Create_GroupPermission_Remark);
                resource.Add("SharePointGroup_Create_GroupPermission_Permission", Resources.UIResource.SharePointGroup_Create_GroupPermission_Permission);

                resource.Add("SharePointGroup_Create_Button_Create", Resources.UIResource.SharePointGroup_Create_Button_Create);
                resource.Add("SharePointGroup_Create_Button_Cancel", Resources.UIResource.SharePointGroup_Create_Button_Cancel);

                // These are message texts only. No name-pattern check and no member validation is
                // performed in this class.
                resource.Add("SharePointGroup_Create_Validate_Name", Resources.UIResource.SharePointGroup_Create_Validate_Name);
                resource.Add("SharePointGroup_Create_Validate_Members", Resources.UIResource.SharePointGroup_Create_Validate_Members);
                resource.Add("SharePointGroup_Create_Validate_Pattern_Name", Resources.UIResource.SharePointGroup_Create_Validate_Pattern_Name);

                // SharePointGroup_AddUsers_NoEmpty sits apart from the other add-users entries
                // further down. Position in this list has no effect, because the result is keyed,
                // not ordered.
                resource.Add("SharePointGroup_AddUsers_NoEmpty", Resources.UIResource.SharePointGroup_AddUsers_NoEmpty);

                resource.Add("SharePointGroup_Create_ResultTitle", Resources.UIResource.SharePointGroup_Create_ResultTitle);
                resource.Add("SharePointGroup_Edit_ResultTitle", Resources.UIResource.SharePointGroup_Edit_ResultTitle);
                resource.Add("SharePointGroup_Delete_ResultTitle", Resources.UIResource.SharePointGroup_Delete_ResultTitle);
                resource.Add("Confirm_DeleteSharePointGroup", Resources.UIResource.Confirm_DeleteSharePointGroup);

                resource.Add("SharePointGroup_Validate_Owner_NoDomainGroup", Resources.UIResource.SharePointGroup_Validate_Owner_NoDomainGroup);
                resource.Add("SharePointGroup_Validate_Members_NoSharePointGroup", Resources.UIResource.SharePointGroup_Validate_Members_NoSharePointGroup);
                resource.Add("SharePointGroup_Validate_Members_Form_NoLocal", Resources.UIResource.SharePointGroup_Validate_Members_Form_NoLocal);
                resource.Add("SharePointGroup_Validate_Message_Title", Resources.UIResource.SharePointGroup_Validate_Message_Title);

                resource.Add("SharePointGroup_Members_AddUsers_DialogTitle", Resources.UIResource.SharePointGroup_Members_AddUsers_DialogTitle);
                resource.Add("SharePointGroup_Members_AddUsers_Dialog_ItemTitle", Resources.UIResource.SharePointGroup_Members_AddUsers_Dialog_ItemTitle);
                resource.Add("SharePointGroup_Members_AddUsers_Dialog_ItemRemark", Resources.UIResource.SharePointGroup_Members_AddUsers_Dialog_ItemRemark);
                resource.Add("SharePointGroup_Members_AddUsers_Dialog_ItemShortRemark", Resources.UIResource.SharePointGroup_Members_AddUsers_Dialog_ItemShortRemark);
                resource.Add("SharePointGroup_Members_AddUsers_ResultTitle", Resources.UIResource.SharePointGroup_Members_AddUsers_ResultTitle);
                resource.Add("SharePointGroup_Members_AddUsers_Dialog_OKButton", Resources.UIResource.SharePointGroup_Members_AddUsers_Dialog_OKButton);
                resource.Add("SharePointGroup_Members_AddUsers_Dialog_CancelButton", Resources.UIResource.SharePointGroup_Members_AddUsers_Dialog_CancelButton);
                resource.Add("SharePointGroup_Members_Remove_ResultTitle", Resources.UIResource.SharePointGroup_Members_Remove_ResultTitle);
                resource.Add("Confirm_DeleteUsersFromSharePointGroup", Resources.UIResource.Confirm_DeleteUsersFromSharePointGroup);
                resource.Add("Confirm_DeleteUsersFromSiteCollection", Resources.UIResource.Confirm_DeleteUsersFromSiteCollection);
                
                resource.Add("SiteCollection_DeleteUsers_ResultTitle", Resources.UIResource.SiteCollection_DeleteUsers_ResultTitle);
                resource.Add("SiteCollection_DeleteDomainGroups_ResultTitle", Resources.UIResource.SiteCollection_DeleteDomainGroups_ResultTitle);
                resource.Add("Confirm_DeleteDomainGroupsFromSiteCollection", Resources.UIResource.Confirm_DeleteDomainGroupsFromSiteCollection);

                // The grant, remove, clone and search NoLocal messages are separate resource
                // entries from the group-member one above. Each dialog's wording can change
                // without affecting the others.
                resource.Add("GrantPermission_Validate_Members_Form_NoLocal", Resources.UIResource.GrantPermission_Validate_Members_Form_NoLocal);
                resource.Add("RemovePermission_Validate_Members_Form_NoLocal", Resources.UIResource.RemovePermission_Validate_Members_Form_NoLocal);
                resource.Add("ClonePermission_Validate_Members_Form_NoLocal", Resources.UIResource.ClonePermission_Validate_Members_Form_NoLocal);
                resource.Add("Search_Validate_Members_Form_NoLocal", Resources.UIResource.Search_Validate_Members_Form_NoLocal);
                resource.Add("Search_OnlyShowUniquePermission", Resources.UIResource.Search_OnlyShowUniquePermission);

                resource.Add("CAMDialog_SelectUsers_Title", Resources.UIResource.CAMDialog_SelectUsers_Title);
                resource.Add("CAMDialog_SelectUsers_Descripton", Resources.UIResource.CAMDialog_SelectUsers_Descripton);
                resource.Add("CAMDialog_SelectGroups_Title", Resources.UIResource.CAMDialog_SelectGroups_Title);
                resource.Add("CAMDialog_SelectGroups_Description", Resources.UIResource.CAMDialog_SelectGroups_Description);
                resource.Add("CAMDialog_SelectUsers_Users", Resources.UIResource.CAMDialog_SelectUsers_Users);

                resource.Add("CAMDialog_SharePointGroups", Resources.UIResource.CAMDialog_SharePointGroups);

                resource.Add("CAMDialog_Button_Ok", Resources.UIResource.CAMDialog_Button_Ok);
                resource.Add("CAMDialog_Button_Cancel", Resources.UIResource.CAMDialog_Button_Cancel);

                // Move and copy get separate dialog titles and, in the next entries, separate
                // result titles. They correspond to the MoveUsersToButton and CopyUsersToButton
                // labelled in InitResource.
                resource.Add("CAMDialog_MoveTitle", Resources.UIResource.CAMDialog_MoveTitle);
                resource.Add("CAMDialog_CopyTitle", Resources.UIResource.CAMDialog_CopyTitle);
                resource.Add("CAMDialog_SelectGroups_NoneSelected", Resources.UIResource.CAMDialog_SelectGroups_NoneSelected);
                resource.Add("SharePointGroup_Members_CopyUsers_ResultTitle", Resources.UIResource.SharePointGroup_Members_CopyUsers_ResultTitle);
                resource.Add("SharePointGroup_Members_MoveUsers_ResultTitle", Resources.UIResource.SharePointGroup_Members_MoveUsers_ResultTitle);

                resource.Add("CheckDomainMembersDialog_ExportButton", Resources.UIResource.CheckDomainMembersDialog_ExportButton);
                resource.Add("CheckDomainMembersDialog_CancelButton", Resources.UIResource.CheckDomainMembersDialog_CancelButton);
                resource.Add("CheckDomainMembersDialog_Title", Resources.UIResource.CheckDomainMembersDialog_Title);

                // The loading texts are part of the same JSON, so they are available only after
                // the script receiving Resource has run.
                resource.Add("Dialog_Loading_Loading", Resources.UIResource.Dialog_Loading_Loading);
                resource.Add("Dialog_Loading_Prompt", Resources.UIResource.Dialog_Loading_Prompt);

                resource.Add("CheckMembersGroupDialog_Title", Resources.UIResource.CheckMembersGroupDialog_Title);
                resource.Add("CheckMembersGroupDialog_CancelButton", Resources.UIResource.CheckMembersGroupDialog_CancelButton);
                resource.Add("CheckMembersGroupDialog_Description", Resources.UIResource.CheckMembersGroupDialog_Description);
                resource.Add("CheckMembersGroupDialog_DomainGroups", Resources.UIResource.CheckMembersGroupDialog_DomainGroups);
                resource.Add("CheckMembersGroupDialog_FormGroups", Resources.UIResource.CheckMembersGroupDialog_FormGroups);
                resource.Add("CheckMembersGroupDialog_SharePointGroups", Resources.UIResource.CheckMembersGroupDialog_SharePointGroups);
                resource.Add("CheckMembersGroupDialog_NotFoundGroup", Resources.UIResource.CheckMembersGroupDialog_NotFoundGroup);

                resource.Add("ImportDialog_ImportPermissionsAccount", Resources.UIResource.ImportDialog_ImportPermissionsAccount);
                resource.Add("ImportDialog_ImportPermissionsAccessType", Resources.UIResource.ImportDialog_ImportPermissionsAccessType);
                // New entries can go anywhere before the Serialize call, provided the key is
                // unique, because only the keys carry meaning.
                resource.Add("DataGridTitle_Type", Resources.UIResource.DataGridTitle_Type);

                // Produces one flat JSON object such as {"Navigation_Home":"…",…}, with quotes and
                // control characters in the values escaped by the serializer.
                return serializer.Serialize(resource);
            }
        }

        /// <summary>
        /// Override of the base page's resource hook. It writes localized text onto server controls
        /// declared in the designer partial: each toolbar button gets Text and ToolTip, and each
        /// import-dialog literal gets Text only. The ToolbarControl containers and the split-line
        /// controls receive nothing here. Every control assigned here must already be instantiated
        /// when this runs, or the first assignment to it throws NullReferenceException.
        /// </summary>
        protected override void InitResource()
        {
            // Main_Title is read from the same UIResource class as the JSON strings, but it is
            // rendered server-side only and is not part of Resource.
            PageTitleLiteral.Text = Resources.UIResource.Main_Title;

            GrantPermissionButton.Text = Resources.UIResource.Toolbar_Management_GrantPermission;
            GrantPermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_GrantPermission_Tooltip;

            // The search toolbar's grant, remove and clone buttons reuse exactly the same resource
            // strings as their management-toolbar counterparts. Changing one of these resources
            // relabels both toolbars.
            SearchGrantPermissionButton.Text = Resources.UIResource.Toolbar_Management_GrantPermission;
            SearchGrantPermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_GrantPermission_Tooltip;

            RemoveAccountPermissionButton.Text = Resources.UIResource.Toolbar_Management_RemoveUserPermission;
            RemoveAccountPermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_RemoveUserPermission_Tooltip;

            SearchRemoveAccountPermissionButton.Text = Resources.UIResource.Toolbar_Management_RemoveUserPermission;
            SearchRemoveAccountPermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_RemoveUserPermission_Tooltip;

            ClonePermissionButton.Text = Resources.UIResource.Toolbar_Management_ClonePermission;
            ClonePermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_ClonePermission_Tooltip;

            SearchClonePermissionButton.Text = Resources.UIResource.Toolbar_Management_ClonePermission;
            SearchClonePermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_ClonePermission_Tooltip;

            // The clean-dead-accounts button is labelled here, while the dialog it relates to
            // takes its texts from the Dialog_CleanDeadAccount_ entries in Resource.
            CleanDeadAccountButton.Text = Resources.UIResource.Toolbar_Management_CleanDeadAccounts;
            CleanDeadAccountButton.ToolTip = Resources.UIResource.Toolbar_Management_CleanDeadAccounts_Tooltip;

            ViewPermissionButton.Text = Resources.UIResource.Toolbar_Management_ViewPermissions;
            ViewPermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_ViewPermissions_Tooltip;

            ExportPermissionButton.Text = Resources.UIResource.Toolbar_Management_ExportPermissions;
            ExportPermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_ExportPermissions_Tooltip;

            ImportPermissionButton.Text = Resources.UIResource.Toolbar_Management_ImportPermissions;
            ImportPermissionButton.ToolTip = Resources.UIResource.Toolbar_Management_ImportPermissions_Tooltip;

            ChangeInheritanceButton.Text = Resources.UIResource.Toolbar_Management_ChangeInheritance;
            ChangeInheritanceButton.ToolTip = Resources.UIResource.Toolbar_Management_ChangeInheritance_Tooltip;

            ViewGroupButton.Text = Resources.UIResource.Toolbar_Management_ViewGroups;
            ViewGroupButton.ToolTip = Resources.UIResource.Toolbar_Management_ViewGroups_Tooltip;

            // There is no separate tooltip resource for the Excel export button; its
            // Toolbar_ExportExcel text doubles as the ToolTip.
            ExportSearchResultExcelButton.Text = Resources.UIResource.Toolbar_ExportExcel;
            ExportSearchResultExcelButton.ToolTip = Resources.UIResource.Toolbar_ExportExcel;

            GrantSharePointGroupButton.Text = Resources.UIResource.Toolbar_GrantSharePointGroup;
            GrantSharePointGroupButton.ToolTip = Resources.UIResource.Toolbar_GrantSharePointGroup_Tooltip;

            EditSharePointGroupButton.Text = Resources.UIResource.Toolbar_EditSharePointGroup;
            EditSharePointGroupButton.ToolTip = Resources.UIResource.Toolbar_EditSharePointGroup_Tooltip;

            DeleteSharePointGroupButton.Text = Resources.UIResource.Toolbar_DeleteSharePointGroup;
            DeleteSharePointGroupButton.ToolTip = Resources.UIResource.Toolbar_DeleteSharePointGroup_Tooltip;

            ExportSharePointGroupButton.Text = Resources.UIResource.Toolbar_ExportSharePointGroup;
            ExportSharePointGroupButton.ToolTip = Resources.UIResource.Toolbar_ExportSharePointGroup_Tooltip;

            // These buttons sit on the all-users toolbar in the designer declarations.
            // CheckMembershipButton, also on that toolbar, is labelled further down; assignment
            // order does not affect layout.
            RemoveUsersButton.Text = Resources.UIResource.Toolbar_RemoveUsers;
            RemoveUsersButton.ToolTip = Resources.UIResource.Toolbar_RemoveUsers_Tooltip;
            ExportAllUsersButton.Text = Resources.UIResource.Toolbar_ExportAllUsers;
            ExportAllUsersButton.ToolTip = Resources.UIResource.Toolbar_ExportAllUsers_Tooltip;

            // These five buttons belong to MemberShiperToolbar. Their tooltips use the resource
            // name with a _Tooltip suffix, like the other toolbar entries.
            AddUsersButton.Text = Resources.UIResource.Toolbar_AddUsers;
            AddUsersButton.ToolTip = Resources.UIResource.Toolbar_AddUsers_Tooltip;
            RemoveUserFromGroupButton.Text = Resources.UIResource.Toolbar_RemoveUserFromGroup;
            RemoveUserFromGroupButton.ToolTip = Resources.UIResource.Toolbar_RemoveUserFromGroup_Tooltip;
            CopyUsersToButton.Text = Resources.UIResource.Toolbar_CopyUsersTo;
            CopyUsersToButton.ToolTip = Resources.UIResource.Toolbar_CopyUsersTo_Tooltip;
            MoveUsersToButton.Text = Resources.UIResource.Toolbar_MoveUsersTo;
            MoveUsersToButton.ToolTip = Resources.UIResource.Toolbar_MoveUsersTo_Tooltip;
            ExportAllMembersButton.Text = Resources.UIResource.Toolbar_ExportAllMembers;
            ExportAllMembersButton.ToolTip = Resources.UIResource.Toolbar_ExportAllMembers_Tooltip;

            // The domain-group buttons use Toolbar_DomainGroups_ resources. Their dialogs' texts,
            // such as CheckDomainMembersDialog_, come from Resource instead.
            ExportAllDomainGroupsButton.Text = Resources.UIResource.Toolbar_DomainGroups_ExportAllGroups;
            ExportAllDomainGroupsButton.ToolTip = Resources.UIResource.Toolbar_DomainGroups_ExportAllGroups_Tooltip;
            CheckDomainMembersButton.Text = Resources.UIResource.Toolbar_DomainGroups_CheckMembers;
            CheckDomainMembersButton.ToolTip = Resources.UIResource.Toolbar_DomainGroups_CheckMembers_Tooltip;
            DeleteDomainGroupButton.Text = Resources.UIResource.Toolbar_DomainGroups_DeleteGroup;
            DeleteDomainGroupButton.ToolTip = Resources.UIResource.Toolbar_DomainGroups_DeleteGroup_Tooltip;

            // The tooltip resource here ends in _ToolTip with a capital T, unlike the _Tooltip
            // suffix used elsewhere. The name must be kept as written because it is a member of
            // the resource class.
            CheckMembershipButton.Text = Resources.UIResource.Toolbar_CheckMembership;
            CheckMembershipButton.ToolTip = Resources.UIResource.Toolbar_CheckMembership_ToolTip;

            // Of the import-dialog strings set here, only the upload description also appears in
            // the Resource JSON. The scope, location, operation and note texts exist only in the
            // server-rendered markup.
            ScopeNameLiteral.Text = Resources.UIResource.ImportDialog_ScopeName;
            ScopeDescriptionLiteral.Text = Resources.UIResource.ImportDialog_ScopeDescription;
            LocationNameLiteral.Text = Resources.UIResource.ImportDialog_LocationName;
            LocationDescriptionLiteral.Text = Resources.UIResource.ImportDialog_LocationDescription;
            UploadDescriptionLiteral.Text = Resources.UIResource.ImportDialog_UploadDescription;
            OperationNameLiteral.Text = Resources.UIResource.ImportDialog_OperationName;
            OperationDescriptionLiteral.Text = Resources.UIResource.ImportDialog_OperationDescription;
            OperationReplaceDescriptionLiteral.Text = Resources.UIResource.ImportDialog_OperationReplaceDescription;
            NoteDescriptionLiteral.Text = Resources.UIResource.ImportDialog_NoteDescription;
        }

        /// <summary>
        /// Publishes two objects to script as globals. base.OnPreRender runs first, and then two
        /// blocks are registered: one assigning window.permissionManagerLicenseInfo and one
        /// assigning window.CVPResources. Both services are called on every request, including
        /// postbacks, so neither value is cached between requests.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            var serializer = new JavaScriptSerializer();

            // ClientScriptManager identifies a block by its type and key and ignores a second
            // registration with the same pair, so this key must stay unique on the page.
            // this.GetType() is the page's runtime type, but the distinct key still separates the
            // two blocks. The final true wraps the code in script tags. The emitted line is
            // window.permissionManagerLicenseInfo = {…}; placed at the start of the form, so later
            // scripts on the page can read it.
            ClientScript.RegisterClientScriptBlock(this.GetType(), "PermissionManagerLicenseInfo",
                string.Format("window.permissionManagerLicenseInfo = {0};", serializer.Serialize(LicenseManager.GetLicenseInfo(ProjectGlobal.LicenseParameter))),
                true);

            // Same pattern for CVP resources. The serialized result is inserted directly as a
            // JavaScript literal, and its size counts toward the serializer's default
            // 2,097,152-character limit.
            ClientScript.RegisterClientScriptBlock(this.GetType(), "CVPResources", string.Format("window.CVPResources = {0};",
                          serializer.Serialize(CVPResourceManager.GetResources())), true);
        }

        /// <summary>
        /// Empty handler. This page does its work in the overridden OnInit, InitResource and
        /// OnPreRender instead.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Resolves the four services from the application-level container tied to this page's
        /// HttpServerUtility. They are assigned before base.OnInit, so they are already set for any
        /// work the base class starts from that call. A new page object is created per request, so
        /// the lookups repeat on every request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // On a page, this.Page is the page itself. IocContext.GetInstance is called once per
            // service, four times in all; each result is read from ApplicationContext by its
            // IocParams key.
            this.UserManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.UserManager] as IUser;
            this.LicenseManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.LicenseManager] as ILicenseManager;
            this.CVPResourceManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.CVPResourceManager] as ICVPResourceManager;
            this.CvpProductManager = IocContext.GetInstance(this.Page.Server).ApplicationContext[IocParams.CVPProductManager] as ICVPProductManager;

            // base.OnInit comes last so that the services above are populated before the standard
            // initialization sequence continues.
            base.OnInit(e);
        }
    }
}
