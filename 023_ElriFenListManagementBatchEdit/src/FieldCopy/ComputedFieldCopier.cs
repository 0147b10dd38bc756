using System;
using Microsoft.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// Implements field copier for computed fields which do not include lookuped fields.
    /// </summary>
    public class ComputedFieldCopier : FieldCopier
    {
        #region "Constructors"
        /// <summary>
        /// Initializes a new instance of the ComputedFieldCopier class.
        /// </summary>
        public ComputedFieldCopier()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ComputedFieldCopier class.
        /// </summary>
        /// <param name="listItem">List Item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public ComputedFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        /// <summary>
        /// Initializes a new instance of the ComputedFieldCopier class.
        /// </summary>
        /// <param name="sourceListItem">Source List item where field is copied within list.</param>
        /// <param name="targetListItem">Target List item where field is copied within list.</param>
        /// <param name="sourceField">Source field (to be copied from).</param>
        /// <param name="targetField">Target (destination) field.</param>
        public ComputedFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }
        #endregion

        /// <summary>
        /// Make copy of field based on configured source and target fields.
        /// </summary>
        public override void Copy()
        {
            // is content type column
            if (this.SourceField.Id == SPBuiltInFieldId.ContentType)
            {
                // has the same target column
                if (this.TargetField.Id == SPBuiltInFieldId.ContentType)
                {
                    // has the content type with the same parent
                    SPContentTypeId targetContentTypeId = this.GetTargetContentTypeId(this.TargetListItem.ParentList, this.SourceListItem.ContentTypeId);
                    // Empty means no content type in the target list shares the source's parent;
                    // the target item's content type is then left as it is.
                    if (targetContentTypeId != SPContentTypeId.Empty)
                    {
                        // assign target content type
                        this.TargetListItem["ContentTypeId"] = targetContentTypeId;
                    }
                }
                else if (this.TargetField.Type == SPFieldType.Note ||
                    this.TargetField.Type == SPFieldType.Text ||
                    this.TargetField.TypeAsString == DiscussionColumnFullName)
                {
                    // Display text is written rather than the content type id, so text targets get
                    // a readable name.
                    this.TargetListItem[this.TargetField.InternalName] = this.SourceField.GetFieldValueAsText(this.SourceListItem[this.SourceField.InternalName]);
                }
            }
        }

        /// <summary>
        /// Finds the content type of the target list that has the same parent as the source content type.
        /// </summary>
        /// <param name="targetList">List whose content types are searched.</param>
        /// <param name="sourceContentTypeId">Content type id of the source item.</param>
        /// <returns>The matching content type id, or SPContentTypeId.Empty.</returns>
        private SPContentTypeId GetTargetContentTypeId(SPList targetList, SPContentTypeId sourceContentTypeId)
        {
            SPContentTypeId result = SPContentTypeId.Empty;
            // The first match in the list's content type order wins if several share the same
            // parent.
            foreach (SPContentType contentType in targetList.ContentTypes)
            {
                // Matching on the parent id lets list-level copies of the same site content type
                // in different lists match each other.
                if (contentType.Id.Parent == sourceContentTypeId.Parent)
                {
                    result = contentType.Id;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Can copy.
        /// </summary>
        /// <param name="sourceField">Source field where copying from.</param>
        /// <param name="targetField">Target field where copying to.</param>
        /// <returns>True or False indicator.</returns>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            var result = false;

            // Can copy from Computed Field
            if (sourceField.Type == SPFieldType.Computed)
            {
                // CanCopy accepts Choice, MultiChoice and File targets, but Copy writes only for
                // content type, text-like and discussion targets; others leave the item unchanged.
                switch (targetField.Type)
                {
                    case SPFieldType.Integer:
                    case SPFieldType.DateTime:
                    case SPFieldType.Counter:
                        break;

                    case SPFieldType.Choice:
                        result = (targetField as SPFieldChoice).FillInChoice;
                        break;

                    case SPFieldType.MultiChoice:
                        result = (targetField as SPFieldMultiChoice).FillInChoice;

                        break;

                    case SPFieldType.Text:
                    case SPFieldType.Note:
                    case SPFieldType.File:
                        result = true;
                        break;

                    case SPFieldType.Invalid:
                        result = targetField.TypeAsString == DiscussionColumnFullName;
                        break;
                    default:
                        break;
                }
            }

            return result;
        }
    }
}
