/*
 * Copies a lookup column's value to another column of an item. A lookup target gets the stored
 * value directly. Otherwise a single-value source resolves its one referenced item in the lookup
 * list and hands the looked-up column to the copier that matches that column's type. A multi-value
 * source is flattened into "; "-separated text, or into HTML links for enhanced rich text targets.
 * Failures in the single-value path fall back to the base InternalCopy, and CanCopy decides which
 * source and target pairs are offered.
 */
using System;
using System.Text;
using System.Web;
using Microsoft.SharePoint;
using ElriFen.ListManagement.BatchEdit.Model;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    public class LookupFieldCopier : FieldCopier
    {
        public LookupFieldCopier() : base() { }
        public LookupFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField) : base(listItem, sourceField, targetField) { }
        public LookupFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField) : base(sourceListItem, targetListItem, sourceField, targetField) { }

        /// <summary>
        /// The source is cast without a null check, so it must be a lookup field for the non-lookup
        /// branch below to work.
        /// </summary>
        public override void Copy()
        {
            SPFieldLookup sourceLookupField = SourceField as SPFieldLookup;

            SPFieldLookup targetLookupField = TargetField as SPFieldLookup;
            // A lookup target receives the stored "id;#value" data unchanged, so its ids must
            // point into the same list; CanCopy only pairs lookups that share lookup web, list and
            // shown field.
            if (targetLookupField != null)
            {
                TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
            }
            else
            {
                // The source's AllowMultipleValues alone picks the path, since the target here is
                // not a lookup.
                if (sourceLookupField.AllowMultipleValues)
                {
                    CopyMultiValueLookupField(SourceListItem, TargetListItem, sourceLookupField, TargetField);
                }
                else
                {
                    CopySingleValueLookupField(SourceListItem, TargetListItem, sourceLookupField, TargetField);
                }
            }
        }

        /// <summary>
        /// Only Text, Note, fill-in Choice and MultiChoice, DiscussionColumnFullName and File
        /// targets get a value; other types leave the target as it was.
        /// </summary>
        private void CopySingleValueLookupField(SPListItem sourceItem, SPListItem targetListItem, SPFieldLookup sourceLookupField, SPField targetField)
        {
            switch (targetField.Type)
            {
                case SPFieldType.Text:
                case SPFieldType.Note:
                    CopySingleLookupFieldValue(sourceLookupField);
                    break;
                case SPFieldType.Choice:
                    if ((TargetField as SPFieldChoice).FillInChoice)
                    {
                        CopySingleLookupFieldValue(sourceLookupField);
                    }
                    break;
                case SPFieldType.MultiChoice:
                    if ((TargetField as SPFieldMultiChoice).FillInChoice)
                    {
                        CopySingleLookupFieldValue(sourceLookupField);
                    }
                    break;
                case SPFieldType.Invalid:
                    if (TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        CopySingleLookupFieldValue(sourceLookupField);
                    }
                    break;
                default:
                    if (targetField.Type == SPFieldType.File)
                    {
                        CopySingleLookupFieldValue(sourceLookupField);
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the referenced item's own column rather than the lookup text as stored, so the
        /// target gets the looked-up value as converted by the copier for that column's type.
        /// </summary>
        private void CopySingleLookupFieldValue(SPFieldLookup sourceLookupField)
        {
            // Opens the lookup list from the lookup's web, which may be another web of the site; a
            // web opened from the site is closed with it.
            SPList lookupList = SourceListItem.Web.Site.OpenWeb(sourceLookupField.LookupWebId).Lists[new Guid(sourceLookupField.LookupList)];
            // The lookup list was opened before this read and outside the try below, so a failure
            // to open it reaches the caller instead of the InternalCopy fallback.
            object fieldValue = SourceListItem[sourceLookupField.InternalName];
            // A null or DBNull value means no item is referenced: File targets then throw
            // EmptyFileNameException, and every other target falls back to InternalCopy.
            if (fieldValue != null && !(fieldValue is DBNull))
            {
                try
                {

                    int lookupId = 0;
                    // The item indexer may return an SPFieldLookupValue, the stored "id;#value"
                    // text or a bare id. Each is reduced to an integer id.
                    if (fieldValue is SPFieldLookupValue)
                    {
                        SPFieldLookupValue fv = fieldValue as SPFieldLookupValue;
                        if (fv != null)
                        {
                            lookupId = fv.LookupId;
                        }
                    }
                    else
                    {
                        // For "12;#Paris" the split yields "12" and so id 12; a bare "12" gives
                        // the same id.
                        try
                        {
                            // A value whose id cannot be read as an integer leaves lookupId at 0,
                            // and nothing is copied.
                            lookupId = Convert.ToInt32(Convert.ToString(fieldValue).Split(new[] { ";#" }, StringSplitOptions.None)[0]);
                        }
                        catch (Exception){}                        
                    }

                    // An id of 0 counts as no id: nothing is copied, and the fallback is not used
                    // either.
                    if (lookupId != 0)
                    {
                        // GetItemById throws for an id no longer in the lookup list, and the catch
                        // below then runs InternalCopy.
                        SPListItem lookupListItem = lookupList.GetItemById(lookupId);
                        // The shown column is found by its internal name, and its type, not the
                        // lookup's, chooses the copier.
                        SPField lookupField = lookupList.Fields.GetFieldByInternalName(sourceLookupField.LookupField);

                        FieldCopier fieldCopier = null;

                        // Each copier gets the lookup item as its source and this copier's target,
                        // so its own type rules decide whether and how the target is written.
                        // Types with no case, such as Lookup or Guid, leave fieldCopier null, and
                        // nothing is written.
                        switch (lookupField.Type)
                        {
                            case SPFieldType.Text:
                                fieldCopier = new TextFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Note:
                                fieldCopier = new NoteFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Choice:
                                fieldCopier = new ChoiceFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.MultiChoice:
                                fieldCopier = new MultiChoiceFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Integer:
                            case SPFieldType.Counter:
                                fieldCopier = new IntegerFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Number:
                                fieldCopier = new NumberFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Currency:
                                fieldCopier = new CurrencyFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.DateTime:
                                fieldCopier = new DateTimeFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Boolean:
                                fieldCopier = new BooleanFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.User:
                                fieldCopier = new UserFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.URL:
                                fieldCopier = new LinkFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Recurrence:
                                fieldCopier = new RecurrenceFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.AllDayEvent:
                                fieldCopier = new AllDayEventFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.WorkflowStatus:
                                fieldCopier = new WorkflowStatusFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.ModStat:
                                fieldCopier = new ModStatFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Computed:
                                fieldCopier = new ComputedFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Calculated:
                                fieldCopier = new CalculatedFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.File:
                                fieldCopier = new FileFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                            case SPFieldType.Invalid:
                                fieldCopier = new InvalidFieldCopier(lookupListItem, TargetListItem, lookupField, TargetField);
                                break;
                        }
                        if (fieldCopier != null)
                        {
                            fieldCopier.Copy();
                        }
                    }

                }
                catch (Exception)
                {
                    // Every exception in resolving or copying is swallowed here and replaced by
                    // InternalCopy, including an EmptyFileNameException from a nested copier.
                    InternalCopy();
                }
            }
            else
            {
                // This EmptyFileNameException is thrown outside the try, so it reaches the caller.
                if (TargetField.Type == SPFieldType.File)
                {
                    throw new EmptyFileNameException();
                }
                InternalCopy();
            }
        }

        /// <summary>
        /// Parses the source's "id;#value" text, for example "3;#Red;#8;#Blue", into an
        /// SPFieldLookupValueCollection and writes the shown values. Only Choice, MultiChoice,
        /// Text, Note and DiscussionColumnFullName targets are handled; File and other types are
        /// left unchanged.
        /// </summary>
        private void CopyMultiValueLookupField(SPListItem sourceItem, SPListItem targetListItem, SPFieldLookup sourceLookupField, SPField targetField)
        {
            switch (targetField.Type)
            {
                case SPFieldType.Choice:
                    if ((TargetField as SPFieldChoice).FillInChoice)
                    {
                        CopyMultiValueToText(sourceItem, targetListItem, sourceLookupField, targetField);
                    }
                    break;
                case SPFieldType.MultiChoice:
                    if ((TargetField as SPFieldMultiChoice).FillInChoice)
                    {
                        CopyMultiValueToText(sourceItem, targetListItem, sourceLookupField, targetField);
                    }
                    break;
                case SPFieldType.Text:
                    CopyMultiValueToText(sourceItem, targetListItem, sourceLookupField, targetField);
                    break;
                case SPFieldType.Note:
                    // Note targets get plain "; " text unless they are enhanced rich text, in
                    // which case each value becomes a link to its item.
                    MultipleLineTextType noteFieldType = GetMultipleLineTextFieldType(targetField as SPFieldMultiLineText);
                    SPFieldLookupValueCollection lvc = new SPFieldLookupValueCollection(Convert.ToString(sourceItem[sourceLookupField.Id]));
                    StringBuilder sb = new StringBuilder();
                    if (noteFieldType == MultipleLineTextType.EnhancedRichText)
                    {
                        // The SPSite comes from sourceItem.Web.Site and is owned by that web, so
                        // it is not disposed here.
                        SPSite site = sourceItem.Web.Site;
                        {
                            using (SPWeb web = site.OpenWeb(sourceLookupField.LookupWebId))
                            {
                                SPList lookupList = web.Lists[new Guid(sourceLookupField.LookupList)];
                                foreach (SPFieldLookupValue fl in lvc)
                                {
                                    // For the value "8;#Blue" this builds the web's URL followed
                                    // by /Lists/, the list's root folder name and
                                    // /DispForm.aspx?ID=8.
                                    string lookupItemUrl = string.Format("{0}/Lists/{1}/DispForm.aspx?ID={2}", web.Url, lookupList.RootFolder.Name, HttpUtility.UrlEncode(fl.LookupId.ToString(), Encoding.UTF8));
                                    // The URL is attribute-encoded and the shown text
                                    // HTML-encoded, so quotes or angle brackets in values cannot
                                    // break the markup; each link ends with <br /> so that entries
                                    // stack one per line.
                                    sb.AppendFormat("<a href=\"{0}\">{1}</a><br />", HttpUtility.HtmlAttributeEncode(lookupItemUrl), HttpUtility.HtmlEncode(fl.LookupValue));
                                }
                                // The field is written once, inside the using block, after every
                                // value is appended.
                                targetListItem[targetField.Id] = sb.ToString();
                            }
                        }
                    }
                    else
                    {
                        // i counts the values already written, so "; " goes only between entries:
                        // "Red; Blue", not "; Red; Blue".
                        int i = 0;
                        foreach (SPFieldLookupValue fl in lvc)
                        {
                            if (i > 0)
                            {
                                sb.Append("; ");
                            }
                            sb.Append(fl.LookupValue);
                            i++;
                        }
                        targetListItem[targetField.Id] = sb.ToString();
                    }
                    break;
                case SPFieldType.Invalid:
                    // A DiscussionColumnFullName target repeats the Note handling, with the rich
                    // text check made on the same target cast to SPFieldMultiLineText.
                    if (TargetField.TypeAsString == DiscussionColumnFullName)
                    {
                        MultipleLineTextType discussionFieldType = GetMultipleLineTextFieldType(targetField as SPFieldMultiLineText);
                        SPFieldLookupValueCollection discussionLookupValues = new SPFieldLookupValueCollection(Convert.ToString(sourceItem[sourceLookupField.Id]));
                        StringBuilder discussionText = new StringBuilder();
                        if (discussionFieldType == MultipleLineTextType.EnhancedRichText)
                        {
                            SPSite site = sourceItem.Web.Site;
                            {
                                using (SPWeb web = site.OpenWeb(sourceLookupField.LookupWebId))
                                {
                                    SPList lookupList = web.Lists[new Guid(sourceLookupField.LookupList)];
                                    foreach (SPFieldLookupValue fl in discussionLookupValues)
                                    {
                                        string lookupItemUrl = string.Format("{0}/Lists/{1}/DispForm.aspx?ID={2}", web.Url, lookupList.RootFolder.Name, HttpUtility.UrlEncode(fl.LookupId.ToString(), Encoding.UTF8));
                                        discussionText.AppendFormat("<a href=\"{0}\">{1}</a><br />", HttpUtility.HtmlAttributeEncode(lookupItemUrl), HttpUtility.HtmlEncode(fl.LookupValue));
                                    }
                                    targetListItem[targetField.Id] = discussionText.ToString();
                                }
                            }
                        }
                        else
                        {
                            int i = 0;
                            foreach (SPFieldLookupValue fl in discussionLookupValues)
                            {
                                if (i > 0)
                                {
                                    discussionText.Append("; ");
                                }
                                discussionText.Append(fl.LookupValue);
                                i++;
                            }
                            targetListItem[targetField.Id] = discussionText.ToString();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Joins the lookup values with "; ", so "3;#Red;#8;#Blue" becomes "Red; Blue"; the ids are
        /// dropped.
        /// </summary>
        private void CopyMultiValueToText(SPListItem sourceItem, SPListItem targetListItem, SPFieldLookup sourceLookupField, SPField targetField)
        {
            SPFieldLookupValueCollection lvc = new SPFieldLookupValueCollection(Convert.ToString(sourceItem[sourceLookupField.Id]));
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (SPFieldLookupValue fl in lvc)
            {
                if (i > 0)
                {
                    sb.Append("; ");
                }
                sb.Append(fl.LookupValue);
                i++;
            }

            targetListItem[targetField.Id] = sb.ToString();
        }

        /// <summary>
        /// The TaxCatchAll lookup is never offered as a source. A lookup target needs the same
        /// lookup web, list and shown field, and a multi-value source only goes to a multi-value
        /// target: single to single, single to multi and multi to multi pass, but multi to single
        /// fails. Text and Note always pass, Choice and MultiChoice only with fill-in, and
        /// DiscussionColumnFullName passes. Integer, DateTime, Counter, File and every other target
        /// fail.
        /// </summary>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool result = false;
            if (sourceField.Type == SPFieldType.Lookup && sourceField.InternalName != "TaxCatchAll")
            {
                switch (targetField.Type)
                {
                    case SPFieldType.Integer:
                    case SPFieldType.DateTime:
                    case SPFieldType.Counter:
                        break;

                    case SPFieldType.Lookup:
                        SPFieldLookup sLookupField = sourceField as SPFieldLookup;
                        SPFieldLookup tLookupField = targetField as SPFieldLookup;
                        if (tLookupField.LookupWebId == sLookupField.LookupWebId
                            && tLookupField.LookupList == sLookupField.LookupList
                            && tLookupField.LookupField == sLookupField.LookupField)
                        {
                            if (tLookupField.AllowMultipleValues)
                            {
                                result = true;
                            }
                            else if (!sLookupField.AllowMultipleValues)
                            {
                                result = true;
                            }
                        }
                        break;

                    case SPFieldType.Text:
                    case SPFieldType.Note:
                        result = true;
                        break;

                    case SPFieldType.Choice:
                        result = (targetField as SPFieldChoice).FillInChoice;
                        break;

                    case SPFieldType.MultiChoice:
                        result = (targetField as SPFieldMultiChoice).FillInChoice;
                        break;

                    case SPFieldType.Invalid:
                        result = (targetField.TypeAsString == DiscussionColumnFullName);
                        break;
                }
            }
            return result;
        }
    }
}
