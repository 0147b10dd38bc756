/*
 * Copies a computed field value from a source list item to a target item, and acts only when the
 * source field is the built-in content type field. If the target field is also the content type
 * field, the target list's content types are searched for one sharing the source's parent id, and
 * its id is written to ContentTypeId. If the target is a Text or Note field, the source value's
 * display text is written instead. Every other combination leaves the target untouched.
 */
using System;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.Common;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class ComputedFieldSyncer : FieldSyncer
    {
        public ComputedFieldSyncer()
        { }

        public ComputedFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        { }

        public override void Sync()
        {
            if (SourceField.Id == SPBuiltInFieldId.ContentType)
            {
                if (TargetField.Id == SPBuiltInFieldId.ContentType)
                {
                    SPContentTypeId contentTypeId = GetTargetContentTypeId(TargetItem.ParentList, SourceItem.ContentTypeId);
                    // Empty means no target content type shares the parent, so the target keeps
                    // its current content type.
                    if (contentTypeId != SPContentTypeId.Empty)
                    {
                        TargetItem["ContentTypeId"] = contentTypeId;
                    }
                }
                else
                {
                    if (TargetField.Type == SPFieldType.Text || TargetField.Type == SPFieldType.Note)
                    {
                        TargetItem[TargetField.InternalName] = SourceField.GetFieldValueAsText(SourceItem[SourceField.InternalName]);
                    } 
                }
            }
        }

        private SPContentTypeId GetTargetContentTypeId(SPList targetList, SPContentTypeId sourceContentTypeId)
        {
            SPContentTypeId id = SPContentTypeId.Empty;
            SPContentTypeCollection collection = targetList.ContentTypes;
            foreach (SPContentType type in collection)
            {
                // Matching is by parent id. The first content type in the collection's order with
                // the same parent wins.
                if (type.Id.Parent == sourceContentTypeId.Parent)
                {
                    id = type.Id;
                    break;
                }
            }
            return id;
        }
    }
}
