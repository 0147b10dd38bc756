using Microsoft.SharePoint;
using System;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{    
    /// <summary>
    /// FieldSyncer for choice field
    /// </summary>
    public class ChoiceFieldSyncer:FieldSyncer
    {
        /// <summary>
        /// Initializes a FieldSyncer instance
        /// </summary>
        public ChoiceFieldSyncer()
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
        public ChoiceFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }             

        /// <summary>
        /// Sync field data
        /// </summary>
        public override void Sync()
        {            
            // DateTime and Counter targets, and any type not listed, leave the target item
            // unchanged.
            switch(TargetField.Type)
            {
                case SPFieldType.Choice:
                case SPFieldType.MultiChoice:
                case SPFieldType.OutcomeChoice:
                    // The raw stored value is copied in the same way into all three choice types.
                    TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
                    break;
                case SPFieldType.Text:  //single line text
                case SPFieldType.Note:  //multiple lines text
                    // Text targets get the value from GetFieldValueForEdit, unlike the
                    // GetFieldValueAsText used by the other syncers.
                    TargetItem[TargetField.InternalName] = SourceField.GetFieldValueForEdit(SourceItem[SourceField.InternalName]);
                    break;
                case SPFieldType.DateTime:
                    break;
                case SPFieldType.Counter:
                    break;
            }                      
        }   
    }
}
