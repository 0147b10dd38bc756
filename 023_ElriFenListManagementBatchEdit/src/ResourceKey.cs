/*
 * Holds the string keys under which this feature's localized texts are looked up, grouped by the
 * page or action they serve. Each field's value is the key itself, and several values differ from
 * their field names, so the value is what has to match the stored text.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using ElriFen.License;

namespace ElriFen.ListManagement.BatchEdit
{
    /// <summary>
    /// Fields are static readonly rather than const, so other assemblies read the value at run time
    /// instead of compiling it in.
    /// </summary>
    public static class ResourceKey
    {
        /// <summary>
        /// Keys for the feature title, its description and the settings action label.
        /// </summary>
        public static readonly string FeatureTitle = "FeatureTitle";
        public static readonly string FeatureDescription = "FeatureDescription";
        public static readonly string SettingActionTitle = "SettingActionTitle";
        /// <summary>
        /// Keys with the Common_ prefix cover shared button texts, yes and no, and settings labels.
        /// </summary>
        public static readonly string OK = "Common_ButtonText_OK";
        public static readonly string Cancel = "Common_ButtonText_Cancel";
        public static readonly string Yes = "Common_Yes";
        public static readonly string No = "Common_No";
        public static readonly string SiteSettings = "Common_SiteSettings";
        public static readonly string Settings = "Common_Settings";
        /// <summary>
        /// Names of the built-in galleries, under the Common_LibraryTemplate_ prefix.
        /// </summary>
        public static readonly string ListTemplateGallery = "Common_LibraryTemplate_ListTemplateGallery";
        public static readonly string MasterPageGallery = "Common_LibraryTemplate_MasterPageGallery";
        public static readonly string ThemeGallery = "Common_LibraryTemplate_ThemeGallery";
        public static readonly string WebPartGallery = "Common_LibraryTemplate_WebPartGallery";
        public static readonly string WebTemplateGallery = "Common_LibraryTemplate_WebTemplateGallery";

        public static readonly string SettingPage_PageTitle = "SettingPage_PageTitle";

        /// <summary>
        /// Title and description pairs for each custom action: check in, upload and check in,
        /// upload picture and check in, and discard check out.
        /// </summary>
        public static readonly string CustomActionCheckInDescription = "CustomAction_CheckInDescription";
        public static readonly string CustomActionCheckInTitle = "CustomAction_CheckInTitle";
        public static readonly string CustomActionUploadAndCheckInDescription = "CustomAction_UploadAndCheckInDescription";
        public static readonly string CustomActionUploadAndCheckInTitle = "CustomAction_UploadAndCheckInTitle";
        public static readonly string CustomActionUploadPictureAndCheckInDescription = "CustomAction_UploadPictureAndCheckInDescription";
        public static readonly string CustomActionUploadPictureAndCheckInTitle = "CustomAction_UploadPictureAndCheckInTitle";
        public static readonly string CustomActionDiscardCheckOutTitle = "CustomAction_DiscardCheckOutTitle";
        public static readonly string CustomActionDiscardCheckOutDescription = "CustomAction_DiscardCheckOutDescription";

        /// <summary>
        /// Title and the two column headers of the library template selection list.
        /// </summary>
        public static readonly string LibraryTemplateSelectionPageTitle = "LibraryTemplateSelectionPage_PageTitle";
        public static readonly string LibraryTemplateSelectionPageColumnTemplateName = "LibraryTemplateSelectionPage_LibraryTemplateList_ColumnTemplateName";
        public static readonly string LibraryTemplateSelectionPageColumnTemplateID = "LibraryTemplateSelectionPage_LibraryTemplateList_ColumnTemplateID";

        /// <summary>
        /// Cell labels for folder, content type, checked-out-by and document name.
        /// </summary>
        public static readonly string FolderCell_Text = "FolderCell_Text";
        public static readonly string ContentTypeNameCell_Text = "ContentTypeNameCell_Text";
        public static readonly string CheckOutByCell_Text = "CheckOutByCell_Text";
        public static readonly string DocumnetNameCell_Text = "DocumnetNameCell_Text";

        /// <summary>
        /// Batch edit page keys. CheckinPageTitle and CheckInPageNoCheckedoutDocument use
        /// BatchEdit_ values, and NoteBufferBegin_DiscardCheckOut is a separate key from
        /// BatchEdit_NoteBufferBegin_DiscardCheckOut.
        /// </summary>
        public static readonly string CheckinPageTitle = "BatchEdit_PageTitle";
        public static readonly string BatchEdit_NoteBufferBegin_CheckIn = "BatchEdit_NoteBufferBegin_CheckIn";
        public static readonly string BatchEdit_NoteBufferBegin_DiscardCheckOut = "BatchEdit_NoteBufferBegin_DiscardCheckOut";
        public static readonly string CheckInPageNoCheckedoutDocument = "BatchEdit_NoCheckedoutDocument";
        public static readonly string NoteBufferBegin_DiscardCheckOut = "NoteBufferBegin_DiscardCheckOut";
        public static readonly string Processing = "BatchEdit_Processing";

        /// <summary>
        /// Warning and error texts of the batch edit page, plus the select-all link tooltip.
        /// </summary>
        public static readonly string BatchEdit_ConvertContentTypeWarning = "BatchEdit_ConvertContentTypeWarning";
        public static readonly string BatchEdit_NoListException = "BatchEdit_NoListException";
        public static readonly string BatchEdit_OnlyUseInDocumentException = "BatchEdit_OnlyUseInDocumentException";
        public static readonly string BatchEdit_SelectAllLink_Tooltip = "BatchEdit_SelectAllLink_Tooltip";

        /// <summary>
        /// Check-in page texts; the replace-all and fill-empty options use the shortened values
        /// BatchEdit_ReplaceAllPro and BatchEdit_FillinEmptyPro.
        /// </summary>
        public static readonly string CheckInPageCannotCheckinLocalDocument = "BatchEdit_CannotCheckinLocalDocument";
        public static readonly string CheckInPageReplaceAllProperties = "BatchEdit_ReplaceAllPro";
        public static readonly string CheckInPageFillinEmptyProperties = "BatchEdit_FillinEmptyPro";

        /// <summary>
        /// Labels of the list edit form and its message when no property can be edited.
        /// </summary>
        public static readonly string ListEditForm_ContentTypeNameCell_Text = "ListEditForm_ContentTypeNameCell_Text";
        public static readonly string ListEditForm_FieldNameCell_Text = "ListEditForm_FieldNameCell_Text";
        public static readonly string ListEditForm_FieldValueCell_Text = "ListEditForm_FieldValueCell_Text";
        public static readonly string ListEditForm_NoEditableProperty = "ListEditForm_NoEditableProperty";

        /// <summary>
        /// Discard check out page title and its message when nothing is checked out.
        /// </summary>
        public static readonly string DiscardCheckOut_NoCheckedoutDocument = "DiscardCheckOut_NoCheckedoutDocument";
        public static readonly string DiscardCheckOutPageTitle = "DiscardCheckOut_PageTitle";
    }
}
