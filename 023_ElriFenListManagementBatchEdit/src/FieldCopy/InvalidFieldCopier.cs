/*
 * Copies values between list fields whose SPFieldType is Invalid, meaning their kind is known only
 * from TypeAsString: cross-site and cascaded lookups, HTML, link and image columns, publishing
 * columns, managed metadata and business data. The static CanCopy decides whether a source and
 * target pair is compatible, and IsMetaDataCanCopy handles the metadata pairs. Copy switches on
 * the source type string and either assigns the raw item value, hands lookups to
 * LookupFieldCopier, calls the base InternalCopy, or uses the private taxonomy and business-data
 * helpers. Copy does not call CanCopy itself, and its branches cast the target field and use the
 * result directly, so it relies on pairs of the kinds CanCopy accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.ListManagement.BatchEdit.Model;
using ElriFen.SharePoint;

namespace ElriFen.ListManagement.BatchEdit.FieldCopy
{
    /// <summary>
    /// This class is to check feild can be copyable or not 
    /// </summary>
    public class InvalidFieldCopier : FieldCopier
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public InvalidFieldCopier()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="listItem">copy value form and paste value to item</param>
        /// <param name="sourceField">copy value</param>
        /// <param name="targetField">paste value</param>
        public InvalidFieldCopier(SPListItem listItem, SPField sourceField, SPField targetField)
            : base(listItem, sourceField, targetField)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceListItem">copy value form this item</param>
        /// <param name="targetListItem">paste value to item</param>
        /// <param name="sourceField">copy value</param>
        /// <param name="targetField">paste value</param>
        public InvalidFieldCopier(SPListItem sourceListItem, SPListItem targetListItem, SPField sourceField, SPField targetField)
            : base(sourceListItem, targetListItem, sourceField, targetField)
        {
        }

        #endregion

        #region Override methods

        /// <summary>
        /// copy the content from this.source to this.target
        /// </summary>
        public override void Copy()
        {
            // These columns all report SPFieldType.Invalid, so the type strings are the only way
            // to tell one kind from another.
            string sourceTypeAsString = SourceField.TypeAsString;
            string targetTypeAsString = TargetField.TypeAsString;

            switch (sourceTypeAsString)
            {
                case CrosssiteLookupFullName:
                case CascadedLookupFullName:
                case MultiCrosssiteLookupFullName:
                case MultiCascadedLookupFullName:
                    //copy lookup
                    SPFieldLookup sourceField = this.SourceField as SPFieldLookup;
                    // When the lookup kind is identical on both sides, the stored value is
                    // assigned unchanged. A different target, such as a cascaded lookup into a
                    // cross-site lookup or into a text column, is handled by LookupFieldCopier
                    // instead.
                    if (sourceTypeAsString == targetTypeAsString)
                    {
                        this.TargetListItem[this.TargetField.InternalName] = this.SourceListItem[this.SourceField.InternalName];
                        break;
                    }
                    // This copier is built with both the source and target items, so it reads from
                    // the source item and writes to the target item.
                    LookupFieldCopier lookupCopier = new LookupFieldCopier(this.SourceListItem, this.TargetListItem, sourceField, this.TargetField);
                    lookupCopier.Copy();
                    break;

                // A source of this kind is written only into a column of the same type string, or
                // into a Note column in EnhancedRichText mode. Any other target is left unchanged
                // and no error is raised.
                case HtmlFieldFullName:
                case LinkFieldFullName:
                case ImageFieldFullName:
                    //copy url 
                    if (targetTypeAsString == sourceTypeAsString)
                    {
                        TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
                    }
                    else if (TargetField.Type == SPFieldType.Note)
                    {
                        SPFieldMultiLineText multiField = this.TargetField as SPFieldMultiLineText;
                        var multiType = GetMultipleLineTextFieldType(multiField);
                        if (multiType == MultipleLineTextType.EnhancedRichText)
                        {
                            TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
                        }
                    }
                    break;

                // Publishing columns are written into any Note column here without a text-mode
                // check. CanCopy, however, accepts a Note target for these types only when it is
                // in EnhancedRichText mode.
                case PublishingImageFieldType:
                case PublishingHyperlinkFieldType:
                case PublishingHTMLFieldType:
                    //copy publish filed value 
                    if (targetTypeAsString == sourceTypeAsString || TargetField.Type == SPFieldType.Note)
                    {
                        TargetListItem[TargetField.InternalName] = SourceListItem[SourceField.InternalName];
                    }
                    break;
                // A target of the same type, or any multi-value metadata target, goes through
                // CopyTaxonomyFieldValue. Text, Note and fill-in choice targets go through the
                // base InternalCopy. TaxonomyFieldFullName has no case in CanCopy, so that
                // method's default branch accepts it only when the type string is identical.
                case ManagedMetaDataFieldType:
                case TaxonomyFieldFullName:
                case ManagedMetaDataFieldMultiType:
                    //copy managed property value
                    if (targetTypeAsString == sourceTypeAsString || targetTypeAsString == ManagedMetaDataFieldMultiType)
                    {
                        this.CopyTaxonomyFieldValue();
                    }
                    else if (TargetField.Type == SPFieldType.Text || TargetField.Type == SPFieldType.Note ||
                        (TargetField.Type == SPFieldType.Choice && (TargetField as SPFieldChoice).FillInChoice) ||
                        (TargetField.Type == SPFieldType.MultiChoice && (TargetField as SPFieldMultiChoice).FillInChoice))
                    {
                        this.InternalCopy();
                    }
                    break;
                // An identical business-data type uses CopyBusinessData, which also carries the
                // related and secondary columns. Text-like targets receive the value through
                // InternalCopy. SPBusinessDataFieldFullName is judged by CanCopy's default branch.
                case BusinessDataType:
                case SPBusinessDataFieldFullName:
                    //copy business data 
                    if (sourceTypeAsString == targetTypeAsString)
                    {
                        this.CopyBusinessData();
                    }
                    else if (TargetField.Type == SPFieldType.Text || TargetField.Type == SPFieldType.Note
                        || (TargetField.Type == SPFieldType.Choice && (TargetField as SPFieldChoice).FillInChoice)
                        || (TargetField.Type == SPFieldType.MultiChoice && (TargetField as SPFieldMultiChoice).FillInChoice))
                    {
                        this.InternalCopy();
                    }
                    break;
                // Any other Invalid kind is copied only into a column with exactly the same type
                // string; otherwise nothing is written.
                default:
                    if (sourceTypeAsString == targetTypeAsString)
                    {
                        this.TargetListItem[this.TargetField.InternalName] = this.SourceListItem[this.SourceField.InternalName];
                    }
                    break;
            }
        }

        /// <summary>
        /// Writes only when MatchManagedMetadata accepts the pair. If the target allows multiple
        /// values and AppendValue is set, the source terms are added to the terms the target
        /// already holds; exceptions on that path are written to the trace utility and not
        /// rethrown. In every other case the source value replaces the target value, and exceptions
        /// propagate to the caller.
        /// </summary>
        private void CopyTaxonomyFieldValue()
        {
            TaxonomyField sourceTaxonomyField = this.SourceField as TaxonomyField;
            TaxonomyField targetTaxonomyField = this.TargetField as TaxonomyField;
            if (this.MatchManagedMetadata(sourceTaxonomyField, targetTaxonomyField))
            {
                if (targetTaxonomyField.AllowMultipleValues && AppendValue)
                {
                    // A single-value source holds one TaxonomyFieldValue. For example, if the
                    // target holds terms A and B and the source holds C, the target ends up with
                    // A, B and C.
                    if (sourceTaxonomyField.TypeAsString == ManagedMetaDataFieldType)
                    {
                        try
                        {
                            TaxonomyFieldValueCollection allTerms = this.TargetListItem[targetTaxonomyField.InternalName] as TaxonomyFieldValueCollection;
                            TaxonomyFieldValue term = this.SourceListItem[sourceTaxonomyField.InternalName] as TaxonomyFieldValue;

                            // When the target's current value is not a collection, for instance
                            // because it is empty, a new collection bound to the target field is
                            // built to hold the source term.
                            if (allTerms != null)
                            {
                                // A null source term leaves the target's existing terms untouched.
                                if (term != null)
                                {
                                    allTerms.Add(term);
                                    targetTaxonomyField.SetFieldValue(TargetListItem, allTerms);
                                }
                            }
                            else
                            {
                                allTerms = new TaxonomyFieldValueCollection(targetTaxonomyField);
                                allTerms.Add(term);
                                targetTaxonomyField.SetFieldValue(TargetListItem, allTerms);
                            }
                        }

                        catch (Exception exc)
                        {
                            ProjectGlobal.GetTraceUtility().WriteTrace(exc);
                        }
                    }
                    else
                    {
                        // A multi-value source contributes its whole collection through AddRange.
                        // When the target holds no collection yet, the source collection is set
                        // directly.
                        try
                        {
                            TaxonomyFieldValueCollection allTerms = this.TargetListItem[targetTaxonomyField.InternalName] as TaxonomyFieldValueCollection;
                            TaxonomyFieldValueCollection terms = this.SourceListItem[sourceTaxonomyField.InternalName] as TaxonomyFieldValueCollection;
                            if (allTerms != null)
                            {
                                if (terms != null)
                                {
                                    allTerms.AddRange(terms);
                                    targetTaxonomyField.SetFieldValue(TargetListItem, allTerms);
                                }
                            }
                            else
                            {
                                targetTaxonomyField.SetFieldValue(TargetListItem, terms);
                            }
                        }

                        catch (Exception exc)
                        {
                            ProjectGlobal.GetTraceUtility().WriteTrace(exc);
                        }
                    }
                }
                else
                {
                    // In replace mode the source value is cast according to the single or multi
                    // source type. If the cast fails, null is passed to SetFieldValue.
                    if (sourceTaxonomyField.TypeAsString == ManagedMetaDataFieldType)
                    {
                        TaxonomyFieldValue term = this.SourceListItem[this.SourceField.InternalName] as TaxonomyFieldValue;
                        targetTaxonomyField.SetFieldValue(TargetListItem, term);
                    }
                    else
                    {
                        TaxonomyFieldValueCollection terms = this.SourceListItem[this.SourceField.InternalName] as TaxonomyFieldValueCollection;
                        targetTaxonomyField.SetFieldValue(TargetListItem, terms);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the main value, then the column named by RelatedField, then each secondary column
        /// listed for the business-data field. The order matters only in that all three are written
        /// to the same target item.
        /// </summary>
        private void CopyBusinessData()
        {
            this.TargetListItem[this.TargetField.InternalName] = this.SourceListItem[this.SourceField.InternalName];
            this.TargetListItem[this.TargetField.RelatedField] = this.SourceListItem[this.SourceField.RelatedField];
            SPBusinessDataField targetField = this.TargetField as SPBusinessDataField;

            string[] targetNames = targetField.GetSecondaryFieldsNames();
            if (targetNames.Length != 0)
            {
                // The SecondaryFieldsWssStaticNames metadata is URL-decoded and split on spaces.
                // The loop reads entries from index j upward, where j is the number of secondary
                // names. For example, with 2 secondary names it uses entries 2 and 3 of each list,
                // so each decoded list must hold at least 2j entries or indexing throws. Source
                // and target names are paired by position.
                string[] targetWssStaticNames = System.Web.HttpUtility.UrlDecode(FieldUtility.GetFieldMetaValue(this.TargetField, "SecondaryFieldsWssStaticNames")).Split(' ');
                string[] sourceWssStaticNames = System.Web.HttpUtility.UrlDecode(FieldUtility.GetFieldMetaValue(this.SourceField, "SecondaryFieldsWssStaticNames")).Split(' ');
                for (int i = 0, j = targetNames.Length; i < j; i++)
                {
                    this.TargetListItem[targetWssStaticNames[i + j]] = this.SourceListItem[sourceWssStaticNames[i + j]];
                }
            }
        }

        /// <summary>
        /// Returns true whenever the target is not a taxonomy field. Otherwise both fields must
        /// share a TermSetId, and MatchLookupField must accept them.
        /// </summary>
        private bool MatchManagedMetadata(SPField source, SPField target)
        {
            TaxonomyField sourceField = source as TaxonomyField;
            TaxonomyField targetField = target as TaxonomyField;

            if (targetField == null)
            {
                return true;
            }

            return sourceField.TermSetId == targetField.TermSetId && MatchLookupField(source, target);
        }

        /// <summary>
        /// Returns true when the target is not a lookup. A multi-value source into a single-value
        /// target is rejected; otherwise the lookup field, web and list must all be equal. A single
        /// value into a multi-value target is accepted.
        /// </summary>
        private bool MatchLookupField(SPField source, SPField target)
        {
            SPFieldLookup sourceField = source as SPFieldLookup;
            SPFieldLookup targetField = target as SPFieldLookup;
            if (targetField == null)
            {
                return true;
            }

            if (sourceField.AllowMultipleValues && !targetField.AllowMultipleValues)
            {
                return false;
            }

            return sourceField.LookupField == targetField.LookupField && sourceField.LookupWebId == targetField.LookupWebId && sourceField.LookupList == targetField.LookupList;
        }
        #endregion

        #region static method

        /// <summary>
        /// check current two fields can paste value 
        /// </summary>
        /// <param name="sourceField">the field which content will be copyed </param>
        /// <param name="targetField">the field which content will be paste</param>
        /// <returns>trur if value can be copy,false invalid</returns>
        public static bool CanCopy(SPField sourceField, SPField targetField)
        {
            bool canCopy = false;
            // Only Invalid-type sources are considered here; any other source type returns false.
            if (sourceField.Type == SPFieldType.Invalid)
            {
                string sourceTypeAsString = sourceField.TypeAsString;
                string targetTypeAsString = targetField.TypeAsString;
                switch (sourceTypeAsString)
                {
                    case CascadedLookupFullName:
                    case MultiCascadedLookupFullName:
                        // Cascaded to cascaded requires the same lookup web, list and field. A
                        // multi-value target accepts either kind of source, but a single-value
                        // target accepts only a single-value source. For example, multi into
                        // single returns false, and single into multi returns true.
                        if (targetTypeAsString == CascadedLookupFullName || targetTypeAsString == MultiCascadedLookupFullName)
                        {
                            SPFieldLookup sf = sourceField as SPFieldLookup;
                            SPFieldLookup tf = targetField as SPFieldLookup;
                            if (tf.LookupWebId == sf.LookupWebId
                                && tf.LookupList == sf.LookupList
                                && tf.LookupField == sf.LookupField)
                            {
                                if (tf.AllowMultipleValues)
                                {
                                    canCopy = true;
                                }
                                else
                                {
                                    if (!sf.AllowMultipleValues)
                                    {
                                        canCopy = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A non-cascaded target is judged only by its SPFieldType: text and
                            // note always, choice and multi-choice only with fill-in enabled, and
                            // an Invalid target only if it is the discussion column.
                            switch (targetField.Type)
                            {
                                case SPFieldType.Text:
                                case SPFieldType.Note:
                                    canCopy = true;
                                    break;
                                case SPFieldType.Choice:
                                    canCopy = (targetField as SPFieldChoice).FillInChoice;
                                    break;
                                case SPFieldType.MultiChoice:
                                    canCopy = (targetField as SPFieldMultiChoice).FillInChoice;
                                    break;
                                case SPFieldType.Invalid:
                                    canCopy = (targetField.TypeAsString == DiscussionColumnFullName);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case CrosssiteLookupFullName:
                    case MultiCrosssiteLookupFullName:
                        // This uses the same rules as the cascaded case, applied to the cross-site
                        // family. A target from the other lookup family does not match by type
                        // string and falls through to the fallback switch.
                        if (targetTypeAsString == CrosssiteLookupFullName || targetTypeAsString == MultiCrosssiteLookupFullName)
                        {
                            SPFieldLookup sf = sourceField as SPFieldLookup;
                            SPFieldLookup tf = targetField as SPFieldLookup;
                            if (tf.LookupWebId == sf.LookupWebId
                                && tf.LookupList == sf.LookupList
                                && tf.LookupField == sf.LookupField)
                            {
                                if (tf.AllowMultipleValues)
                                {
                                    canCopy = true;
                                }
                                else
                                {
                                    if (!sf.AllowMultipleValues)
                                    {
                                        canCopy = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            switch (targetField.Type)
                            {
                                case SPFieldType.Text:
                                case SPFieldType.Note:
                                    canCopy = true;
                                    break;
                                case SPFieldType.Choice:
                                    canCopy = (targetField as SPFieldChoice).FillInChoice;
                                    break;
                                case SPFieldType.MultiChoice:
                                    canCopy = (targetField as SPFieldMultiChoice).FillInChoice;
                                    break;
                                case SPFieldType.Invalid:
                                    canCopy = (targetField.TypeAsString == DiscussionColumnFullName);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;

                    case HtmlFieldFullName:
                    case LinkFieldFullName:
                    case PublishingImageFieldType:
                    case ImageFieldFullName:
                    case PublishingHyperlinkFieldType:
                    case PublishingHTMLFieldType:
                        // An identical type string is always accepted; a Note target is accepted
                        // only in EnhancedRichText mode.
                        if (targetTypeAsString == sourceTypeAsString)
                        {
                            canCopy = true;
                        }
                        else if (targetField.Type == SPFieldType.Note)
                        {
                            SPFieldMultiLineText multiField = targetField as SPFieldMultiLineText;
                            var multiType = GetMultipleLineTextFieldType(multiField);
                            if (multiType == MultipleLineTextType.EnhancedRichText)
                            {
                                canCopy = true;
                            }

                        }
                        break;

                    case ManagedMetaDataFieldType:
                    case ManagedMetaDataFieldMultiType:
                        // Metadata pairs are accepted only when
                        // ProjectGlobal.CurrentIsSharePointServer is true; otherwise canCopy stays
                        // false.
                        if (ProjectGlobal.CurrentIsSharePointServer)
                        {
                            canCopy = IsMetaDataCanCopy(sourceField, targetField);
                        }
                        break;
                    case BusinessDataType:
                        // Identical business-data types must also agree on EntityNamespace,
                        // EntityName and BdcFieldName. A mismatch in any of these returns false,
                        // even though the type strings are equal.
                        if (targetTypeAsString == sourceTypeAsString)
                        {
                            SPBusinessDataField sourceDataField = sourceField as SPBusinessDataField;
                            SPBusinessDataField targetDataField = targetField as SPBusinessDataField;
                            if (sourceDataField.EntityNamespace == targetDataField.EntityNamespace
                                && sourceDataField.BdcFieldName == targetDataField.BdcFieldName
                                && sourceDataField.EntityName == targetDataField.EntityName)
                            {
                                canCopy = true;
                            }
                        }
                        else if (targetField.Type == SPFieldType.Text || targetField.Type == SPFieldType.Note
                            || (targetField.Type == SPFieldType.Choice && (targetField as SPFieldChoice).FillInChoice)
                            || (targetField.Type == SPFieldType.MultiChoice && (targetField as SPFieldMultiChoice).FillInChoice))
                        {
                            canCopy = true;
                        }
                        break;
                    default:
                        if (targetTypeAsString == sourceTypeAsString)
                        {
                            canCopy = true;
                        }
                        break;
                }

            }

            return canCopy;
        }

        /// <summary>
        /// A same-type or multi-value metadata target needs an equal TermSetId, and must not
        /// receive multiple values into a single-value field. Its lookup field, web and list must
        /// match, and if the target is not a lookup the result stays false. Other targets pass only
        /// if they are text, note, or fill-in choice. For example, a single-value source into a
        /// multi-value target of the same term set and lookup returns true.
        /// </summary>
        private static bool IsMetaDataCanCopy(SPField sourceField, SPField targetField)
        {
            bool canCopy = false;
            string sourceTypeAsString = sourceField.TypeAsString;
            string targetTypeAsString = targetField.TypeAsString;
            if (sourceTypeAsString == targetTypeAsString || targetTypeAsString == ManagedMetaDataFieldMultiType)
            {
                TaxonomyField sf = sourceField as TaxonomyField;
                TaxonomyField tf = targetField as TaxonomyField;
                SPFieldLookup asl = sourceField as SPFieldLookup;
                SPFieldLookup tsl = targetField as SPFieldLookup;

                if (sf.TermSetId == tf.TermSetId)
                {
                    if (tsl != null)
                    {
                        if (asl.AllowMultipleValues && !tsl.AllowMultipleValues)
                        {
                            canCopy = false;

                        }
                        else
                        {
                            if (asl.LookupField == tsl.LookupField
                                && asl.LookupWebId == tsl.LookupWebId
                                && asl.LookupList == tsl.LookupList)
                            {
                                canCopy = true;
                            }
                        }
                    }
                }
            }
            else
                if (targetField.Type == SPFieldType.Text || targetField.Type == SPFieldType.Note ||
                    (targetField.Type == SPFieldType.Choice && (targetField as SPFieldChoice).FillInChoice) ||
                    (targetField.Type == SPFieldType.MultiChoice && (targetField as SPFieldMultiChoice).FillInChoice))
                {
                    canCopy = true;
                }

            return canCopy;
        }

        #endregion
    }
}
