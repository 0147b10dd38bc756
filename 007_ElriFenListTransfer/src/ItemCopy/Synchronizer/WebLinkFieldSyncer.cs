/*
 * Writes a link to the source item's web into the target field, with the web title as description
 * and the web URL as address, then applies LinkFieldSyncer's hyperlink target rules.
 */
using Microsoft.SharePoint;
namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class WebLinkFieldSyncer : LinkFieldSyncer
    {
        public WebLinkFieldSyncer()
        {
        }
        public WebLinkFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField) : base(sourceItem, sourceField, targetItem, targetField)
        {
        }
        public override void Sync()
        {
            SPFieldUrlValue sourceUrlValue = new SPFieldUrlValue();
            sourceUrlValue.Description = base.SourceItem.Web.Title;
            sourceUrlValue.Url = base.SourceItem.Web.Url;
            this.SyncFieldHyperlink(sourceUrlValue, base.TargetItem, base.TargetField);
        }
    }
}
