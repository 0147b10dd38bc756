/*
 * Writes a link to the source item's parent list into the target field, with the list title as
 * description and the web URL joined to the list's root folder URL by a slash, then applies
 * LinkFieldSyncer's hyperlink target rules.
 */
using Microsoft.SharePoint;
namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class ListLinkFieldSyncer : LinkFieldSyncer
    {
        public ListLinkFieldSyncer()
        {
        }
        public ListLinkFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField) : base(sourceItem, sourceField, targetItem, targetField)
        {
        }
        public override void Sync()
        {
            SPFieldUrlValue sourceUrlValue = new SPFieldUrlValue();
            sourceUrlValue.Description = base.SourceItem.ParentList.Title;
            sourceUrlValue.Url = string.Format("{0}/{1}", base.SourceItem.Web.Url, base.SourceItem.ParentList.RootFolder.Url);
            this.SyncFieldHyperlink(sourceUrlValue, base.TargetItem, base.TargetField);
        }
    }
}
