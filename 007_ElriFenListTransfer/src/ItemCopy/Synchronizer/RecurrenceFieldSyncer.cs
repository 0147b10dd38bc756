using Microsoft.SharePoint;
using System;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{  
    #region RecurrenceFieldSyncer
    /// <summary>
    /// FieldSyncer for recurrence field
    /// </summary>
    public class RecurrenceFieldSyncer:FieldSyncer
    {
        static readonly string StartTimeInternalName = "EventDate";
        static readonly string EndTimeInternalName = "EndDate";
        static readonly string RecurrenceDataInternalName = "RecurrenceData";
        static readonly string EventTypeInternalName = "EventType";
        static readonly string UIDInternalName = "UID";
       
        /// <summary>
        /// Initializes a RecurrenceFieldSyncer instance
        /// </summary>
        public RecurrenceFieldSyncer()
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
        public RecurrenceFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }       

        /// <summary>
        /// Sync field data
        /// </summary>
        public override void Sync()
        {            
            // Only Recurrence, Text and Note targets are handled. Any other target type leaves the
            // target item unchanged.
            switch(TargetField.Type)
            {
                case SPFieldType.Recurrence:
                    TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];

                    //since recurrence field is not visible in list edit/new form, so we need to sync additional fields, they are RecurrenceData, EventDate, EndDate, EventType
                    TargetItem[RecurrenceDataInternalName] = SourceItem[RecurrenceDataInternalName];
                    // The casts need EventDate and EndDate to hold values on the source item, so a
                    // null in either throws here. Both dates go through GetTargetDateTime, but the
                    // other copied fields are written as they are.
                    TargetItem[StartTimeInternalName] = GetTargetDateTime((DateTime)SourceItem[StartTimeInternalName]);
                    TargetItem[EndTimeInternalName] = GetTargetDateTime((DateTime)SourceItem[EndTimeInternalName]);
                    TargetItem[EventTypeInternalName] = SourceItem[EventTypeInternalName];

                    // A UID is created only when the target has none, so overwriting an existing
                    // target item keeps its UID.
                    if (TargetItem[UIDInternalName] == null)
                    {
                        TargetItem[UIDInternalName] = Guid.NewGuid();
                    }                    
                    break;
                case SPFieldType.Text: //single line text
                case SPFieldType.Note: //multiple lines text
                    // Text targets get the display text of the recurrence value, not the raw
                    // value.
                    string textValue = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
                    TargetItem[TargetField.InternalName] = textValue;
                    break;
            }                      
        }
        
    }
    #endregion
}
