/*
 * Writes a hyperlink that points back at the source item into the target field, building the URL
 * and its description here and handing both to the inherited SyncFieldHyperlink.
 */
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    /// <summary>
    /// Item Link field syncer
    /// </summary>
    public class ItemLinkFieldSyncer : LinkFieldSyncer
    {
        /// <summary>
        /// Initializes a new instance of the ItemLinkFieldSyncer class.
        /// </summary>
        public ItemLinkFieldSyncer() { }
        public ItemLinkFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem, sourceField, targetItem, targetField)
        {
        }
        public override void Sync()
        {
            SPFieldUrlValue value = new SPFieldUrlValue();
            if (SourceItem.File == null)
            {
                // Without a file, the description is the title, or the display name when the title
                // is empty, and the URL opens the list's display form, shaped as web URL + "/" +
                // form URL + "?ID=7" for item 7.
                value.Description = string.IsNullOrEmpty(SourceItem.Title) ? SourceItem.DisplayName : SourceItem.Title;

                string displayFormUrl = SourceItem.ParentList.Forms[PAGETYPE.PAGE_DISPLAYFORM].Url;
                value.Url = string.Format("{0}/{1}?ID={2}", SourceItem.Web.Url, displayFormUrl, SourceItem.ID);
            }
            else
            {
                // Items with a file link straight to the file, using the file name as the
                // description.
                value.Description = SourceItem.Name;
                value.Url = string.Format("{0}/{1}", SourceItem.Web.Url, SourceItem.File.Url);
            }

            SyncFieldHyperlink(value, TargetItem, TargetField);
        }
    }

}
