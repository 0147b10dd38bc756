/*
 * Supplies localized UI text for the column and view permission screens by turning a resource key
 * into a SharePoint resource expression and resolving it for one language. Each internal static
 * property passes a fixed key and the current language id to GetText. GetText builds
 * "$Resources:key" and asks SPUtility.GetLocalizedString to resolve it against the resource file
 * named by fileName. The language comes from the static Culture when it is set, and otherwise from
 * the calling thread's UI culture. GetResources reads the properties one after another and returns
 * a new key-to-text dictionary, so one call fetches every string at once.
 */
using System.Collections.Generic;
using System.Globalization;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.CVP.BLL.ResourceModule
{
    /// <summary>
    /// Holds only static members, so all callers in the application domain share the same culture
    /// setting and resource file name. Nothing is cached: every property read performs a new
    /// lookup.
    /// </summary>
    public class SPBColumnViewPermissionUI
    {
        /// <summary>
        /// Composite format for a SharePoint resource expression. The key fills the placeholder,
        /// and the expression carries no file part, so the default file passed alongside it chooses
        /// the resource file.
        /// </summary>
        private static readonly string ResourceFormat = "$Resources:{0}";
        /// <summary>
        /// Default resource file name given to every lookup. The public FileName property fetches
        /// the text stored under the key "FileName" and does not return this field.
        /// </summary>
        private static string fileName = "SPBColumnViewPermissionUI";
        /// <summary>
        /// Optional language override, null until a caller assigns Culture. While it stays null,
        /// each lookup falls back to the thread's current UI culture.
        /// </summary>
        private static CultureInfo resourceCulture;

        /// <summary>
        /// Static, so setting it changes the language for every later lookup from any caller in the
        /// process, not only the caller that set it. Assigning null restores the per-thread
        /// fallback in cid.
        /// </summary>
        public static CultureInfo Culture
        {
            // Returns the stored override, or null when none has been set. It never returns the
            // thread culture that cid actually falls back to.
            get { return resourceCulture; }
            // Stores the value as given, with no validation. The value is read again on each
            // lookup, so a change affects the next property read right away.
            set { resourceCulture = value; }
        }

        /// <summary>
        /// Computes the language id that is passed to GetLocalizedString. It is read anew each time
        /// a text property is read, so strings fetched before and after a change to Culture can be
        /// in different languages.
        /// </summary>
        private static uint cid
        {
            // The LCID is converted from int to the uint that the SharePoint call expects. For
            // example, with Culture null on a thread whose UI culture is en-US, the id is 1033;
            // after Culture is set to fr-FR it becomes 1036 for every thread, whatever each
            // thread's own culture is.
            get { return resourceCulture == null ? (uint)CultureInfo.CurrentUICulture.LCID : (uint)resourceCulture.LCID; }
        }

        /// <summary>
        /// Shared lookup used by every text property. Its cid parameter hides the cid property of
        /// the same name, so inside this method cid means the value the caller passed in.
        /// </summary>
        private static string GetText(string resourceKey, uint cid)
        {
            // Example: the key "Cancel" produces "$Resources:Cancel". A key containing a comma
            // would be read by SharePoint as "file,key", so the text before the comma would
            // replace fileName as the file. The keys used in this class contain no commas.
            string target = string.Format(ResourceFormat, resourceKey);
            // SharePoint resolves the expression in the default file fileName for language cid and
            // returns the localized text. This is the only place where a resource file is read.
            return SPUtility.GetLocalizedString(target, fileName, cid);
        }

        /// <summary>
        /// Every text property below follows this pattern: a literal key that must exactly match an
        /// entry in the resource file and the matching entry in GetResources. Renaming a property
        /// does not rename its key.
        /// </summary>
        internal static string AddPermissionPart
        {
            get { return GetText("AddPermissionPart", cid); }
        }

        /// <summary>
        /// Separate from the AdvanceSetting key further down. Each key maps to its own resource
        /// entry, so editing the text for one does not change the other.
        /// </summary>
        internal static string AdvancedSettings
        {
            get { return GetText("AdvancedSettings", cid); }
        }

        internal static string AllContentTypes
        {
            get { return GetText("AllContentTypes", cid); }
        }

        internal static string AllUserRadioLabelText
        {
            get { return GetText("AllUserRadioLabelText", cid); }
        }

        internal static string AnonymousUserLabelText
        {
            get { return GetText("AnonymousUserLabelText", cid); }
        }

        internal static string AnonymousUsersCheckBoxText
        {
            get { return GetText("AnonymousUsersCheckBoxText", cid); }
        }

        internal static string AssignToCheckBoxText
        {
            get { return GetText("AssignToCheckBoxText", cid); }
        }

        /// <summary>
        /// Resolved on each read like every other property. If a control reads it more than once, a
        /// change to Culture between the reads can produce different languages.
        /// </summary>
        internal static string Cancel
        {
            get { return GetText("Cancel", cid); }
        }

        internal static string ChooseColumnsLabelText
        {
            get { return GetText("ChooseColumnsLabelText", cid); }
        }

        internal static string ChooseFromOtherListLabelText
        {
            get { return GetText("ChooseFromOtherListLabelText", cid); }
        }

        internal static string ColumnPermission
        {
            get { return GetText("ColumnPermission", cid); }
        }

        internal static string Conditions
        {
            get { return GetText("Conditions", cid); }
        }

        internal static string ConditionsLabelText
        {
            get { return GetText("ConditionsLabelText", cid); }
        }

        internal static string ConditionTitle
        {
            get { return GetText("ConditionTitle", cid); }
        }

        internal static string CreatedByCheckBoxText
        {
            get { return GetText("CreatedByCheckBoxText", cid); }
        }

        internal static string Delete
        {
            get { return GetText("Delete", cid); }
        }

        /// <summary>
        /// "Disable" here and "Disabled" further down are two different keys with their own
        /// entries. The same holds for "Enable" and "Enabled".
        /// </summary>
        internal static string Disable
        {
            get { return GetText("Disable", cid); }
        }

        internal static string DisplayLookUpCheckBoxText
        {
            get { return GetText("DisplayLookUpCheckBoxText", cid); }
        }

        internal static string EditItemForm
        {
            get { return GetText("EditItemForm", cid); }
        }

        internal static string EmptyColumnSetting
        {
            get { return GetText("EmptyColumnSetting", cid); }
        }

        /// <summary>
        /// The getter spans several lines but behaves exactly like the single-line getters: one
        /// lookup under the current cid.
        /// </summary>
        internal static string Enable
        {
            get
            {
                return GetText("Enable", cid);
            }
        }

        internal static string EnterUsersOrGroupsLabelText
        {
            get { return GetText("EnterUsersOrGroupsLabelText", cid); }
        }

        internal static string ExcludeUserTitle
        {
            get { return GetText("ExcludeUserTitle", cid); }
        }

        internal static string Export
        {
            get { return GetText("Export", cid); }
        }

        internal static string FilterByContent
        {
            get { return GetText("FilterByContent", cid); }
        }

        internal static string FollowingUserRadioLabelText
        {
            get { return GetText("FollowingUserRadioLabelText", cid); }
        }

        /// <summary>
        /// "Forms" is a different key from "Form" further down, so they are two separate resource
        /// entries.
        /// </summary>
        internal static string Forms
        {
            get { return GetText("Forms", cid); }
        }

        internal static string Hidden
        {
            get { return GetText("Hidden", cid); }
        }

        internal static string Import
        {
            get { return GetText("Import", cid); }
        }

        internal static string IncludeUserTitle
        {
            get { return GetText("IncludeUserTitle", cid); }
        }

        internal static string ModifiedByCheckBoxText
        {
            get { return GetText("ModifiedByCheckBoxText", cid); }
        }

        internal static string MoreSettingsLabelText
        {
            get { return GetText("MoreSettingsLabelText", cid); }
        }

        internal static string MsgPermissionPartNameRequired
        {
            get { return GetText("MsgPermissionPartNameRequired", cid); }
        }

        internal static string NavigatorListSettingName
        {
            get { return GetText("NavigatorListSettingName", cid); }
        }

        internal static string NewItemForm
        {
            get { return GetText("NewItemForm", cid); }
        }

        /// <summary>
        /// The key "OK" is the whole resource name. Lookups use the exact literal, so the key's
        /// letter case must match the resource entry.
        /// </summary>
        internal static string OK
        {
            get { return GetText("OK", cid); }
        }

        internal static string PageNameColPermissionListManager
        {
            get { return GetText("PageNameColPermissionListManager", cid); }
        }

        internal static string PageNameColPermissionPart
        {
            get { return GetText("PageNameColPermissionPart", cid); }
        }

        internal static string PartNameLabelText
        {
            get { return GetText("PartNameLabelText", cid); }
        }

        internal static string PermissionSettingsDescription
        {
            get { return GetText("PermissionSettingsDescription", cid); }
        }

        internal static string PermissionSettingsNote
        {
            get { return GetText("PermissionSettingsNote", cid); }
        }

        internal static string Preview
        {
            get { return GetText("Preview", cid); }
        }

        /// <summary>
        /// "ReadOnly", "ReadonlyColumns" and "ReadOnlyTitle" are three distinct keys. The
        /// GetResources dictionary uses the default ordinal comparer, which is case-sensitive, so
        /// none of them collide there.
        /// </summary>
        internal static string ReadOnly
        {
            get { return GetText("ReadOnly", cid); }
        }

        internal static string ReadonlyColumns
        {
            get { return GetText("ReadonlyColumns", cid); }
        }

        /// <summary>
        /// "RedirectSetting" and "RedirectSettings" further down are different keys. The dictionary
        /// treats them as separate entries because they differ by one letter.
        /// </summary>
        internal static string RedirectSetting
        {
            get { return GetText("RedirectSetting", cid); }
        }

        internal static string Remove
        {
            get { return GetText("Remove", cid); }
        }

        internal static string SelectColumnContainsPeopleLabelText
        {
            get { return GetText("SelectColumnContainsPeopleLabelText", cid); }
        }

        internal static string SelectPeopleTypeLabelText
        {
            get { return GetText("SelectPeopleTypeLabelText", cid); }
        }

        internal static string TaskGroupCheckBoxText
        {
            get { return GetText("TaskGroupCheckBoxText", cid); }
        }

        internal static string UserColumns
        {
            get { return GetText("UserColumns", cid); }
        }

        /// <summary>
        /// "ViewDefaultPermissionLevel" and "DefaultViewPermissionLevel" further down use the same
        /// words in a different order. They are two distinct keys and two distinct dictionary
        /// entries.
        /// </summary>
        internal static string ViewDefaultPermissionLevel
        {
            get { return GetText("ViewDefaultPermissionLevel", cid); }
        }

        internal static string ViewFormSetting
        {
            get { return GetText("ViewFormSetting", cid); }
        }

        internal static string ViewFormSettingDescription
        {
            get { return GetText("ViewFormSettingDescription", cid); }
        }

        internal static string ViewItemForm
        {
            get { return GetText("ViewItemForm", cid); }
        }

        internal static string ViewItemFormSettingNote
        {
            get { return GetText("ViewItemFormSettingNote", cid); }
        }

        /// <summary>
        /// This property and the next two are placed after ViewItemFormSettingNote, not in
        /// alphabetical order. GetResources adds entries in the same order as the properties, but
        /// dictionary lookups do not depend on that order.
        /// </summary>
        internal static string EmptyUserError
        {
            get { return GetText("EmptyUserError", cid); }
        }

        internal static string WrongUserNames
        {
            get { return GetText("WrongUserNames", cid); }
        }

        internal static string EmptyColumnSelection
        {
            get { return GetText("EmptyColumnSelection", cid); }
        }

        internal static string ModifyPermissionPart
        {
            get { return GetText("ModifyPermissionPart", cid); }
        }

        internal static string ColumnRequireMessage
        {
            get { return GetText("ColumnRequireMessage", cid); }
        }

        internal static string AccessDeniedMessage
        {
            get { return GetText("AccessDeniedMessage", cid); }
        }

        internal static string ClearPart
        {
            get { return GetText("ClearPart", cid); }
        }

        internal static string EditCondition
        {
            get { return GetText("EditCondition", cid); }
        }

        internal static string RemovePart
        {
            get { return GetText("RemovePart", cid); }
        }

        internal static string SavePart
        {
            get { return GetText("SavePart", cid); }
        }

        internal static string PartNameExistedMessage
        {
            get { return GetText("PartNameExistedMessage", cid); }
        }

        internal static string MeNodeDescription
        {
            get { return GetText("MeNodeDescription", cid); }
        }

        internal static string ConstantGroupTitle
        {
            get { return GetText("ConstantGroupTitle", cid); }
        }

        internal static string CurrentGroupTitle
        {
            get { return GetText("CurrentGroupTitle", cid); }
        }

        internal static string DeletePermissionPart
        {
            get { return GetText("DeletePermissionPart", cid); }
        }

        internal static string SavePermissionPart
        {
            get { return GetText("SavePermissionPart", cid); }
        }

        /// <summary>
        /// Distinct from AdvancedSettings above. Both appear in GetResources under their own names,
        /// so a client can read either key.
        /// </summary>
        internal static string AdvanceSetting
        {
            get { return GetText("AdvanceSetting", cid); }
        }

        internal static string EnableObjectModelSetting
        {
            get { return GetText("EnableObjectModelSetting", cid); }
        }

        internal static string ObjectModelSettingDescription
        {
            get { return GetText("ObjectModelSettingDescription", cid); }
        }

        internal static string ObjectModelSettingTitle
        {
            get { return GetText("ObjectModelSettingTitle", cid); }
        }

        /// <summary>
        /// Returns the localized text for the key "FileName". It has nothing to do with the private
        /// fileName field, which names the resource file to search.
        /// </summary>
        internal static string FileName
        {
            get { return GetText("FileName", cid); }
        }

        internal static string ImportPageTitle
        {
            get { return GetText("ImportPageTitle", cid); }
        }

        internal static string AnonymousUsersState
        {
            get { return GetText("AnonymousUsersState", cid); }
        }

        internal static string CloseButton
        {
            get { return GetText("CloseButton", cid); }
        }

        /// <summary>
        /// The property name, the key literal and the GetResources entry all use this exact
        /// spelling. Changing one without the others makes the lookup or the client key stop
        /// matching.
        /// </summary>
        internal static string ExteneralLlistUsercolumns
        {
            get { return GetText("ExteneralLlistUsercolumns", cid); }
        }

        internal static string PermissionSettingsTitle
        {
            get { return GetText("PermissionSettingsTitle", cid); }
        }

        internal static string UsersOrGroups
        {
            get { return GetText("UsersOrGroups", cid); }
        }

        internal static string AllUsers
        {
            get { return GetText("AllUsers", cid); }
        }

        internal static string Included
        {
            get { return GetText("Included", cid); }
        }

        internal static string AccessType
        {
            get { return GetText("AccessType", cid); }
        }

        internal static string DisableEditView
        {
            get { return GetText("DisableEditView", cid); }
        }

        internal static string EnableDisableRibbonButton
        {
            get { return GetText("EnableDisableRibbonButton", cid); }
        }

        internal static string ViewName
        {
            get { return GetText("ViewName", cid); }
        }

        internal static string FullAccess
        {
            get { return GetText("FullAccess", cid); }
        }

        internal static string NoFileError
        {
            get { return GetText("NoFileError", cid); }
        }

        internal static string NotXMLError
        {
            get { return GetText("NotXMLError", cid); }
        }

        internal static string Permission
        {
            get { return GetText("Permission", cid); }
        }

        /// <summary>
        /// Start of a run of ribbon title keys. Three more ribbon titles (Explorer, Office,
        /// ViewSlide) are defined further down, and each has its own GetResources entry.
        /// </summary>
        internal static string AccessRibbonTitle
        {
            get { return GetText("AccessRibbonTitle", cid); }
        }

        internal static string AlertRibbonTitle
        {
            get { return GetText("AlertRibbonTitle", cid); }
        }

        internal static string DatasheetRibbonTitle
        {
            get { return GetText("DatasheetRibbonTitle", cid); }
        }

        internal static string EmailRibbonTitle
        {
            get { return GetText("EmailRibbonTitle", cid); }
        }

        internal static string ExcelRibbonTitle
        {
            get { return GetText("ExcelRibbonTitle", cid); }
        }

        internal static string OutlookRibbonTitle
        {
            get { return GetText("OutlookRibbonTitle", cid); }
        }

        internal static string RSSRibbonTitle
        {
            get { return GetText("RSSRibbonTitle", cid); }
        }

        internal static string ScheduleRibbonTitle
        {
            get { return GetText("ScheduleRibbonTitle", cid); }
        }

        internal static string SyncRibbonTitle
        {
            get { return GetText("SyncRibbonTitle", cid); }
        }

        internal static string VisioRibbonTitle
        {
            get { return GetText("VisioRibbonTitle", cid); }
        }

        /// <summary>
        /// "Form" is distinct from "Forms" above. Both are looked up and returned as separate
        /// dictionary entries.
        /// </summary>
        internal static string Form
        {
            get { return GetText("Form", cid); }
        }

        internal static string ImportNote
        {
            get { return GetText("ImportNote", cid); }
        }

        internal static string ViewPermission
        {
            get { return GetText("ViewPermission", cid); }
        }

        internal static string CreateViewPermission
        {
            get { return GetText("CreateViewPermission", cid); }
        }

        internal static string DisableCreateViewLabelText
        {
            get { return GetText("DisableCreateViewLabelText", cid); }
        }

        internal static string PageNameViewPermissionListManager
        {
            get { return GetText("PageNameViewPermissionListManager", cid); }
        }

        /// <summary>
        /// "Defaultview", with a lowercase v, is a different key from "DefaultViewTitle". The
        /// lowercase letter is part of the key and must match the resource entry.
        /// </summary>
        internal static string Defaultview
        {
            get { return GetText("Defaultview", cid); }
        }

        internal static string DefaultViewTitle
        {
            get { return GetText("DefaultViewTitle", cid); }
        }

        internal static string Disabled
        {
            get { return GetText("Disabled", cid); }
        }

        internal static string Enabled
        {
            get { return GetText("Enabled", cid); }
        }

        internal static string ViewsSettings
        {
            get { return GetText("ViewsSettings", cid); }
        }

        internal static string EnableDisableRibbonButtonReadOnly
        {
            get { return GetText("EnableDisableRibbonButtonReadOnly", cid); }
        }

        internal static string EnableDefaultViewLabelText
        {
            get { return GetText("EnableDefaultViewLabelText", cid); }
        }

        internal static string SelectDefaultLabelText
        {
            get { return GetText("SelectDefaultLabelText", cid); }
        }

        /// <summary>
        /// This text has companion keys that end in "Info" and "ErrorMessage" further down. Each
        /// variant is a separate key looked up on its own.
        /// </summary>
        internal static string AllViewsUnavailableMessage
        {
            get { return GetText("AllViewsUnavailableMessage", cid); }
        }

        internal static string DefaultPermissionOfView
        {
            get { return GetText("DefaultPermissionOfView", cid); }
        }

        internal static string DefaultPermissionOfViewDescription
        {
            get { return GetText("DefaultPermissionOfViewDescription", cid); }
        }

        internal static string GoToViewButtonText
        {
            get { return GetText("GoToViewButtonText", cid); }
        }

        internal static string RedirectPageSettings
        {
            get { return GetText("RedirectPageSettings", cid); }
        }

        internal static string RedirectPageSettingsDescription
        {
            get { return GetText("RedirectPageSettingsDescription", cid); }
        }

        internal static string ReturnToHomepageButtonText
        {
            get { return GetText("ReturnToHomepageButtonText", cid); }
        }

        internal static string SelectDefaultViewPermissionLevel
        {
            get { return GetText("SelectDefaultViewPermissionLevel", cid); }
        }

        internal static string UseRedirectPage
        {
            get { return GetText("UseRedirectPage", cid); }
        }

        internal static string ViewUnavailableMessage
        {
            get { return GetText("ViewUnavailableMessage", cid); }
        }

        internal static string Visible
        {
            get { return GetText("Visible", cid); }
        }

        internal static string PersonalViewTitle
        {
            get { return GetText("PersonalViewTitle", cid); }
        }

        /// <summary>
        /// One of the "Info" variants. Together with GoBackToSiteInfo, GoToNextAvailableViewInfo
        /// and ViewUnavailableMessageInfo, it is a separate resource entry from the base message
        /// text.
        /// </summary>
        internal static string AllViewsUnavailableMessageInfo
        {
            get { return GetText("AllViewsUnavailableMessageInfo", cid); }
        }

        internal static string DefaultViewPermissionLevel
        {
            get { return GetText("DefaultViewPermissionLevel", cid); }
        }

        internal static string GoBackToSiteInfo
        {
            get { return GetText("GoBackToSiteInfo", cid); }
        }

        internal static string GoToNextAvailableViewInfo
        {
            get { return GetText("GoToNextAvailableViewInfo", cid); }
        }

        internal static string ViewUnavailableMessageInfo
        {
            get { return GetText("ViewUnavailableMessageInfo", cid); }
        }

        /// <summary>
        /// Start of the "ErrorMessage" variants, one for each redirect-page text above. Each reads
        /// its own key, so a missing entry affects only that string.
        /// </summary>
        internal static string AllViewsUnavailableMessageErrorMessage
        {
            get { return GetText("AllViewsUnavailableMessageErrorMessage", cid); }
        }

        internal static string GoToViewButtonTextErrorMessage
        {
            get { return GetText("GoToViewButtonTextErrorMessage", cid); }
        }

        internal static string ReturnToHomepageButtonTextErrorMessage
        {
            get { return GetText("ReturnToHomepageButtonTextErrorMessage", cid); }
        }

        internal static string ViewUnavailableMessageErrorMessage
        {
            get { return GetText("ViewUnavailableMessageErrorMessage", cid); }
        }

        internal static string PermissionParts
        {
            get { return GetText("PermissionParts", cid); }
        }

        internal static string RedirectSettings
        {
            get { return GetText("RedirectSettings", cid); }
        }

        internal static string View
        {
            get { return GetText("View", cid); }
        }

        internal static string Actions
        {
            get { return GetText("Actions", cid); }
        }

        internal static string ColumnPermissionStatus
        {
            get { return GetText("ColumnPermissionStatus", cid); }
        }

        internal static string ContentName
        {
            get { return GetText("ContentName", cid); }
        }

        internal static string PermissionPartName
        {
            get { return GetText("PermissionPartName", cid); }
        }

        internal static string Status
        {
            get { return GetText("Status", cid); }
        }

        internal static string AllContent
        {
            get { return GetText("AllContent", cid); }
        }

        /// <summary>
        /// Spelled exactly like its key and its GetResources entry. All three must stay identical
        /// for the lookup and for any client using the dictionary key.
        /// </summary>
        internal static string ContantFilter
        {
            get { return GetText("ContantFilter", cid); }
        }

        internal static string ContentWithoutSettings
        {
            get { return GetText("ContentWithoutSettings", cid); }
        }

        internal static string ContentWithSettings
        {
            get { return GetText("ContentWithSettings", cid); }
        }

        internal static string Deactivated
        {
            get { return GetText("Deactivated", cid); }
        }

        internal static string Edit
        {
            get { return GetText("Edit", cid); }
        }

        internal static string NextPage
        {
            get { return GetText("NextPage", cid); }
        }

        internal static string Activated
        {
            get { return GetText("Activated", cid); }
        }

        /// <summary>
        /// Returns the bare resource text with no placeholders filled in. Any numbers shown around
        /// it must be added by the caller.
        /// </summary>
        internal static string Of
        {
            get { return GetText("Of", cid); }
        }

        internal static string PreviousPage
        {
            get { return GetText("PreviousPage", cid); }
        }

        internal static string SelectSite
        {
            get { return GetText("SelectSite", cid); }
        }

        internal static string ColumnPermissionStatusText
        {
            get { return GetText("ColumnPermissionStatusText", cid); }
        }

        /// <summary>
        /// Fetched like any other label. The class does no checks of its own, so this is plain text
        /// lookup only.
        /// </summary>
        internal static string LicenseManagement
        {
            get { return GetText("LicenseManagement", cid); }
        }

        internal static string PartNameText
        {
            get { return GetText("PartNameText", cid); }
        }

        internal static string StatusText
        {
            get { return GetText("StatusText", cid); }
        }

        internal static string VersionText
        {
            get { return GetText("VersionText", cid); }
        }

        internal static string ViewPermissionStatusText
        {
            get { return GetText("ViewPermissionStatusText", cid); }
        }

        internal static string SiteSettings
        {
            get { return GetText("SiteSettings", cid); }
        }

        internal static string DeletePartConfirmMessage
        {
            get { return GetText("DeletePartConfirmMessage", cid); }
        }

        internal static string ViewPermissionStatus
        {
            get { return GetText("ViewPermissionStatus", cid); }
        }

        internal static string ListLabelText
        {
            get { return GetText("ListLabelText", cid); }
        }

        internal static string SiteLabelText
        {
            get { return GetText("SiteLabelText", cid); }
        }

        internal static string SummarySelectionListTitle
        {
            get { return GetText("SummarySelectionListTitle", cid); }
        }

        internal static string AllPermissionSettings
        {
            get { return GetText("AllPermissionSettings", cid); }
        }

        internal static string ColumnName
        {
            get { return GetText("ColumnName", cid); }
        }

        internal static string EditItem
        {
            get { return GetText("EditItem", cid); }
        }

        internal static string NewItem
        {
            get { return GetText("NewItem", cid); }
        }

        internal static string ReadOnlyTitle
        {
            get { return GetText("ReadOnlyTitle", cid); }
        }

        internal static string SaveSettings
        {
            get { return GetText("SaveSettings", cid); }
        }

        internal static string SetColumnViewPermission
        {
            get { return GetText("SetColumnViewPermission", cid); }
        }

        internal static string ViewItem
        {
            get { return GetText("ViewItem", cid); }
        }

        internal static string SelectMoreUsers
        {
            get { return GetText("SelectMoreUsers", cid); }
        }

        /// <summary>
        /// These ribbon titles were added after the earlier ribbon group. GetResources also lists
        /// them in this later position.
        /// </summary>
        internal static string ExplorerRibbonTitle
        {
            get { return GetText("ExplorerRibbonTitle", cid); }
        }

        internal static string OfficeRibbonTitle
        {
            get { return GetText("OfficeRibbonTitle", cid); }
        }

        internal static string ViewSlideRibbonTitle
        {
            get { return GetText("ViewSlideRibbonTitle", cid); }
        }

        internal static string Loading
        {
            get { return GetText("Loading", cid); }
        }

        internal static string NoColumnPermissionSettingSummaryError
        {
            get { return GetText("NoColumnPermissionSettingSummaryError", cid); }
        }

        /// <summary>
        /// "No" and "Yes" are short keys looked up literally. As with every key here, they resolve
        /// in the language given by cid at the moment they are read.
        /// </summary>
        internal static string No
        {
            get { return GetText("No", cid); }
        }

        internal static string Yes
        {
            get { return GetText("Yes", cid); }
        }

        internal static string NoColumnPermissionSettingsTip
        {
            get { return GetText("NoColumnPermissionSettingsTip", cid); }
        }

        internal static string NoUserColumnsTip
        {
            get { return GetText("NoUserColumnsTip", cid); }
        }

        internal static string NoDefaultViewMessage
        {
            get { return GetText("NoDefaultViewMessage", cid); }
        }

        internal static string NoExcludeUserMessage
        {
            get { return GetText("NoExcludeUserMessage", cid); }
        }

        internal static string NoIncludeUserMessage
        {
            get { return GetText("NoIncludeUserMessage", cid); }
        }

        internal static string NoColumnPermissionSettingsPreviewTip
        {
            get { return GetText("NoColumnPermissionSettingsPreviewTip", cid); }
        }

        /// <summary>
        /// The key begins with a lowercase n, both here and in its GetResources entry. A client
        /// that looks up "NoConditionsMessage" will not find it, because the dictionary comparer is
        /// case-sensitive.
        /// </summary>
        internal static string noConditionsMessage
        {
            get { return GetText("noConditionsMessage", cid); }
        }

        internal static string AddColumnPermission
        {
            get { return GetText("AddColumnPermission", cid); }
        }

        /// <summary>
        /// Last text property. Any property added after it also needs an entry in GetResources, or
        /// the dictionary will not include that text.
        /// </summary>
        internal static string FilterColumns
        {
            get { return GetText("FilterColumns", cid); }
        }

        /// <summary>
        /// Builds a new dictionary on every call, with each value read through its property. One
        /// call therefore performs one lookup per entry, and all values reflect the cid in effect
        /// while each one is read.
        /// </summary>
        internal static Dictionary<string, string> GetResources()
        {
            // The collection initializer calls Add for each pair, so adding a key that is already
            // listed throws ArgumentException every time this method runs. Keys use the default
            // ordinal, case-sensitive comparer, and each key string equals its property's resource
            // key.
            return new Dictionary<string, string>
                {
                    {"AddPermissionPart", AddPermissionPart},
                    {"AdvancedSettings", AdvancedSettings},
                    {"AllContentTypes", AllContentTypes},
                    {"AllUserRadioLabelText", AllUserRadioLabelText},
                    {"AnonymousUserLabelText", AnonymousUserLabelText},
                    {"AnonymousUsersCheckBoxText", AnonymousUsersCheckBoxText},
                    {"AssignToCheckBoxText", AssignToCheckBoxText},
                    {"Cancel", Cancel},
                    {"ChooseColumnsLabelText", ChooseColumnsLabelText},
                    {"ChooseFromOtherListLabelText", ChooseFromOtherListLabelText},
                    {"ColumnPermission", ColumnPermission},
                    {"Conditions", Conditions},
                    {"ConditionsLabelText", ConditionsLabelText},
                    {"ConditionTitle", ConditionTitle},
                    {"CreatedByCheckBoxText", CreatedByCheckBoxText},
                    {"Delete", Delete},
                    {"Disable", Disable},
                    {"DisplayLookUpCheckBoxText", DisplayLookUpCheckBoxText},
                    {"EditItemForm", EditItemForm},
                    {"EmptyColumnSetting", EmptyColumnSetting},
                    {"Enable", Enable},
                    {"EnterUsersOrGroupsLabelText", EnterUsersOrGroupsLabelText},
                    {"ExcludeUserTitle", ExcludeUserTitle},
                    {"Export", Export},
                    {"FilterByContent", FilterByContent},
                    {"FollowingUserRadioLabelText", FollowingUserRadioLabelText},
                    {"Forms", Forms},
                    {"Hidden", Hidden},
                    {"Import", Import},
                    {"IncludeUserTitle", IncludeUserTitle},
                    {"ModifiedByCheckBoxText", ModifiedByCheckBoxText},
                    {"MoreSettingsLabelText", MoreSettingsLabelText},
                    {"MsgPermissionPartNameRequired", MsgPermissionPartNameRequired},
                    {"NavigatorListSettingName", NavigatorListSettingName},
                    {"NewItemForm", NewItemForm},
                    {"OK", OK},
                    {"PageNameColPermissionListManager", PageNameColPermissionListManager},
                    {"PageNameColPermissionPart", PageNameColPermissionPart},
                    {"PartNameLabelText", PartNameLabelText},
                    {"PermissionSettingsDescription", PermissionSettingsDescription},
                    {"PermissionSettingsNote", PermissionSettingsNote},
                    {"Preview", Preview},
                    {"ReadOnly", ReadOnly},
                    {"ReadonlyColumns", ReadonlyColumns},
                    {"RedirectSetting", RedirectSetting},
                    {"Remove", Remove},
                    {"SelectColumnContainsPeopleLabelText", SelectColumnContainsPeopleLabelText},
                    {"SelectPeopleTypeLabelText", SelectPeopleTypeLabelText},
                    {"TaskGroupCheckBoxText", TaskGroupCheckBoxText},
                    {"UserColumns", UserColumns},
                    {"ViewDefaultPermissionLevel", ViewDefaultPermissionLevel},
                    {"ViewFormSetting", ViewFormSetting},
                    {"ViewFormSettingDescription", ViewFormSettingDescription},
                    {"ViewItemForm", ViewItemForm},
                    {"ViewItemFormSettingNote", ViewItemFormSettingNote},
                    {"EmptyUserError", EmptyUserError},
                    {"WrongUserNames", WrongUserNames},
                    {"EmptyColumnSelection", EmptyColumnSelection},
                    {"ModifyPermissionPart", ModifyPermissionPart},
                    {"ColumnRequireMessage", ColumnRequireMessage},
                    {"AccessDeniedMessage", AccessDeniedMessage},
                    {"ClearPart", ClearPart},
                    {"EditCondition", EditCondition},
                    {"RemovePart", RemovePart},
                    {"SavePart", SavePart},
                    {"PartNameExistedMessage", PartNameExistedMessage},
                    {"MeNodeDescription", MeNodeDescription},
                    {"ConstantGroupTitle", ConstantGroupTitle},
                    {"CurrentGroupTitle", CurrentGroupTitle},
                    {"DeletePermissionPart", DeletePermissionPart},
                    {"SavePermissionPart", SavePermissionPart},
                    {"AdvanceSetting", AdvanceSetting},
                    {"EnableObjectModelSetting", EnableObjectModelSetting},
                    {"ObjectModelSettingDescription", ObjectModelSettingDescription},
                    {"ObjectModelSettingTitle", ObjectModelSettingTitle},
                    {"FileName", FileName},
                    {"ImportPageTitle", ImportPageTitle},
                    {"AnonymousUsersState", AnonymousUsersState},
                    {"CloseButton", CloseButton},
                    {"ExteneralLlistUsercolumns", ExteneralLlistUsercolumns},
                    {"PermissionSettingsTitle", PermissionSettingsTitle},
                    {"UsersOrGroups", UsersOrGroups},
                    {"AllUsers", AllUsers},
                    {"Included", Included},
                    {"AccessType", AccessType},
                    {"DisableEditView", DisableEditView},
                    {"EnableDisableRibbonButton", EnableDisableRibbonButton},
                    {"ViewName", ViewName},
                    {"FullAccess", FullAccess},
                    {"NoFileError", NoFileError},
                    {"NotXMLError", NotXMLError},
                    {"Permission", Permission},
                    {"AccessRibbonTitle", AccessRibbonTitle},
                    {"AlertRibbonTitle", AlertRibbonTitle},
                    {"DatasheetRibbonTitle", DatasheetRibbonTitle},
                    {"EmailRibbonTitle", EmailRibbonTitle},
                    {"ExcelRibbonTitle", ExcelRibbonTitle},
                    {"OutlookRibbonTitle", OutlookRibbonTitle},
                    {"RSSRibbonTitle", RSSRibbonTitle},
                    {"ScheduleRibbonTitle", ScheduleRibbonTitle},
                    {"SyncRibbonTitle", SyncRibbonTitle},
                    {"VisioRibbonTitle", VisioRibbonTitle},
                    {"Form", Form},
                    {"ImportNote", ImportNote},
                    {"ViewPermission", ViewPermission},
                    {"CreateViewPermission", CreateViewPermission},
                    {"DisableCreateViewLabelText", DisableCreateViewLabelText},
                    {"PageNameViewPermissionListManager", PageNameViewPermissionListManager},
                    {"Defaultview", Defaultview},
                    {"DefaultViewTitle", DefaultViewTitle},
                    {"Disabled", Disabled},
                    {"Enabled", Enabled},
                    {"ViewsSettings", ViewsSettings},
                    {"EnableDisableRibbonButtonReadOnly", EnableDisableRibbonButtonReadOnly},
                    {"EnableDefaultViewLabelText", EnableDefaultViewLabelText},
                    {"SelectDefaultLabelText", SelectDefaultLabelText},
                    {"AllViewsUnavailableMessage", AllViewsUnavailableMessage},
                    {"DefaultPermissionOfView", DefaultPermissionOfView},
                    {"DefaultPermissionOfViewDescription", DefaultPermissionOfViewDescription},
                    {"GoToViewButtonText", GoToViewButtonText},
                    {"RedirectPageSettings", RedirectPageSettings},
                    {"RedirectPageSettingsDescription", RedirectPageSettingsDescription},
                    {"ReturnToHomepageButtonText", ReturnToHomepageButtonText},
                    {"SelectDefaultViewPermissionLevel", SelectDefaultViewPermissionLevel},
                    {"UseRedirectPage", UseRedirectPage},
                    {"ViewUnavailableMessage", ViewUnavailableMessage},
                    {"Visible", Visible},
                    {"PersonalViewTitle", PersonalViewTitle},
                    {"AllViewsUnavailableMessageInfo", AllViewsUnavailableMessageInfo},
                    {"DefaultViewPermissionLevel", DefaultViewPermissionLevel},
                    {"GoBackToSiteInfo", GoBackToSiteInfo},
                    {"GoToNextAvailableViewInfo", GoToNextAvailableViewInfo},
                    {"ViewUnavailableMessageInfo", ViewUnavailableMessageInfo},
                    {"AllViewsUnavailableMessageErrorMessage", AllViewsUnavailableMessageErrorMessage},
                    {"GoToViewButtonTextErrorMessage", GoToViewButtonTextErrorMessage},
                    {"ReturnToHomepageButtonTextErrorMessage", ReturnToHomepageButtonTextErrorMessage},
                    {"ViewUnavailableMessageErrorMessage", ViewUnavailableMessageErrorMessage},
                    {"PermissionParts", PermissionParts},
                    {"RedirectSettings", RedirectSettings},
                    {"View", View},
                    {"Actions", Actions},
                    {"ColumnPermissionStatus", ColumnPermissionStatus},
                    {"ContentName", ContentName},
                    {"PermissionPartName", PermissionPartName},
                    {"Status", Status},
                    {"AllContent", AllContent},
                    {"ContantFilter", ContantFilter},
                    {"ContentWithoutSettings", ContentWithoutSettings},
                    {"ContentWithSettings", ContentWithSettings},
                    {"Deactivated", Deactivated},
                    {"Edit", Edit},
                    {"NextPage", NextPage},
                    {"Activated", Activated},
                    {"Of", Of},
                    {"PreviousPage", PreviousPage},
                    {"SelectSite", SelectSite},
                    {"ColumnPermissionStatusText", ColumnPermissionStatusText},
                    {"LicenseManagement", LicenseManagement},
                    {"PartNameText", PartNameText},
                    {"StatusText", StatusText},
                    {"VersionText", VersionText},
                    {"ViewPermissionStatusText", ViewPermissionStatusText},
                    {"SiteSettings", SiteSettings},
                    {"DeletePartConfirmMessage", DeletePartConfirmMessage},
                    {"ViewPermissionStatus", ViewPermissionStatus},
                    {"ListLabelText", ListLabelText},
                    {"SiteLabelText", SiteLabelText},
                    {"SummarySelectionListTitle", SummarySelectionListTitle},
                    {"AllPermissionSettings", AllPermissionSettings},
                    {"ColumnName", ColumnName},
                    {"EditItem", EditItem},
                    {"NewItem", NewItem},
                    {"ReadOnlyTitle", ReadOnlyTitle},
                    {"SaveSettings", SaveSettings},
                    {"SetColumnViewPermission", SetColumnViewPermission},
                    {"ViewItem", ViewItem},
                    {"SelectMoreUsers", SelectMoreUsers},
                    {"ExplorerRibbonTitle", ExplorerRibbonTitle},
                    {"OfficeRibbonTitle", OfficeRibbonTitle},
                    {"ViewSlideRibbonTitle", ViewSlideRibbonTitle},
                    {"Loading", Loading},
                    {"NoColumnPermissionSettingSummaryError", NoColumnPermissionSettingSummaryError},
                    {"No", No},
                    {"Yes", Yes},
                    {"NoColumnPermissionSettingsTip", NoColumnPermissionSettingsTip},
                    {"NoUserColumnsTip", NoUserColumnsTip},
                    {"NoDefaultViewMessage", NoDefaultViewMessage},
                    {"NoExcludeUserMessage", NoExcludeUserMessage},
                    {"NoIncludeUserMessage", NoIncludeUserMessage},
                    {"NoColumnPermissionSettingsPreviewTip", NoColumnPermissionSettingsPreviewTip},
                    {"noConditionsMessage", noConditionsMessage},
                    {"AddColumnPermission", AddColumnPermission},
                    {"FilterColumns", FilterColumns}
                };
        }
    }
}
