using Microsoft.SharePoint;
using System;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// FieldSyncer for AllDayEvent field
    /// </summary>
    public class AllDayEventFieldSyncer : FieldSyncer
    {
        static readonly string StartTimeInternalName = "EventDate";
        static readonly string EndTimeInternalName = "EndDate";

        /// <summary>
        /// Initializes a FieldSyncer instance
        /// </summary>
        public AllDayEventFieldSyncer()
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
        public AllDayEventFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }

        /// <summary>
        /// Sync field data
        /// </summary>
        public override void Sync()
        {            
            // AllDayEvent, Text, Note and Boolean targets are handled. Other target types leave
            // the target item unchanged.
            switch(TargetField.Type)
            {
                case SPFieldType.AllDayEvent:  //all day event
                    TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
                    // EventDate and EndDate are written together with the flag. They must hold
                    // values on the source item, because the casts throw on null.
                    // RecurrenceFieldSyncer writes the same two fields.
                    TargetItem[StartTimeInternalName] = GetTargetDateTime((DateTime)SourceItem[StartTimeInternalName]);
                    TargetItem[EndTimeInternalName] = GetTargetDateTime((DateTime)SourceItem[EndTimeInternalName]);
                    break;
                case SPFieldType.Text:  //single line text
                case SPFieldType.Note:  //multiple lines text
                    TargetItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
                    break;
                case SPFieldType.Boolean:  //yes/no
                    // The all-day flag is copied raw into a yes/no column.
                    TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
                    break;
            }            
        }       
        
    }
}
