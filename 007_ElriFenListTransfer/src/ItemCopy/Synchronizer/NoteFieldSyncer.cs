/*
 * Sends a multi-line text copy to a syncer chosen by the source field's text mode. Plain text,
 * compatible rich text and enhanced rich text each have their own syncer, built with the same
 * items and fields and run at once.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class NoteFieldSyncer : FieldSyncer
    {
        public NoteFieldSyncer() { }

        public NoteFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }

        public override void Sync()
        {
            // GetMultipleLineTextFieldType reads RichText and RichTextMode from this cast, so the
            // source must be a multi-line text field; any other type gives null here.
            SPFieldMultiLineText sourceFieldMultiLine = SourceField as SPFieldMultiLineText;

            switch (GetMultipleLineTextFieldType(sourceFieldMultiLine))
            {
                case Model.MultipleLineTextType.PlainText:
                    new PlainTextFieldSyncer(SourceItem, SourceField, TargetItem, TargetField).Sync();
                    break;
                case Model.MultipleLineTextType.RichText:
                    new RichTextFieldSyncer(SourceItem, sourceFieldMultiLine, TargetItem, TargetField).Sync();
                    break;
                case Model.MultipleLineTextType.EnhancedRichText:
                    new EnhancedRichTextFieldSyncer(SourceItem, sourceFieldMultiLine, TargetItem, TargetField).Sync();
                    break;
            }
        }

       
    }
}
