using Microsoft.SharePoint;
using System;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    #region EnhancedRichTextFieldSyncer    
    /// <summary>
    /// FieldSyncer for enhanced rich text field
    /// </summary>
    public class EnhancedRichTextFieldSyncer : NoteFieldSyncer
    { 

        public EnhancedRichTextFieldSyncer()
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
        public EnhancedRichTextFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }

        /// <summary>
        /// Sync field data
        /// </summary>
        public override void Sync()
        {            
            // Stricter than RichTextFieldSyncer: only an enhanced rich text target is written.
            // Plain and classic rich text targets keep their current value.
            if (TargetField.Type == SPFieldType.Note)
            {
                SPFieldMultiLineText field = TargetField as SPFieldMultiLineText;
                Model.MultipleLineTextType filedType = GetMultipleLineTextFieldType(field);
                //enhanced rich text only
                if (filedType == Model.MultipleLineTextType.EnhancedRichText)
                {
                    // Copies the raw value with its markup included.
                    TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
                }
            }
        }        
    }
    #endregion
}
