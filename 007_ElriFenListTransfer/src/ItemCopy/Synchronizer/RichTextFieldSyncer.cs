using Microsoft.SharePoint;
using System;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    #region RichTextFieldSyncer    
    /// <summary>
    /// FieldSyncer for rich text field
    /// </summary>
    public class RichTextFieldSyncer : NoteFieldSyncer
    {
        public RichTextFieldSyncer()
            : base()
        {
        }

        /// <summary>
        /// Initializes a FieldSyncer instance
        /// </summary>
        /// <param name="sourceItem">Source item</param>
        /// <param name="sourceField">Source field</param>
        /// <param name="targetItem">Target item</param>
        /// <param name="targetField">Target field</param>
        public RichTextFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }

        /// <summary>
        /// Sync field data
        /// </summary>
        public override void Sync()
        {            
            // Non-Note targets and plain-text Note targets are skipped, so markup is only written
            // into rich or enhanced rich text columns.
            if (TargetField.Type == SPFieldType.Note)
            {
                // The as-cast gives null if the Note field is not an SPFieldMultiLineText, and
                // GetMultipleLineTextFieldType receives that value as it is.
                SPFieldMultiLineText field = TargetField as SPFieldMultiLineText;
                Model.MultipleLineTextType filedType = GetMultipleLineTextFieldType(field);

                //rich text or enhanced rich text
                if (filedType== Model.MultipleLineTextType.RichText|| filedType == Model.MultipleLineTextType.EnhancedRichText)
                {
                    // The raw value is copied with its markup intact.
                    TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];                    
                }
            }            
        }
        
    }
    #endregion
}
