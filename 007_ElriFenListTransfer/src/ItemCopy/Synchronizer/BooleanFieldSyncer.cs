using Microsoft.SharePoint;
using System;


namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{  
    #region BooleanFieldSyncer
    /// <summary>
    /// FieldSyncer for boolean field
    /// </summary>
    public class BooleanFieldSyncer : FieldSyncer
    {
        /// <summary>
        /// Initializes a BooleanFieldSyncer instance
        /// </summary>
        public BooleanFieldSyncer()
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
        public BooleanFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }       

        /// <summary>
        /// Sync field data
        /// </summary>
        public override void Sync()
        {            
            // Only Boolean, Text and Note targets are written. Other target types leave the target
            // item unchanged.
            switch(TargetField.Type)
            {
                case SPFieldType.Boolean:
                    // Same column type, so the raw value is copied as it is, including null.
                    TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
                    break;
                case SPFieldType.Text:  //single line text
                case SPFieldType.Note:  //multiple lines text
                    // Text targets receive the field's display text rather than the raw boolean
                    // value.
                    string booleanTextValue = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
                    TargetItem[TargetField.InternalName] = booleanTextValue;
                    break;
            }                      
        }        
    }
    #endregion
}
