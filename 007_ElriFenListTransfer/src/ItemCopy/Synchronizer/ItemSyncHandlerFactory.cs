/*
 * Chooses the value-copying handler for a pair of source and target field types. Only a Text
 * source paired with a Text or Note target yields a handler. Every other combination, including
 * each listed case, returns null, so callers must handle a null result.
 */
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class ItemSyncHandlerFactory
    {
        public static ItemSyncHandler BuildItemSyncHandler(SPField sourceField, SPField targetField)
        {
            ItemSyncHandler itemSyncHandler = null;
            switch (sourceField.Type)
            {
                case SPFieldType.Text:
                    switch (targetField.Type)
                    {
                        case SPFieldType.Text:
                            itemSyncHandler = new TextToTextSyncHandler(sourceField, targetField);
                            break;
                        case SPFieldType.Note:
                            itemSyncHandler = new TextToNoteSyncHandler(sourceField, targetField);
                            break;
                    }
                    break;
                case SPFieldType.Note:
                    break;
                case SPFieldType.Choice:
                    break;
                case SPFieldType.MultiChoice:
                    break;
                case SPFieldType.Integer:
                    break;
                case SPFieldType.Number:
                    break;
                case SPFieldType.Currency:
                    break;
                case SPFieldType.DateTime:
                    break;
                case SPFieldType.Lookup:
                    break;
                case SPFieldType.Boolean:
                    break;
                case SPFieldType.User:
                    break;
                case SPFieldType.URL:
                    break;
                case SPFieldType.Recurrence:
                    break;
                case SPFieldType.WorkflowStatus:
                    break;
                case SPFieldType.ModStat:
                    break;
                case SPFieldType.Calculated:
                    break;
                case SPFieldType.Invalid:
                    break;
            }
            return itemSyncHandler;
        }
    }
}
