using Microsoft.SharePoint;
using System;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{    
    /// <summary>
    /// FieldSyncer for WorkflowStatus field
    /// </summary>
    public class WorkflowStatusFieldSyncer : FieldSyncer
    {
        /// <summary>
        /// Initializes a WorkflowStatusFieldSyncer instance
        /// </summary>
        public WorkflowStatusFieldSyncer()
            : base()
        {
        }

        /// <summary>
        /// Initializes a WorkflowStatusFieldSyncer instance
        /// </summary>
        /// <param name="sourceItem">Source item</param>
        /// <param name="sourceField">Source field</param>
        /// <param name="targetItem">Target item</param>
        /// <param name="targetField">Target field</param>
        public WorkflowStatusFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }       

        /// <summary>
        /// Sync field data
        /// </summary>
        public override void Sync()
        {
            // Only Text and Note targets are written, and they get the source's display text. For
            // any other target type the raw status value is never copied and the target value is
            // left as it was.
            if (TargetField.Type == SPFieldType.Text || TargetField.Type == SPFieldType.Note)
            {
                TargetItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);              
            }
        }        
    }
}
