/*
 * Copies a lookup field's value into a target field. The built-in check-in comment field is
 * handled first, copied as its edit text into a Text or Note target. A lookup target gets the raw
 * value only when CanSync finds both fields read the same web, list and field with compatible
 * multiplicity. Other targets get the looked-up text, joined with "; " for multiple values.
 * Enhanced rich text Note targets and hyperlink URL targets instead get links to each looked-up
 * item's display form.
 */
using System;
using System.Text;
using System.Web;
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class LookupFieldSyncer : FieldSyncer
    {
        public LookupFieldSyncer() { }

        public LookupFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField)
            : base(sourceItem,sourceField,targetItem,targetField)
        {
        }

        public override void Sync()
        {
            // This branch writes only to Text or Note targets and leaves any other target type
            // untouched.
            if (SourceField.Id == SPBuiltInFieldId._CheckinComment)
            {
                if (TargetField.Type == SPFieldType.Text || TargetField.Type == SPFieldType.Note)
                {
                    TargetItem[TargetField.InternalName] = SourceField.GetFieldValueForEdit(SourceItem[SourceField.InternalName]);
                }
            }
            else
            {
                // The as-cast gives null for a non-lookup source, and the code below dereferences
                // it. Callers must pass a lookup field on this path.
                SPFieldLookup sourceLookupField = SourceField as SPFieldLookup;

               
                //target field is a lookup field
                if (TargetField is SPFieldLookup)
                {
                    SPFieldLookup targetLookupField = TargetField as SPFieldLookup;

                    if (CanSync(sourceLookupField, targetLookupField))
                    {
                        // Assigning the raw value keeps the lookup id and text together. This only
                        // makes sense because CanSync confirmed that both fields read the same
                        // list and field.
                        TargetItem[TargetField.InternalName] = SourceItem[SourceField.InternalName];
                    }
                }
                else
                {
                    if (sourceLookupField.AllowMultipleValues)
                    {
                        SyncMultiValueLookupField(SourceItem, sourceLookupField, TargetItem, TargetField);
                    }
                    else
                    {
                        SyncSingleValueLookupField(SourceItem, sourceLookupField, TargetItem, TargetField);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the web id, list and shown field all match and the target can
        /// hold what the source holds. A single-value source may go to a single- or multi-value
        /// target, but a multi-value source only to a multi-value target. Example: multi to single
        /// returns false.
        /// </summary>
        public static bool CanSync(SPFieldLookup sourceLookupField, SPFieldLookup targetLookupField)
        {
            bool result = false;
            if (sourceLookupField.LookupWebId == targetLookupField.LookupWebId &&
               sourceLookupField.LookupList == targetLookupField.LookupList &&
               sourceLookupField.LookupField == targetLookupField.LookupField)
            {
                if (sourceLookupField.AllowMultipleValues)
                {
                    if (targetLookupField.AllowMultipleValues)
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }


            return result;
        }

        private void SyncSingleValueLookupField(SPListItem sourceItem, SPFieldLookup sourceLookupField, SPListItem targetItem, SPField targetField)
        {
            SPFieldLookupValue lookupValue;
            // Only URL, Text and Note targets are written; any other type leaves the target
            // unchanged.
            switch (targetField.Type)
            {
                case SPFieldType.URL:
                    SPFieldUrl url = targetField as SPFieldUrl;
                    // Only URL fields in hyperlink format are filled; a URL field in picture
                    // format is skipped.
                    if (url.DisplayFormat == SPUrlFieldFormatType.Hyperlink)
                    {
                        lookupValue = new SPFieldLookupValue(Convert.ToString(sourceItem[sourceLookupField.Id]));
                        // The site object comes from the source item's web and is not disposed
                        // here. Only the web opened from it is wrapped in using.
                        SPSite oSite = sourceItem.Web.Site;
                        {
                            using (SPWeb oWeb = oSite.OpenWeb(sourceLookupField.LookupWebId))
                            {
                                SPList oList = oWeb.Lists[new Guid(sourceLookupField.LookupList)];
                                // The link points at the lookup list's display form. It is built
                                // from the web URL, the list's root folder name and the
                                // URL-encoded lookup id, e.g. ".../Lists/Tasks/DispForm.aspx?ID=7"
                                // for id 7.
                                string displayFormUrl = string.Format("{0}/Lists/{1}/DispForm.aspx?ID={2}", oWeb.Url, oList.RootFolder.Name, HttpUtility.UrlEncode(lookupValue.LookupId.ToString(), Encoding.UTF8));
                                string description = lookupValue.LookupValue;
                                SPFieldUrlValue destinationFieldValue = null;
                                try
                                {
                                    destinationFieldValue = new SPFieldUrlValue(Convert.ToString(targetItem[targetField.Id]));
                                }
                                catch (Exception)
                                {
                                }
                                // The target is written only when the URL or description differs,
                                // so an unchanged value is not reassigned.
                                if ((displayFormUrl != destinationFieldValue.Url) || (description != destinationFieldValue.Description))
                                {
                                    destinationFieldValue.Url = displayFormUrl;
                                    destinationFieldValue.Description = description;
                                    targetItem[url.Id] = destinationFieldValue;
                                }
                            }
                        }
                    }
                    break;
                case SPFieldType.Text:
                    // A Text target gets only the looked-up display text; the lookup id is
                    // dropped.
                    lookupValue = new SPFieldLookupValue(Convert.ToString(sourceItem[sourceLookupField.Id]));
                    targetItem[targetField.Id] = lookupValue.LookupValue;
                    break;
                case SPFieldType.Note:
                    SPFieldMultiLineText multilineText=targetField as SPFieldMultiLineText;
                    Model.MultipleLineTextType textType = GetMultipleLineTextFieldType(multilineText);
                    lookupValue = new SPFieldLookupValue(Convert.ToString(sourceItem[sourceLookupField.Id]));
                    // Enhanced rich text gets an HTML anchor to the looked-up item, with the URL
                    // attribute-encoded and the text HTML-encoded. Plain and compatible rich text
                    // get the bare lookup text.
                    if (textType == Model.MultipleLineTextType.EnhancedRichText)
                    {
                        SPSite siteCollection = sourceItem.Web.Site;
                        {
                            using (SPWeb web = siteCollection.OpenWeb(sourceLookupField.LookupWebId))
                            {
                                SPList lookupTargetList = web.Lists[new System.Guid(sourceLookupField.LookupList)];
                                string link = string.Format("{0}/Lists/{1}/DispForm.aspx?ID={2}", web.Url, lookupTargetList.RootFolder.Name, HttpUtility.UrlEncode(lookupValue.LookupId.ToString(), Encoding.UTF8));
                                targetItem[targetField.Id] = string.Format("<a href=\"{0}\">{1}</a><br />", HttpUtility.HtmlAttributeEncode(link), HttpUtility.HtmlEncode(lookupValue.LookupValue));
                            }
                        }
                    }
                    else
                    {
                        targetItem[targetField.Id] = lookupValue.LookupValue;
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Multi-value lookups fill only Text and Note targets; any other type falls through
        /// without writing.
        /// </summary>
        private void SyncMultiValueLookupField(SPListItem sourceItem, SPFieldLookup sourceLookupField, SPListItem targetItem, SPField targetField)
        {
            switch (targetField.Type)
            {
                case SPFieldType.Text:
                    SPFieldText textField = targetField as SPFieldText;
                    SPFieldLookupValueCollection lookupValues = new SPFieldLookupValueCollection(Convert.ToString(sourceItem[sourceLookupField.Id]));
                    StringBuilder textValuebuilder = new StringBuilder();
                    int textValueIndex = 0;
                    foreach (SPFieldLookupValue lookupValue in lookupValues)
                    {
                        // The index puts "; " between values but not before the first. Values A, B
                        // and C become "A; B; C", and an empty collection writes an empty string.
                        if (textValueIndex > 0)
                        {
                            textValuebuilder.Append("; ");
                        }

                        textValuebuilder.Append(lookupValue.LookupValue);

                        textValueIndex++;
                    }

                    targetItem[targetField.Id] = textValuebuilder.ToString();

                    break;
                case SPFieldType.Note:
                    SPFieldMultiLineText multiLineText = targetField as SPFieldMultiLineText;
                    Model.MultipleLineTextType textType=GetMultipleLineTextFieldType(multiLineText);
                    lookupValues = new SPFieldLookupValueCollection(Convert.ToString(sourceItem[sourceLookupField.Id]));
                    StringBuilder builder = new StringBuilder();
                    // Each lookup value becomes its own encoded anchor followed by a line break.
                    // They are joined into one HTML string that is written once after the loop.
                    if (textType == Model.MultipleLineTextType.EnhancedRichText)
                    {
                        SPSite siteCollection = sourceItem.Web.Site;
                        {
                            using (SPWeb web = siteCollection.OpenWeb(sourceLookupField.LookupWebId))
                            {
                                SPList lookupTargetList = web.Lists[new System.Guid(sourceLookupField.LookupList)];
                                foreach (SPFieldLookupValue lookupValue in lookupValues)
                                {
                                    string link = string.Format("{0}/Lists/{1}/DispForm.aspx?ID={2}", web.Url, lookupTargetList.RootFolder.Name, HttpUtility.UrlEncode(lookupValue.LookupId.ToString(), Encoding.UTF8));
                                    builder.AppendFormat("<a href=\"{0}\">{1}</a><br />", HttpUtility.HtmlAttributeEncode(link), HttpUtility.HtmlEncode(lookupValue.LookupValue));
                                }

                                targetItem[targetField.Id] = builder.ToString();
                            }
                        }
                    }
                    else
                    {
                        // Note targets that are not enhanced rich text get the same "; "-separated
                        // text as a Text target.
                        int valueIndex = 0;
                        foreach (SPFieldLookupValue lookupValue in lookupValues)
                        {
                            if (valueIndex > 0)
                            {
                                builder.Append("; ");
                            }

                            builder.Append(lookupValue.LookupValue);

                            valueIndex++;
                        }

                        targetItem[targetField.Id] = builder.ToString();
                    }
                    break;
            }
        }
    }

}
