/*
 * Exposes the localized strings of a second resource file as static read-only properties. Every
 * getter passes a fixed key to GetText along with the current UI culture's LCID. GetText formats
 * the key into a $Resources expression and asks SPUtility.GetLocalizedString to resolve it against
 * the file named by fileName. Nothing is cached, so each read performs a new lookup that reflects
 * the culture in effect at that moment. The code matches the first resource class except for
 * fileName and the key set, so a key is found only through the class whose file it is looked up
 * in.
 */
using System;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using System.Globalization;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListManagement.BatchEdit.Resource
{
	/// <summary>
	/// Holds no instance members; every property is static and is read through the type name, with
	/// no setup call needed first.
	/// </summary>
	public class PRIBENIX_ElriFen_ListManagement_BatchEdit_Common
	{
		/// <summary>
		/// Wraps a key as a SharePoint resource expression: the key FeatureTitle becomes
		/// "$Resources:FeatureTitle", and {0} is the only slot that String.Format fills.
		/// </summary>
		private static readonly string ResourceFormat = "$Resources:{0}";
        /// <summary>
        /// This is the base name of the resource file that GetLocalizedString searches. Changing it
        /// redirects every property in this class to a different file at once.
        /// </summary>
        private static string fileName = "PRIBENIX_ElriFen_ListManagement_BatchEdit_Common";

		/// <summary>
		/// The LCID is cast to uint because GetLocalizedString takes an unsigned language id.
		/// Culture LCIDs are positive, so fr-FR's 1036, for example, passes through unchanged.
		/// </summary>
		private static uint cid
		{
			get
			{
				return (uint)CultureInfo.CurrentUICulture.LCID;
			}
		}

		/// <summary>
		/// The cid parameter hides the property of the same name. Each getter passes the property's
		/// value in, so the language is fixed at the moment that getter runs.
		/// </summary>
		private static string GetText(string resourceKey, uint cid)
		{
            return SPUtility.GetLocalizedString(String.Format(ResourceFormat, resourceKey), fileName, cid);
		}

		/// <summary>
		/// Each getter's string literal is the lookup key; the property name plays no part in it.
		/// Renaming a property is harmless, but editing the literal changes which resource entry is
		/// read.
		/// </summary>
		public static string AutoCompleteCustomActionTitle
		{
			get 
			{
				return GetText("AutoCompleteCustomActionTitle", cid);
			}
		}
		/// <summary>
		/// The BatchEdit_ keys come in Title and Description pairs. Each half of a pair is a
		/// separate lookup, so reading both costs two calls to GetLocalizedString.
		/// </summary>
		public static string BatchEdit_ActionsGroupDescription
		{
			get 
			{
				return GetText("BatchEdit_ActionsGroupDescription", cid);
			}
		}
		public static string BatchEdit_ActionsGroupTitle
		{
			get 
			{
				return GetText("BatchEdit_ActionsGroupTitle", cid);
			}
		}
		public static string BatchEdit_ActionsPreviewDescription
		{
			get 
			{
				return GetText("BatchEdit_ActionsPreviewDescription", cid);
			}
		}
		public static string BatchEdit_ActionsPreviewTitle
		{
			get 
			{
				return GetText("BatchEdit_ActionsPreviewTitle", cid);
			}
		}
		/// <summary>
		/// This key is spelled with "Changesp". The literal is passed verbatim, so it must stay
		/// exactly as the entry is named in the resource file for the lookup to match.
		/// </summary>
		public static string BatchEdit_ActionsSkipChangespDescription
		{
			get 
			{
				return GetText("BatchEdit_ActionsSkipChangespDescription", cid);
			}
		}
		public static string BatchEdit_ActionsSkipChangespTitle
		{
			get 
			{
				return GetText("BatchEdit_ActionsSkipChangespTitle", cid);
			}
		}
		public static string BatchEdit_CommitCancelChangesDescription
		{
			get 
			{
				return GetText("BatchEdit_CommitCancelChangesDescription", cid);
			}
		}
		public static string BatchEdit_CommitCancelChangesTitle
		{
			get 
			{
				return GetText("BatchEdit_CommitCancelChangesTitle", cid);
			}
		}
		public static string BatchEdit_CommitGroupDescription
		{
			get 
			{
				return GetText("BatchEdit_CommitGroupDescription", cid);
			}
		}
		public static string BatchEdit_CommitGroupTitle
		{
			get 
			{
				return GetText("BatchEdit_CommitGroupTitle", cid);
			}
		}
		public static string BatchEdit_CommitSaveChangesDescription
		{
			get 
			{
				return GetText("BatchEdit_CommitSaveChangesDescription", cid);
			}
		}
		public static string BatchEdit_CommitSaveChangesTitle
		{
			get 
			{
				return GetText("BatchEdit_CommitSaveChangesTitle", cid);
			}
		}
		public static string BatchEdit_TabTitle
		{
			get 
			{
				return GetText("BatchEdit_TabTitle", cid);
			}
		}
		public static string BatchEdit_TagsAndNotesDescription
		{
			get 
			{
				return GetText("BatchEdit_TagsAndNotesDescription", cid);
			}
		}
		public static string BulkPropertiesEditorCustomActionTitle
		{
			get 
			{
				return GetText("BulkPropertiesEditorCustomActionTitle", cid);
			}
		}
		/// <summary>
		/// GetText adds no prefix and changes no casing, so the lowercase cui_ prefix reaches the
		/// lookup exactly as written here.
		/// </summary>
		public static string cui_ButApproveReject
		{
			get 
			{
				return GetText("cui_ButApproveReject", cid);
			}
		}
		public static string FeatureDescription
		{
			get 
			{
				return GetText("FeatureDescription", cid);
			}
		}
		public static string FeatureTitle
		{
			get 
			{
				return GetText("FeatureTitle", cid);
			}
		}
		/// <summary>
		/// ListRibbonGroup and RibbonGroup keys are distinct entries even where their suffixes
		/// match; each property reads only its own key.
		/// </summary>
		public static string ListRibbonGroupMetadataDescription
		{
			get 
			{
				return GetText("ListRibbonGroupMetadataDescription", cid);
			}
		}
		public static string ListRibbonGroupMetadataEditAllDescription
		{
			get 
			{
				return GetText("ListRibbonGroupMetadataEditAllDescription", cid);
			}
		}
		public static string ListRibbonGroupMetadataEditAllTipDescription
		{
			get 
			{
				return GetText("ListRibbonGroupMetadataEditAllTipDescription", cid);
			}
		}
		public static string ListRibbonGroupMetadataSplitButtonEditOnebyOneDescription
		{
			get 
			{
				return GetText("ListRibbonGroupMetadataSplitButtonEditOnebyOneDescription", cid);
			}
		}
		public static string ListRibbonGroupMetadataSplitButtonEditOnebyOneTipDescription
		{
			get 
			{
				return GetText("ListRibbonGroupMetadataSplitButtonEditOnebyOneTipDescription", cid);
			}
		}
		/// <summary>
		/// This literal carries the spelling "Descripttion". The same spelling appears again in the
		/// RibbonGroup counterpart further down, and both must match their entries.
		/// </summary>
		public static string ListRibbonGroupMetadataSplitButtonMetadataDescripttion
		{
			get 
			{
				return GetText("ListRibbonGroupMetadataSplitButtonMetadataDescripttion", cid);
			}
		}
		public static string ListRibbonGroupMetadataSplitButtonTipDescription
		{
			get 
			{
				return GetText("ListRibbonGroupMetadataSplitButtonTipDescription", cid);
			}
		}
		/// <summary>
		/// "Bukl" here and "Bulk" in the following keys are different literals, so they resolve to
		/// different entries.
		/// </summary>
		public static string RibbonBuklCheckTipDescription
		{
			get 
			{
				return GetText("RibbonBuklCheckTipDescription", cid);
			}
		}
		public static string RibbonBulkCheckInDescription
		{
			get 
			{
				return GetText("RibbonBulkCheckInDescription", cid);
			}
		}
		public static string RibbonBulkCheckInText
		{
			get 
			{
				return GetText("RibbonBulkCheckInText", cid);
			}
		}
		public static string RibbonBulkCheckInTip
		{
			get 
			{
				return GetText("RibbonBulkCheckInTip", cid);
			}
		}
		public static string RibbonGroupMetadataApprovalRejectDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataApprovalRejectDescription", cid);
			}
		}
		public static string RibbonGroupMetadataApprovalRejectText
		{
			get 
			{
				return GetText("RibbonGroupMetadataApprovalRejectText", cid);
			}
		}
		public static string RibbonGroupMetadataApprovalRejectTip
		{
			get 
			{
				return GetText("RibbonGroupMetadataApprovalRejectTip", cid);
			}
		}
		public static string RibbonGroupMetadataApprovalRejectTipDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataApprovalRejectTipDescription", cid);
			}
		}
		/// <summary>
		/// The batch approval keys sit beside the single-item approval keys above. In code, the
		/// only difference between them is the literal passed to GetText.
		/// </summary>
		public static string RibbonGroupMetadataBatchApprovalRejectText
		{
			get 
			{
				return GetText("RibbonGroupMetadataBatchApprovalRejectText", cid);
			}
		}
		public static string RibbonGroupMetadataBatchApprovalRejectTip
		{
			get 
			{
				return GetText("RibbonGroupMetadataBatchApprovalRejectTip", cid);
			}
		}
		public static string RibbonGroupMetadataBatchApprovalRejectTipDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataBatchApprovalRejectTipDescription", cid);
			}
		}
		public static string RibbonGroupMetadataDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataDescription", cid);
			}
		}
		public static string RibbonGroupMetadataEditAllDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataEditAllDescription", cid);
			}
		}
		public static string RibbonGroupMetadataEditAllText
		{
			get 
			{
				return GetText("RibbonGroupMetadataEditAllText", cid);
			}
		}
		public static string RibbonGroupMetadataEditAllTip
		{
			get 
			{
				return GetText("RibbonGroupMetadataEditAllTip", cid);
			}
		}
		public static string RibbonGroupMetadataEditAllTipDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataEditAllTipDescription", cid);
			}
		}
		/// <summary>
		/// The Text, Tip and TipDescription variants of one ribbon command are three separate keys,
		/// and each is resolved on its own read.
		/// </summary>
		public static string RibbonGroupMetadataImportZipArchiveDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataImportZipArchiveDescription", cid);
			}
		}
		public static string RibbonGroupMetadataImportZipArchiveText
		{
			get 
			{
				return GetText("RibbonGroupMetadataImportZipArchiveText", cid);
			}
		}
		public static string RibbonGroupMetadataImportZipArchiveTip
		{
			get 
			{
				return GetText("RibbonGroupMetadataImportZipArchiveTip", cid);
			}
		}
		public static string RibbonGroupMetadataImportZipArchiveTipDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataImportZipArchiveTipDescription", cid);
			}
		}
		public static string RibbonGroupMetadataMassEditDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataMassEditDescription", cid);
			}
		}
		public static string RibbonGroupMetadataMassEditTitle
		{
			get 
			{
				return GetText("RibbonGroupMetadataMassEditTitle", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonEditOnebyOneDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonEditOnebyOneDescription", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonEditOnebyOneText
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonEditOnebyOneText", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonEditOnebyOneTip
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonEditOnebyOneTip", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonEditOnebyOneTipDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonEditOnebyOneTipDescription", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonMetadataDescripttion
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonMetadataDescripttion", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonMetadataText
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonMetadataText", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonMetadataTipTitle
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonMetadataTipTitle", cid);
			}
		}
		/// <summary>
		/// The RibbonGroupMetadataSplitButton keys come in Text, TipTitle and TipDescription forms,
		/// and each is fetched independently of the others.
		/// </summary>
		public static string RibbonGroupMetadataSplitButtonText
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonText", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonTipDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonTipDescription", cid);
			}
		}
		public static string RibbonGroupMetadataSplitButtonTipTitle
		{
			get 
			{
				return GetText("RibbonGroupMetadataSplitButtonTipTitle", cid);
			}
		}
		public static string RibbonGroupMetadataTitle
		{
			get 
			{
				return GetText("RibbonGroupMetadataTitle", cid);
			}
		}
		public static string RibbonGroupMetadataUploadAndEditDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataUploadAndEditDescription", cid);
			}
		}
		public static string RibbonGroupMetadataUploadAndEditText
		{
			get 
			{
				return GetText("RibbonGroupMetadataUploadAndEditText", cid);
			}
		}
		public static string RibbonGroupMetadataUploadAndEditTip
		{
			get 
			{
				return GetText("RibbonGroupMetadataUploadAndEditTip", cid);
			}
		}
		public static string RibbonGroupMetadataUploadAndEditTipDescription
		{
			get 
			{
				return GetText("RibbonGroupMetadataUploadAndEditTipDescription", cid);
			}
		}
		/// <summary>
		/// Ribbon_ keys use an underscore separator while RibbonGroup keys do not. The separator is
		/// part of the literal, so it has to match the entry name as well.
		/// </summary>
		public static string Ribbon_ILikeIt
		{
			get 
			{
				return GetText("Ribbon_ILikeIt", cid);
			}
		}
		public static string Ribbon_Organize_GroupDescription
		{
			get 
			{
				return GetText("Ribbon_Organize_GroupDescription", cid);
			}
		}
		public static string Ribbon_Organize_GroupTitle
		{
			get 
			{
				return GetText("Ribbon_Organize_GroupTitle", cid);
			}
		}
		public static string Ribbon_TagsAndNotes
		{
			get 
			{
				return GetText("Ribbon_TagsAndNotes", cid);
			}
		}
		public static string Ribbon_TagsAndNotesDescription
		{
			get 
			{
				return GetText("Ribbon_TagsAndNotesDescription", cid);
			}
		}
		public static string Ribbon_TagsAndNotesGroup
		{
			get 
			{
				return GetText("Ribbon_TagsAndNotesGroup", cid);
			}
		}
		public static string Ribbon_TagsAndNotes_GroupDescription
		{
			get 
			{
				return GetText("Ribbon_TagsAndNotes_GroupDescription", cid);
			}
		}
		public static string Ribbon_TagsAndNotes_GroupTitle
		{
			get 
			{
				return GetText("Ribbon_TagsAndNotes_GroupTitle", cid);
			}
		}
		/// <summary>
		/// Like cui_ButApproveReject, this key keeps its lowercase prefix; the two are separate
		/// entries with separate results.
		/// </summary>
		public static string cui_STT_ButItemApproveReject
		{
			get 
			{
				return GetText("cui_STT_ButItemApproveReject", cid);
			}
		}
		/// <summary>
		/// The getters do no formatting of the returned text. If an entry contains placeholders,
		/// the caller has to fill them.
		/// </summary>
		public static string ChangeContentTypeTip
		{
			get 
			{
				return GetText("ChangeContentTypeTip", cid);
			}
		}
		public static string InheritingSettings
		{
			get 
			{
				return GetText("InheritingSettings", cid);
			}
		}
		public static string StopInheritSettings
		{
			get 
			{
				return GetText("StopInheritSettings", cid);
			}
		}
        /// <summary>
        /// The keys from here on extend the earlier BatchEdit_ and BulkPropertiesEditor sets and
        /// follow the same single-lookup pattern.
        /// </summary>
        public static string BatchEdit_ActionsPreviousChangespDescription
        {
            get
            {
                return GetText("BatchEdit_ActionsPreviousChangespDescription", cid);
            }
        }
        public static string BatchEdit_ActionsPreviousChangespTitle
        {
            get
            {
                return GetText("BatchEdit_ActionsPreviousChangespTitle", cid);
            }
        }
        public static string BatchEdit_CommitSaveNextDescription
        {
            get
            {
                return GetText("BatchEdit_CommitSaveNextDescription", cid);
            }
        }
        public static string BatchEdit_CommitSaveNextTitle
        {
            get
            {
                return GetText("BatchEdit_CommitSaveNextTitle", cid);
            }
        }
        public static string BulkPropertiesEditorCustomActionListTitle
        {
            get
            {
                return GetText("BulkPropertiesEditorCustomActionListTitle", cid);
            }
        }
        /// <summary>
        /// The value is returned exactly as the resource holds it, with no HTML encoding in this
        /// code, so any markup in the entry reaches the caller unchanged.
        /// </summary>
        public static string RoutingFileWarningHtml_Batch
        {
            get
            {
                return GetText("RoutingFileWarningHtml_Batch", cid);
            }
        }
        /// <summary>
        /// The Batch and Single variants are separate keys; which one to read is decided by the
        /// caller.
        /// </summary>
        public static string RoutingFileWarningHtml_Single
        {
            get
            {
                return GetText("RoutingFileWarningHtml_Single", cid);
            }
        }
        public static string RoutingFileWarningResource
        {
            get
            {
                return GetText("RoutingFileWarningResource", cid);
            }
        }
        /// <summary>
        /// Every property shares fileName and the same GetText path. Whatever the lookup yields for
        /// a given file and culture therefore applies to all of them together.
        /// </summary>
        public static string RoutingFileItemNotExist
        {
            get
            {
                return GetText("RoutingFileItemNotExist", cid);
            }
        }
	}
}
