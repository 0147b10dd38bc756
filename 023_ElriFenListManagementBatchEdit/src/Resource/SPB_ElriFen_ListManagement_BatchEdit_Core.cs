/*
 * Turns each property read into a SharePoint localized-string lookup. Every public getter passes
 * its own key string to GetText. GetText wraps the key in the $Resources: token form and asks
 * SPUtility.GetLocalizedString to resolve it against the file named by fileName, using the
 * language id that cid reads at that moment. Beyond the two static strings there is no shared
 * state, so the getters need no call order and can be read in any sequence.
 */
using Microsoft.SharePoint.Utilities;
using System.Globalization;
using System.Resources;
namespace ElriFen.ListManagement.BatchEdit.Resource
{
    /// <summary>
    /// Strongly typed accessors for the SPB_ElriFen_ListManagement_BatchEdit_Core resource file.
    /// Every property looks its string up again on each read, so text follows the UI culture of the
    /// current request and nothing is cached between requests.
    /// </summary>
    public class SPB_ElriFen_ListManagement_BatchEdit_Core
    {
        /// <summary>
        /// Template for the token that GetLocalizedString resolves. With key BatchEdit_Yes,
        /// string.Format yields "$Resources:BatchEdit_Yes". That token carries no file part, so the
        /// file comes from the fileName argument passed alongside it.
        /// </summary>
        static readonly string ResourceFormat = "$Resources:{0}";
        /// <summary>
        /// Base name of the resource file, with no culture suffix or extension, shared by every
        /// lookup. It is static and not readonly, so an assignment anywhere in the class would
        /// redirect all properties at once.
        /// </summary>
        static string fileName = "SPB_ElriFen_ListManagement_BatchEdit_Core";
        /// <summary>
        /// Evaluated afresh on every access from the calling thread's CurrentUICulture, so a
        /// culture switched partway through a request takes effect on the next property read.
        /// </summary>
        static uint cid
        {
            // LCID is an int; the cast matches the uint language parameter of GetLocalizedString.
            // For example, en-US has LCID 1033 and is passed on as 1033u.
            get { return (uint)CultureInfo.CurrentUICulture.LCID; }
        }
        /// <summary>
        /// The parameter cid shadows the static property of the same name. Every caller passes the
        /// property's current value, so the language is fixed at the moment the getter runs. The
        /// result is whatever GetLocalizedString returns for the token; nothing here checks,
        /// formats or caches it.
        /// </summary>
        static string GetText(string resourceKey, uint cid)
        {
            return SPUtility.GetLocalizedString(string.Format(ResourceFormat, resourceKey), fileName, cid);
        }
        /// <summary>
        /// Like every getter below, this one uses a key literal equal to its property name, and
        /// that literal must match an entry in the resource file. Renaming the property alone
        /// leaves the lookup unchanged, while editing the literal changes which entry is read.
        /// </summary>
        public static string BatchApprovalPage_ApprovalCommentsDescription
        {
            get { return GetText("BatchApprovalPage_ApprovalCommentsDescription", cid); }
        }

        public static string BatchApprovalPage_ApprovalCommentsTipDescription
        {
            get { return GetText("BatchApprovalPage_ApprovalCommentsTipDescription", cid); }
        }

        public static string BatchApprovalPage_ApprovalCommentsTitle
        {
            get { return GetText("BatchApprovalPage_ApprovalCommentsTitle", cid); }
        }

        public static string BatchApprovalPage_ApprovalStatusDescription
        {
            get { return GetText("BatchApprovalPage_ApprovalStatusDescription", cid); }
        }

        public static string BatchApprovalPage_ApprovalStatusTitle
        {
            get { return GetText("BatchApprovalPage_ApprovalStatusTitle", cid); }
        }

        /// <summary>
        /// Traced under LCID 1033, this read becomes
        /// GetText("BatchApprovalPage_ContentApprovalNoOpen", 1033), then
        /// GetLocalizedString("$Resources:BatchApprovalPage_ContentApprovalNoOpen", fileName,
        /// 1033).
        /// </summary>
        public static string BatchApprovalPage_ContentApprovalNoOpen
        {
            get { return GetText("BatchApprovalPage_ContentApprovalNoOpen", cid); }
        }

        public static string BatchApprovalPage_ContentApproval_Deny
        {
            get { return GetText("BatchApprovalPage_ContentApproval_Deny", cid); }
        }

        public static string BatchApprovalPage_CSH_ContentApproval
        {
            get { return GetText("BatchApprovalPage_CSH_ContentApproval", cid); }
        }

        /// <summary>
        /// The four Dealing getters each perform their own lookup. A page reading two of them makes
        /// two separate resolutions, each using the culture current at that read.
        /// </summary>
        public static string BatchApprovalPage_Dealing_Cancel
        {
            get { return GetText("BatchApprovalPage_Dealing_Cancel", cid); }
        }

        public static string BatchApprovalPage_Dealing_Error
        {
            get { return GetText("BatchApprovalPage_Dealing_Error", cid); }
        }

        public static string BatchApprovalPage_Dealing_Fail
        {
            get { return GetText("BatchApprovalPage_Dealing_Fail", cid); }
        }

        public static string BatchApprovalPage_Dealing_Success
        {
            get { return GetText("BatchApprovalPage_Dealing_Success", cid); }
        }

        public static string BatchApprovalPage_HasNoItemToApproval
        {
            get { return GetText("BatchApprovalPage_HasNoItemToApproval", cid); }
        }

        /// <summary>
        /// This entry comes back as plain text like any other; GetText neither parses nor validates
        /// it before returning.
        /// </summary>
        public static string BatchApprovalPage_HelpTopic_Link
        {
            get { return GetText("BatchApprovalPage_HelpTopic_Link", cid); }
        }

        public static string BatchApprovalPage_multipages_okbutton_text
        {
            get { return GetText("BatchApprovalPage_multipages_okbutton_text", cid); }
        }

        /// <summary>
        /// The access key is whatever text the resource entry holds; nothing here trims it or
        /// checks its length.
        /// </summary>
        public static string BatchApprovalPage_okbutton_accesskey
        {
            get { return GetText("BatchApprovalPage_okbutton_accesskey", cid); }
        }

        /// <summary>
        /// Option_Approved, Option_Pending and Option_Rejected are independent lookups. The class
        /// returns only their display text and holds no status values of its own.
        /// </summary>
        public static string BatchApprovalPage_Option_Approved
        {
            get { return GetText("BatchApprovalPage_Option_Approved", cid); }
        }

        public static string BatchApprovalPage_Option_Pending
        {
            get { return GetText("BatchApprovalPage_Option_Pending", cid); }
        }

        public static string BatchApprovalPage_Option_Rejected
        {
            get { return GetText("BatchApprovalPage_Option_Rejected", cid); }
        }

        public static string BatchApprovalPage_PageDescription
        {
            get { return GetText("BatchApprovalPage_PageDescription", cid); }
        }

        public static string BatchApprovalPage_PageTitle
        {
            get { return GetText("BatchApprovalPage_PageTitle", cid); }

        }

        /// <summary>
        /// The BatchEdit keys run from here through BatchEdit_YesOrNoDescription. A property whose
        /// key is absent from the resource file still compiles, because the key is a plain string
        /// that is only looked at during the lookup.
        /// </summary>
        public static string BatchEdit_BatchEdit
        {
            get { return GetText("BatchEdit_BatchEdit", cid); }
        }

        public static string BatchEdit_BatchEdit_DocumentsSelected
        {
            get { return GetText("BatchEdit_BatchEdit_DocumentsSelected", cid); }
        }

        public static string BatchEdit_BatchEdit_ItemSelected
        {
            get { return GetText("BatchEdit_BatchEdit_ItemSelected", cid); }
        }

        public static string BatchEdit_BatchEdit_Title
        {
            get { return GetText("BatchEdit_BatchEdit_Title", cid); }
        }

        public static string BatchEdit_CheckInDes
        {
            get { return GetText("BatchEdit_CheckInDes", cid); }
        }

        public static string BatchEdit_CheckInErrorOutByOther
        {
            get { return GetText("BatchEdit_CheckInErrorOutByOther", cid); }
        }

        public static string BatchEdit_CheckInInfor
        {
            get { return GetText("BatchEdit_CheckInInfor", cid); }
        }

        public static string BatchEdit_CheckInStatus
        {
            get { return GetText("BatchEdit_CheckInStatus", cid); }
        }

        public static string BatchEdit_CheckOutSection_Title
        {
            get { return GetText("BatchEdit_CheckOutSection_Title", cid); }
        }

        public static string BatchEdit_Comments
        {
            get { return GetText("BatchEdit_Comments", cid); }
        }

        public static string BatchEdit_CommentSection_Title
        {
            get { return GetText("BatchEdit_CommentSection_Title", cid); }
        }

        /// <summary>
        /// BatchEdit_No and BatchEdit_Yes resolve their own entries, separate from CheckInPage_No
        /// and CheckInPage_Yes further down.
        /// </summary>
        public static string BatchEdit_No
        {
            get { return GetText("BatchEdit_No", cid); }
        }

        public static string BatchEdit_VersionDescription
        {
            get { return GetText("BatchEdit_VersionDescription", cid); }
        }

        /// <summary>
        /// The batch-edit version texts and the check-in page version texts use separate keys.
        /// Editing one group's entries for a culture leaves the other group untouched.
        /// </summary>
        public static string BatchEdit_VersionSection
        {
            get { return GetText("BatchEdit_VersionSection", cid); }
        }

        public static string BatchEdit_VersionSection_MajorVersion
        {
            get { return GetText("BatchEdit_VersionSection_MajorVersion", cid); }
        }

        public static string BatchEdit_VersionSection_MinorVersion
        {
            get { return GetText("BatchEdit_VersionSection_MinorVersion", cid); }
        }

        public static string BatchEdit_VersionSection_OverwriteMinor
        {
            get { return GetText("BatchEdit_VersionSection_OverwriteMinor", cid); }
        }

        public static string BatchEdit_VersionSection_Title
        {
            get { return GetText("BatchEdit_VersionSection_Title", cid); }
        }

        public static string BatchEdit_Yes
        {
            get { return GetText("BatchEdit_Yes", cid); }
        }

        public static string BatchEdit_YesOrNoDescription
        {
            get { return GetText("BatchEdit_YesOrNoDescription", cid); }
        }

        /// <summary>
        /// The CheckInPage getters start here. Their keys carry the CheckInPage_ prefix, which
        /// keeps them apart from the similarly named BatchEdit_ entries above.
        /// </summary>
        public static string CheckInPage_CheckOutSection_Description
        {
            get { return GetText("CheckInPage_CheckOutSection_Description", cid); }
        }

        public static string CheckInPage_CheckOutSection_RetainCheckout
        {
            get { return GetText("CheckInPage_CheckOutSection_RetainCheckout", cid); }
        }

        public static string CheckInPage_CheckOutSection_Title
        {
            get { return GetText("CheckInPage_CheckOutSection_Title", cid); }
        }

        public static string CheckInPage_CommentSection_Description
        {
            get { return GetText("CheckInPage_CommentSection_Description", cid); }
        }

        public static string CheckInPage_CommentSection_LabelText
        {
            get { return GetText("CheckInPage_CommentSection_LabelText", cid); }
        }

        public static string CheckInPage_CommentSection_Title
        {
            get { return GetText("CheckInPage_CommentSection_Title", cid); }
        }

        /// <summary>
        /// The three CheckInPage_Dealing getters each make a separate call, so reading all three
        /// costs three resolutions.
        /// </summary>
        public static string CheckInPage_Dealing_Cancel
        {
            get { return GetText("CheckInPage_Dealing_Cancel", cid); }
        }

        public static string CheckInPage_Dealing_Fail
        {
            get { return GetText("CheckInPage_Dealing_Fail", cid); }
        }

        public static string CheckInPage_Dealing_Success
        {
            get { return GetText("CheckInPage_Dealing_Success", cid); }
        }

        public static string CheckInPage_No
        {
            get { return GetText("CheckInPage_No", cid); }
        }

        public static string CheckInPage_NoItemCheckIn
        {
            get { return GetText("CheckInPage_NoItemCheckIn", cid); }
        }

        /// <summary>
        /// GetText applies no string.Format to the resolved text. Any placeholder the entry
        /// contains therefore reaches the caller unchanged, and the caller must fill it in.
        /// </summary>
        public static string CheckInPage_NoItemCheckIn_CountMessage
        {
            get { return GetText("CheckInPage_NoItemCheckIn_CountMessage", cid); }
        }

        public static string CheckInPage_RetainCheckOut_Fail
        {
            get { return GetText("CheckInPage_RetainCheckOut_Fail", cid); }
        }

        public static string CheckInPage_RetainCheckOut_Success
        {
            get { return GetText("CheckInPage_RetainCheckOut_Success", cid); }
        }

        public static string CheckInPage_Title
        {
            get { return GetText("CheckInPage_Title", cid); }
        }

        /// <summary>
        /// The bare CheckInPage_VersionSection key and the CheckInPage_VersionSection_ keys below
        /// it are distinct entries, each resolved on its own.
        /// </summary>
        public static string CheckInPage_VersionSection
        {
            get { return GetText("CheckInPage_VersionSection", cid); }
        }

        public static string CheckInPage_VersionSection_Description
        {
            get { return GetText("CheckInPage_VersionSection_Description", cid); }
        }

        public static string CheckInPage_VersionSection_MajorVersion
        {
            get { return GetText("CheckInPage_VersionSection_MajorVersion", cid); }
        }

        public static string CheckInPage_VersionSection_MinorVersion
        {
            get { return GetText("CheckInPage_VersionSection_MinorVersion", cid); }
        }

        public static string CheckInPage_VersionSection_OverwriteMinor
        {
            get { return GetText("CheckInPage_VersionSection_OverwriteMinor", cid); }
        }

        public static string CheckInPage_VersionSection_Title
        {
            get { return GetText("CheckInPage_VersionSection_Title", cid); }
        }

        public static string CheckInPage_Yes
        {
            get { return GetText("CheckInPage_Yes", cid); }
        }

        /// <summary>
        /// The Common_ButtonText keys carry no page prefix, so every page that reads one of them
        /// gets the same entry for a given culture.
        /// </summary>
        public static string Common_ButtonText_Cancel
        {
            get { return GetText("Common_ButtonText_Cancel", cid); }
        }

        public static string Common_ButtonText_OK
        {
            get { return GetText("Common_ButtonText_OK", cid); }
        }

        public static string Common_ButtonText_Save
        {
            get { return GetText("Common_ButtonText_Save", cid); }
        }

        public static string Common_ButtonText_SaveNext
        {
            get { return GetText("Common_ButtonText_SaveNext", cid); }
        }

        public static string Common_ButtonText_Skip
        {
            get { return GetText("Common_ButtonText_Skip", cid); }
        }

        /// <summary>
        /// EditOneByOne is both a key in its own right and the prefix of the keys after it. The
        /// bare entry and the prefixed entries are looked up independently.
        /// </summary>
        public static string EditOneByOne
        {
            get { return GetText("EditOneByOne", cid); }
        }

        public static string EditOneByOne_CheckInErrorMessage
        {
            get { return GetText("EditOneByOne_CheckInErrorMessage", cid); }
        }

        public static string EditOneByOne_HaveNOPermission
        {
            get { return GetText("EditOneByOne_HaveNOPermission", cid); }
        }

        public static string EditOneByOne_Next
        {
            get { return GetText("EditOneByOne_Next", cid); }
        }

        public static string EditOneByOne_Prev
        {
            get { return GetText("EditOneByOne_Prev", cid); }
        }

        public static string EditOneByOne_Title
        {
            get { return GetText("EditOneByOne_Title", cid); }
        }

        /// <summary>
        /// The text is resolved when the getter runs. If it is read while building an exception,
        /// the message uses the UI culture of the thread that builds it.
        /// </summary>
        public static string ExceptionMessage_EmptyFileNameException
        {
            get { return GetText("ExceptionMessage_EmptyFileNameException", cid); }
        }

        /// <summary>
        /// The ListEditForm getters begin here. Each one resolves, for example,
        /// "$Resources:ListEditForm_CopyColumnDialog_Title" in the same file and language as every
        /// other property.
        /// </summary>
        public static string ListEditForm_CopyColumnDialog_Title
        {
            get { return GetText("ListEditForm_CopyColumnDialog_Title", cid); }
        }

        public static string ListEditForm_CopyColumn_Content
        {
            get { return GetText("ListEditForm_CopyColumn_Content", cid); }
        }

        public static string ListEditForm_CopyColumn_Title
        {
            get { return GetText("ListEditForm_CopyColumn_Title", cid); }
        }

        public static string ListEditForm_EditColumn_Title
        {
            get { return GetText("ListEditForm_EditColumn_Title", cid); }
        }

        public static string ListEditForm_FieldNameCell_Text
        {
            get { return GetText("ListEditForm_FieldNameCell_Text", cid); }
        }

        public static string ListEditForm_FieldNameTitle_Text
        {
            get { return GetText("ListEditForm_FieldNameTitle_Text", cid); }
        }

        public static string ListEditForm_FieldValueCell_Text
        {
            get { return GetText("ListEditForm_FieldValueCell_Text", cid); }
        }

        public static string ListEditForm_Lock_ToolTip
        {
            get { return GetText("ListEditForm_Lock_ToolTip", cid); }
        }

        public static string ListEditForm_Map_ToolTip
        {
            get { return GetText("ListEditForm_Map_ToolTip", cid); }
        }

        /// <summary>
        /// The first MetaDataEditAscx group runs from here; a second group with the same prefix
        /// appears further down. Both groups read the same resource file.
        /// </summary>
        public static string MetaDataEditAscx_CheckInShowDescription
        {
            get { return GetText("MetaDataEditAscx_CheckInShowDescription", cid); }
        }

        public static string MetaDataEditAscx_ContainsRequireDescription
        {
            get { return GetText("MetaDataEditAscx_ContainsRequireDescription", cid); }
        }

        public static string MetaDataEditAscx_FillInEmptyDescription
        {
            get { return GetText("MetaDataEditAscx_FillInEmptyDescription", cid); }
        }

        public static string MetaDataEditAscx_LICheckInShow
        {
            get { return GetText("MetaDataEditAscx_LICheckInShow", cid); }
        }

        public static string MetaDataEditAscx_LIContainsRequire
        {
            get { return GetText("MetaDataEditAscx_LIContainsRequire", cid); }
        }

        public static string MetaDataEditAscx_LIFillInEmpty
        {
            get { return GetText("MetaDataEditAscx_LIFillInEmpty", cid); }
        }

        public static string MetaDataEditAscx_MetaDataEditChangeFailed
        {
            get { return GetText("MetaDataEditAscx_MetaDataEditChangeFailed", cid); }
        }

        public static string MetaDataEditAscx_MetaDataEditChangeSuccess
        {
            get { return GetText("MetaDataEditAscx_MetaDataEditChangeSuccess", cid); }
        }

        public static string MetaDataEditAscx_MetaDataEditSectionDescription
        {
            get { return GetText("MetaDataEditAscx_MetaDataEditSectionDescription", cid); }
        }

        public static string MetaDataEditAscx_MetaDataEditSectionTitle
        {
            get { return GetText("MetaDataEditAscx_MetaDataEditSectionTitle", cid); }
        }

        /// <summary>
        /// PreviewPage_Title resolves the single key of its own name; no other getter shares that
        /// prefix.
        /// </summary>
        public static string PreviewPage_Title
        {
            get { return GetText("PreviewPage_Title", cid); }
        }

        /// <summary>
        /// The four ProgressPage keys are looked up one per read. A page displaying all four
        /// triggers four lookups in the current culture.
        /// </summary>
        public static string ProgressPage_FormTitle
        {
            get { return GetText("ProgressPage_FormTitle", cid); }
        }

        public static string ProgressPage_PageText
        {
            get { return GetText("ProgressPage_PageText", cid); }
        }

        public static string ProgressPage_PageTitle
        {
            get { return GetText("ProgressPage_PageTitle", cid); }
        }

        public static string ProgressPage_TextContent
        {
            get { return GetText("ProgressPage_TextContent", cid); }
        }

        /// <summary>
        /// The ResultSummaryPage getters start here. Each key literal must match its resource entry
        /// exactly; if the literal is changed without a matching entry, the lookup misses that
        /// entry.
        /// </summary>
        public static string ResultSummaryPage_CheckOutErrorDescription
        {
            get { return GetText("ResultSummaryPage_CheckOutErrorDescription", cid); }
        }

        public static string ResultSummaryPage_ContentTypeErrorDescription
        {
            get { return GetText("ResultSummaryPage_ContentTypeErrorDescription", cid); }
        }

        public static string ResultSummaryPage_DataTimeNow
        {
            get { return GetText("ResultSummaryPage_DataTimeNow", cid); }
        }

        public static string ResultSummaryPage_ErrorDescription
        {
            get { return GetText("ResultSummaryPage_ErrorDescription", cid); }
        }

        public static string ResultSummaryPage_FinishFormTitle
        {
            get { return GetText("ResultSummaryPage_FinishFormTitle", cid); }
        }

        public static string ResultSummaryPage_FinishPageClose
        {
            get { return GetText("ResultSummaryPage_FinishPageClose", cid); }
        }

        public static string ResultSummaryPage_FinishPageTitle
        {
            get { return GetText("ResultSummaryPage_FinishPageTitle", cid); }
        }

        public static string ResultSummaryPage_LabFinished
        {
            get { return GetText("ResultSummaryPage_LabFinished", cid); }
        }

        /// <summary>
        /// The key literal matches the property name character for character, so changing either
        /// the resource entry or the literal alone breaks the match.
        /// </summary>
        public static string ResultSummaryPage_LabWarnning
        {
            get { return GetText("ResultSummaryPage_LabWarnning", cid); }
        }

        public static string ResultSummaryPage_NoDocument
        {
            get { return GetText("ResultSummaryPage_NoDocument", cid); }
        }

        public static string ResultSummaryPage_SuccessDescription
        {
            get { return GetText("ResultSummaryPage_SuccessDescription", cid); }
        }

        public static string ResultSummaryPage_ViewLog
        {
            get { return GetText("ResultSummaryPage_ViewLog", cid); }
        }

        /// <summary>
        /// The SelectActionPage getters share only the key prefix. Under LCID 1033,
        /// SelectActionPage_Title resolves "$Resources:SelectActionPage_Title" with language 1033.
        /// </summary>
        public static string SelectActionPage_Checkin_Description
        {
            get { return GetText("SelectActionPage_Checkin_Description", cid); }
        }

        public static string SelectActionPage_Checkin_Title
        {
            get { return GetText("SelectActionPage_Checkin_Title", cid); }
        }

        public static string SelectActionPage_EditAll_Description
        {
            get { return GetText("SelectActionPage_EditAll_Description", cid); }
        }

        public static string SelectActionPage_EditAll_Title
        {
            get { return GetText("SelectActionPage_EditAll_Title", cid); }
        }

        public static string SelectActionPage_EditOneByOne_Description
        {
            get { return GetText("SelectActionPage_EditOneByOne_Description", cid); }
        }

        public static string SelectActionPage_EditOneByOne_Title
        {
            get { return GetText("SelectActionPage_EditOneByOne_Title", cid); }
        }

        public static string SelectActionPage_Title
        {
            get { return GetText("SelectActionPage_Title", cid); }
        }

        /// <summary>
        /// The SelectColumnPage group begins here and runs through SelectColumnPage_Title. These
        /// are independent reads with no caching between them.
        /// </summary>
        public static string SelectColumnPage_CopyColumn_Title
        {
            get { return GetText("SelectColumnPage_CopyColumn_Title", cid); }
        }

        public static string SelectColumnPage_Desc
        {
            get { return GetText("SelectColumnPage_Desc", cid); }
        }

        public static string SelectColumnPage_NoFieldMessage
        {
            get { return GetText("SelectColumnPage_NoFieldMessage", cid); }
        }

        public static string SelectColumnPage_SelectAField
        {
            get { return GetText("SelectColumnPage_SelectAField", cid); }
        }

        public static string SelectColumnPage_SelectColumn_Title
        {
            get { return GetText("SelectColumnPage_SelectColumn_Title", cid); }
        }

        public static string SelectColumnPage_SelectColumn_Waring
        {
            get { return GetText("SelectColumnPage_SelectColumn_Waring", cid); }
        }

        public static string SelectColumnPage_Title
        {
            get { return GetText("SelectColumnPage_Title", cid); }
        }

        /// <summary>
        /// The SelectDocumentPage getters run from here to SelectDocumentPage_Type. One more key
        /// with this prefix, SelectDocumentPage_ChooseNextActionText, comes later in the class.
        /// </summary>
        public static string SelectDocumentPage_CheckOutConfirmMessage
        {
            get { return GetText("SelectDocumentPage_CheckOutConfirmMessage", cid); }
        }

        public static string SelectDocumentPage_ConfirmText
        {
            get { return GetText("SelectDocumentPage_ConfirmText", cid); }
        }

        public static string SelectDocumentPage_ContentType
        {
            get { return GetText("SelectDocumentPage_ContentType", cid); }
        }

        public static string SelectDocumentPage_EditType
        {
            get { return GetText("SelectDocumentPage_EditType", cid); }
        }

        public static string SelectDocumentPage_InBulk
        {
            get { return GetText("SelectDocumentPage_InBulk", cid); }
        }

        public static string SelectDocumentPage_Name
        {
            get { return GetText("SelectDocumentPage_Name", cid); }
        }

        public static string SelectDocumentPage_NotSelectDocument
        {
            get { return GetText("SelectDocumentPage_NotSelectDocument", cid); }
        }

        public static string SelectDocumentPage_OnebyOne
        {
            get { return GetText("SelectDocumentPage_OnebyOne", cid); }
        }

        public static string SelectDocumentPage_SelectDescription
        {
            get { return GetText("SelectDocumentPage_SelectDescription", cid); }
        }

        public static string SelectDocumentPage_Size
        {
            get { return GetText("SelectDocumentPage_Size", cid); }
        }

        public static string SelectDocumentPage_Title
        {
            get { return GetText("SelectDocumentPage_Title", cid); }
        }

        public static string SelectDocumentPage_Type
        {
            get { return GetText("SelectDocumentPage_Type", cid); }
        }

        /// <summary>
        /// The TagsAndNotes keys are resolved like the rest; GetText treats no prefix specially.
        /// </summary>
        public static string TagsAndNotes_AppendTitle
        {
            get { return GetText("TagsAndNotes_AppendTitle", cid); }
        }

        public static string TagsAndNotes_NoteResult
        {
            get { return GetText("TagsAndNotes_NoteResult", cid); }
        }

        public static string TagsAndNotes_PageFormTitle
        {
            get { return GetText("TagsAndNotes_PageFormTitle", cid); }
        }

        public static string TagsAndNotes_TagResult
        {
            get { return GetText("TagsAndNotes_TagResult", cid); }
        }

        public static string TagsAndNotes_WorkingText
        {
            get { return GetText("TagsAndNotes_WorkingText", cid); }
        }

        /// <summary>
        /// UploadEx_Next is the only key here with the UploadEx prefix, and it resolves through the
        /// same GetText path.
        /// </summary>
        public static string UploadEx_Next
        {
            get { return GetText("UploadEx_Next", cid); }
        }

        /// <summary>
        /// The ViewLogPage getters start here and continue through ViewLogPage_TimeTitle. Each read
        /// makes a separate call into SharePoint localization.
        /// </summary>
        public static string ViewLogPage_Back
        {
            get { return GetText("ViewLogPage_Back", cid); }
        }

        public static string ViewLogPage_ErrorContent
        {
            get { return GetText("ViewLogPage_ErrorContent", cid); }
        }

        public static string ViewLogPage_ErrorType
        {
            get { return GetText("ViewLogPage_ErrorType", cid); }
        }

        public static string ViewLogPage_First
        {
            get { return GetText("ViewLogPage_First", cid); }
        }

        public static string ViewLogPage_FormTitle
        {
            get { return GetText("ViewLogPage_FormTitle", cid); }
        }

        public static string ViewLogPage_ItemID
        {
            get { return GetText("ViewLogPage_ItemID", cid); }
        }

        public static string ViewLogPage_ItemName
        {
            get { return GetText("ViewLogPage_ItemName", cid); }
        }

        public static string ViewLogPage_Last
        {
            get { return GetText("ViewLogPage_Last", cid); }
        }

        public static string ViewLogPage_Next
        {
            get { return GetText("ViewLogPage_Next", cid); }
        }

        public static string ViewLogPage_PageTitle
        {
            get { return GetText("ViewLogPage_PageTitle", cid); }
        }

        public static string ViewLogPage_Previous
        {
            get { return GetText("ViewLogPage_Previous", cid); }
        }

        public static string ViewLogPage_TimeTitle
        {
            get { return GetText("ViewLogPage_TimeTitle", cid); }
        }

        /// <summary>
        /// The getters from here on use the same pattern, and their key literals are not in
        /// alphabetical order. Lookup depends only on each literal, never on where the property
        /// sits in the class.
        /// </summary>
        public static string SelectDocumentPage_ChooseNextActionText
        {
            get { return GetText("SelectDocumentPage_ChooseNextActionText", cid); }
        }

        public static string SelectActionPage_CloseButton_Text
        {
            get { return GetText("SelectActionPage_CloseButton_Text", cid); }
        }

        public static string ListEditForm_PreventSysEdit
        {
            get { return GetText("ListEditForm_PreventSysEdit", cid); }
        }

        public static string BulkCheckIn_NoneCheckedOutMsg
        {
            get { return GetText("BulkCheckIn_NoneCheckedOutMsg", cid); }
        }

        public static string CheckSelectAllDescription
        {
            get { return GetText("CheckSelectAllDescription", cid); }
        }

        public static string CheckSelectAllTitle
        {
            get { return GetText("CheckSelectAllTitle", cid); }
        }

        public static string ListEditForm_PreventTooltip
        {
            get { return GetText("ListEditForm_PreventTooltip", cid); }
        }

        /// <summary>
        /// The key is the two-letter word "of", used verbatim as both the property name and the
        /// literal. This compiles because "of" is not a reserved word in C#.
        /// </summary>
        public static string of
        {
            get { return GetText("of", cid); }
        }


        /// <summary>
        /// ListSetting_DocumentLibrarySettings and ListSetting_NormalListSettings resolve separate
        /// entries. The class has no logic that picks one of them over the other.
        /// </summary>
        public static string ListSetting_DocumentLibrarySettings
        {
            get { return GetText("ListSetting_DocumentLibrarySettings", cid); }
        }

        public static string ListSetting_NormalListSettings
        {
            get { return GetText("ListSetting_NormalListSettings", cid); }
        }
        /// <summary>
        /// The AutoComplete keys resolve to "$Resources:AutoComplete_PageDescription" and
        /// "$Resources:AutoComplete_PageTitleInTitleArea" in the default file.
        /// </summary>
        public static string AutoComplete_PageDescription
        {
            get { return GetText("AutoComplete_PageDescription", cid); }
        }

        public static string AutoComplete_PageTitleInTitleArea
        {
            get { return GetText("AutoComplete_PageTitleInTitleArea", cid); }
        }

        public static string BatchEdit_PageDescription
        {
            get { return GetText("BatchEdit_PageDescription", cid); }
        }

        public static string BatchEdit_PageTitleInTitleArea
        {
            get { return GetText("BatchEdit_PageTitleInTitleArea", cid); }
        }

        /// <summary>
        /// Like every getter, this one only returns localized text; nothing in the class performs a
        /// check of its own.
        /// </summary>
        public static string InvalidLicenseMessage
        {
            get { return GetText("InvalidLicenseMessage", cid); }
        }

        /// <summary>
        /// The second MetaDataEditAscx group starts here. Its keys are distinct from the earlier
        /// group's, even though the two groups share a prefix.
        /// </summary>
        public static string MetaDataEditAscx_AllowEveryOne
        {
            get { return GetText("MetaDataEditAscx_AllowEveryOne", cid); }
        }

        public static string MetaDataEditAscx_BlockSpecifiedUsers
        {
            get { return GetText("MetaDataEditAscx_BlockSpecifiedUsers", cid); }
        }

        public static string MetaDataEditAscx_EnableDescription
        {
            get { return GetText("MetaDataEditAscx_EnableDescription", cid); }
        }

        public static string MetaDataEditAscx_EnableRadioDescription
        {
            get { return GetText("MetaDataEditAscx_EnableRadioDescription", cid); }
        }

        public static string MetaDataEditAscx_EnableTitle
        {
            get { return GetText("MetaDataEditAscx_EnableTitle", cid); }
        }

        public static string MetaDataEditAscx_SelectUserDescription
        {
            get { return GetText("MetaDataEditAscx_SelectUserDescription", cid); }
        }

        public static string MetaDataEditAscx_SpecifiedUsers
        {
            get { return GetText("MetaDataEditAscx_SpecifiedUsers", cid); }
        }

        public static string MetaDataEditAscx_PreserveEnableDescription
        {
            get { return GetText("MetaDataEditAscx_PreserveEnableDescription", cid); }
        }

        public static string MetaDataEditAscx_PreserveEnableRadioDescription
        {
            get { return GetText("MetaDataEditAscx_PreserveEnableRadioDescription", cid); }
        }

        public static string MetaDataEditAscx_PreserveEnableTitle
        {
            get { return GetText("MetaDataEditAscx_PreserveEnableTitle", cid); }
        }

        /// <summary>
        /// SiteSettings and Settings are separate single-word keys with no page prefix, each
        /// resolved on its own read.
        /// </summary>
        public static string SiteSettings
        {
            get { return GetText("SiteSettings", cid); }
        }

        public static string Settings
        {
            get { return GetText("Settings", cid); }
        }

        /// <summary>
        /// FillOptionAllTitle and FillOptionEmptyOnlyTitle are two independent lookups. Reading one
        /// has no effect on the other.
        /// </summary>
        public static string FillOptionAllTitle
        {
            get { return GetText("FillOptionAllTitle", cid); }
        }

        public static string FillOptionEmptyOnlyTitle
        {
            get { return GetText("FillOptionEmptyOnlyTitle", cid); }
        }

        /// <summary>
        /// The upload and file error texts start here. Each one is resolved in the UI culture of
        /// whichever thread reads it.
        /// </summary>
        public static string UploadError
        {
            get { return GetText("UploadError", cid); }
        }

        public static string FileReadError
        {
            get { return GetText("FileReadError", cid); }
        }

        public static string FileCheckoutError
        {
            get { return GetText("FileCheckoutError", cid); }
        }

        /// <summary>
        /// DragFiles, BrowseFiles and DropHere are resolved one call each, with nothing cached
        /// between calls.
        /// </summary>
        public static string DragFiles
        {
            get { return GetText("DragFiles", cid); }
        }

        public static string BrowseFiles
        {
            get { return GetText("BrowseFiles", cid); }
        }

        public static string DropHere
        {
            get { return GetText("DropHere", cid); }
        }

        public static string TotalUploadSize
        {
            get { return GetText("TotalUploadSize", cid); }
        }

        public static string UploadProgress
        {
            get { return GetText("UploadProgress", cid); }
        }
        /// <summary>
        /// The last getter follows the same path: the key "Failed" becomes "$Resources:Failed",
        /// which is resolved in fileName for the current LCID.
        /// </summary>
        public static string Failed
        {
            get { return GetText("Failed", cid); }
        }
    }
}
