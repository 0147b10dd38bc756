/*
 * Abstract base for handlers that copy one source field into one target field: the field pair is
 * set by constructor or properties, and subclasses implement Sync, which receives the items on
 * each call so one handler can serve many item pairs.
 */
using Microsoft.SharePoint;
namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public abstract class ItemSyncHandler
    {
        private SPField sourceField;
        private SPField targetField;
        public SPField SourceField
        {
            get
            {
                return this.sourceField;
            }
            set
            {
                this.sourceField = value;
            }
        }
        public SPField TargetField
        {
            get
            {
                return this.targetField;
            }
            set
            {
                this.targetField = value;
            }
        }
        public abstract void Sync(SPListItem sourceItem, SPListItem targetItem);
        public ItemSyncHandler()
        {
        }
        public ItemSyncHandler(SPField sourceField, SPField targetField)
        {
            this.SourceField = sourceField;
            this.TargetField = targetField;
        }
    }
}
