/*
 * Copies a URL field into a target field according to the source's display format. Hyperlinks and
 * pictures both go unchanged into a URL target; into a note field whose text type is enhanced rich
 * text they go as an HTML-encoded anchor or img tag. Other target types are left as they were.
 */
using Microsoft.SharePoint;
using System.Web;
using ElriFen.ListTransfer.ItemCopy.Model;
namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class LinkFieldSyncer : FieldSyncer
    {
        public LinkFieldSyncer()
        {
        }
        public LinkFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField) : base(sourceItem, sourceField, targetItem, targetField)
        {
        }
        public override void Sync()
        {
            SPFieldUrl sourceFieldUrl = SourceField as SPFieldUrl;
            // Only the Hyperlink and Image display formats are handled; any other format writes
            // nothing.
            switch (sourceFieldUrl.DisplayFormat)
            {
            case SPUrlFieldFormatType.Hyperlink:
                this.SyncHyperlinkField(base.SourceItem, sourceFieldUrl, base.TargetItem, base.TargetField);
                break;
            case SPUrlFieldFormatType.Image:
                this.SyncPictureField(base.SourceItem, sourceFieldUrl, base.TargetItem, base.TargetField);
                break;
            }
        }
        /// <summary>
        /// Shared with subclasses: a URL target takes the value object as is, an enhanced rich text
        /// note takes an anchor built from it, and every other target is left unchanged.
        /// </summary>
        protected void SyncFieldHyperlink(SPFieldUrlValue sourceUrlValue, SPListItem targetItem, SPField targetField)
        {
            switch (targetField.Type)
            {
            case SPFieldType.URL:
                targetItem[targetField.Id] = sourceUrlValue;
                break;
            case SPFieldType.Note:
                {
                    SPFieldMultiLineText targetTextField = targetField as SPFieldMultiLineText;
                    MultipleLineTextType textFieldType = GetMultipleLineTextFieldType(targetTextField);
                    if (textFieldType == MultipleLineTextType.EnhancedRichText)
                    {
                        // Url and description are HTML-encoded, and the description fills both the
                        // title attribute and the link text; an ampersand in either becomes &amp;.
                        string targetUrl = string.Format("<a href=\"{0}\" title=\"{1}\">{1}</a>", HttpUtility.HtmlEncode(sourceUrlValue.Url), HttpUtility.HtmlEncode(sourceUrlValue.Description));
                        targetItem[targetTextField.Id] = targetUrl;
                    }
                    break;
                }
            default:
                return;
            }
        }
        private void SyncHyperlinkField(SPListItem sourceItem, SPFieldUrl sourceFieldUrl, SPListItem targetItem, SPField targetField)
        {
            // The stored string is parsed into an SPFieldUrlValue, which splits it into Url and
            // Description.
            SPFieldUrlValue sourceUrlValue = new SPFieldUrlValue(System.Convert.ToString(sourceItem[sourceFieldUrl.Id]));
            this.SyncFieldHyperlink(sourceUrlValue, targetItem, targetField);
        }
        private void SyncPictureField(SPListItem sourceItem, SPFieldUrl sourceFieldUrl, SPListItem targetItem, SPField targetField)
        {
            switch (targetField.Type)
            {
            case SPFieldType.URL:
                // A URL target receives the stored value unparsed.
                targetItem[targetField.Id] = sourceItem[sourceFieldUrl.Id];
                break;
            case SPFieldType.Note:
                {
                    SPFieldMultiLineText targetMultiLineText = targetField as SPFieldMultiLineText;
                    SPFieldUrlValue sourceUrlValue = new SPFieldUrlValue(System.Convert.ToString(sourceItem[sourceFieldUrl.Id]));
                    MultipleLineTextType textFieldType = GetMultipleLineTextFieldType(targetMultiLineText);
                    if (textFieldType == MultipleLineTextType.EnhancedRichText)
                    {
                        string targetUrl = string.Format("<img alt=\"{0}\" src=\"{1}\" />", HttpUtility.HtmlEncode(sourceUrlValue.Description), HttpUtility.HtmlEncode(sourceUrlValue.Url));
                        // The img tag is written only when it differs from the target's current
                        // text, so an unchanged value is not reassigned.
                        if (targetUrl != System.Convert.ToString(targetItem[targetMultiLineText.Id]))
                        {
                            targetItem[targetMultiLineText.Id] = targetUrl;
                        }
                    }
                    break;
                }
            default:
                return;
            }
        }
    }
}
