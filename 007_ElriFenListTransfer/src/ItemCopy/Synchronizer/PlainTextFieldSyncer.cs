/*
 * Copies a plain-text note field's raw value by internal name. It writes only when the target is
 * also a Note field and leaves any other target untouched.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{

    public class PlainTextFieldSyncer : NoteFieldSyncer
    {
        public PlainTextFieldSyncer()
        {
        }

        public PlainTextFieldSyncer(SPListItem sourceItem, SPField sourceField,SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField,targetItem, targetField)
        {
        }

        public override void Sync()
        {
            if (TargetField.Type == SPFieldType.Note)
            {
                TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
            }
        }

    }
  
}
