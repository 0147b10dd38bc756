/*
 * Copies one source item's field value into a target item for field types that need special
 * handling, choosing the path from the source field's type name. Lookup types are either copied
 * directly when both fields share a type or handed to LookupFieldSyncer. HTML, image and link
 * values go only into a field of the same type or an enhanced rich text note. Business data and
 * managed metadata values become display text in text or note targets, or are copied field by
 * field into a matching field of the same kind. Any other type is copied only when both fields
 * show the same type display name, and unmatched combinations write nothing.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Taxonomy;
using System;
using System.Reflection;
using System.Web;
using ElriFen.ListTransfer.ItemCopy.Model;
namespace ElriFen.ListTransfer.ItemCopy.Synchronizer
{
    public class InvalidFieldSyncer : FieldSyncer
    {
        /// <summary>
        /// Type names compared with TypeAsString; the first four are the single and multi-value
        /// cascaded and cross-site lookup types.
        /// </summary>
        private const string CascadedLookup = "Rentanor.SharePoint.LookupPro.CascadedLookup";
        private const string CrosssiteLookup = "Rentanor.SharePoint.LookupPro.CrossSiteLookup";
        private const string MultiCascadedLookup = "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi";
        private const string MultiCrosssiteLookup = "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi";
        private const string HtmlField = "HTML";
        private const string ImageField = "Image";
        private const string LinkField = "Link";
        private const string SPBusinessDataField = "BusinessData";
        private const string TaxonomyField = "TaxonomyFieldType";
        private const string TaxonomyFieldMulti = "TaxonomyFieldTypeMulti";
        public InvalidFieldSyncer()
        {
        }
        public InvalidFieldSyncer(SPListItem sourceItem, SPField sourceField, SPListItem targetItem, SPField targetField) : base(sourceItem, sourceField, targetItem, targetField)
        {
        }
        public override void Sync()
        {
            string sourceFieldTypeName = base.SourceField.TypeAsString;
            string targetFieldTypeName = base.TargetField.TypeAsString;
            switch (sourceFieldTypeName)
            {
            case CascadedLookup:
            case CrosssiteLookup:
            case MultiCascadedLookup:
            case MultiCrosssiteLookup:
                {
                    SPFieldLookup sourceLookupField = base.SourceField as SPFieldLookup;
                    // Same type on both sides: the stored value is copied only when
                    // LookupFieldSyncer.CanSync accepts the pair, otherwise nothing is written.
                    if (sourceFieldTypeName == targetFieldTypeName)
                    {
                        SPFieldLookup targetLookupField = base.TargetField as SPFieldLookup;
                        if (LookupFieldSyncer.CanSync(sourceLookupField, targetLookupField))
                        {
                            base.TargetItem[base.TargetField.InternalName] = base.SourceItem[base.SourceField.InternalName];
                        }
                    }
                    else
                    {
                        // A different target type hands the whole conversion to a
                        // LookupFieldSyncer built on the same items.
                        LookupFieldSyncer lookupSyncer = new LookupFieldSyncer(base.SourceItem, sourceLookupField, base.TargetItem, base.TargetField);
                        lookupSyncer.Sync();
                    }
                }
                break;
            case HtmlField:
            case ImageField:
            case LinkField:
                if (targetFieldTypeName == sourceFieldTypeName)
                {
                    base.TargetItem[base.TargetField.InternalName] = base.SourceItem[base.SourceField.InternalName];
                }
                else
                {
                    // A differing target gets the stored value only if it is a note field whose
                    // GetMultipleLineTextFieldType result is EnhancedRichText; any other target is
                    // skipped.
                    if (base.TargetField.Type == SPFieldType.Note)
                    {
                        SPFieldMultiLineText targetTextField = base.TargetField as SPFieldMultiLineText;
                        MultipleLineTextType textFieldType = GetMultipleLineTextFieldType(targetTextField);
                        if (textFieldType == MultipleLineTextType.EnhancedRichText)
                        {
                            base.TargetItem[base.TargetField.InternalName] = base.SourceItem[base.SourceField.InternalName];
                        }
                    }
                }
                break;
            case SPBusinessDataField:
                // Text and note targets get display text, a business data target goes through
                // SyncBusinessDataField, and other targets are skipped.
                if (base.TargetField.Type == SPFieldType.Note || base.TargetField.Type == SPFieldType.Text)
                {
                    this.InternalSync();
                }
                else if (targetFieldTypeName == SPBusinessDataField)
                {
                    this.SyncBusinessDataField();
                }
                break;
            case TaxonomyField:
            case TaxonomyFieldMulti:
                // Unlike the business data case, every other target goes to SyncTaxonomyField,
                // which writes nothing unless the target is a matching taxonomy field.
                if (base.TargetField.Type == SPFieldType.Note || base.TargetField.Type == SPFieldType.Text)
                {
                    this.InternalSync();
                }
                else
                {
                    this.SyncTaxonomyField();
                }
                break;
            default:
                // Fallback compares TypeDisplayName rather than TypeAsString and copies the stored
                // value unconverted.
                if (base.TargetField.TypeDisplayName == base.SourceField.TypeDisplayName)
                {
                    base.TargetItem[base.TargetField.InternalName] = base.SourceItem[base.SourceField.InternalName];
                }
                break;
            }
        }
        /// <summary>
        /// Stores the text GetFieldValueAsText produces for the source value, not the stored value
        /// itself.
        /// </summary>
        private void InternalSync()
        {
            base.TargetItem[base.TargetField.InternalName] = base.SourceField.GetFieldValueAsText(base.SourceItem[base.SourceField.InternalName]);
        }
        /// <summary>
        /// After CanTwoFieldsCopy accepts the pair, copies the business data value by field Id, the
        /// related field by its name, then each secondary field named in the target's
        /// SecondaryFieldsWssStaticNames attribute.
        /// </summary>
        private void SyncBusinessDataField()
        {
            SPBusinessDataField sourceBDField = base.SourceField as SPBusinessDataField;
            SPBusinessDataField targetBDField = base.TargetField as SPBusinessDataField;
            if (this.CanTwoFieldsCopy(sourceBDField, targetBDField))
            {
                base.TargetItem[targetBDField.Id] = base.SourceItem[base.SourceField.Id];
                base.TargetItem[targetBDField.RelatedField] = base.SourceItem[base.SourceField.RelatedField];
                string[] targetSecondaryFieldsNames = targetBDField.GetSecondaryFieldsNames();
                if (targetSecondaryFieldsNames.Length > 0)
                {
                    string secondaryFieldsName = GetFieldMetaValue(targetBDField, "SecondaryFieldsWssStaticNames");
                    // The attribute is URL-decoded and split on single spaces.
                    string[] names = HttpUtility.UrlDecode(secondaryFieldsName).Split(new char[]
                    {
                        ' '
                    });
                    // Only entries from index middle onward are read, one per secondary field.
                    // Example: with two secondary fields the loop reads names[2] and names[3],
                    // copying each whose static name exists on the source item under that same
                    // name.
                    int middle = targetSecondaryFieldsNames.Length;
                    for (int i = 0, n = targetSecondaryFieldsNames.Length; i < n; i++)
                    {
                        if (base.SourceItem.Fields.ContainsFieldWithStaticName(names[i + middle]))
                        {
                            base.TargetItem[names[i + middle]] = base.SourceItem[names[i + middle]];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads a field attribute by invoking the field's non-public GetFieldAttributeValue method
        /// through reflection; InvokeMember throws MissingMethodException when no such method is
        /// found.
        /// </summary>
        public static string GetFieldMetaValue(SPField field, string attrName)
        {
            object result = field.GetType().InvokeMember("GetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod, null, field, new object[]
            {
                attrName
            });
            return System.Convert.ToString(result);
        }
        /// <summary>
        /// Both casts must succeed, and the fields must have equal Profile and BdcFieldName values.
        /// </summary>
        private bool CanTwoFieldsCopy(SPBusinessDataField sourceBDField, SPBusinessDataField targetBDField)
        {
            return sourceBDField != null && targetBDField != null && sourceBDField.Profile.Equals(targetBDField.Profile) && sourceBDField.BdcFieldName.Equals(targetBDField.BdcFieldName);
        }
        /// <summary>
        /// Writes nothing unless MatchManagedMetadata accepts the pair. Because MatchLookupField
        /// rejects a multi-value source with a single-value target, differing multiplicity here
        /// means a single-value source and a multi-value target, so the one term is wrapped in the
        /// target's collection.
        /// </summary>
        private void SyncTaxonomyField()
        {
            TaxonomyField sourceManagedField = base.SourceField as TaxonomyField;
            TaxonomyField targetManagedField = base.TargetField as TaxonomyField;
            if (this.MatchManagedMetadata(sourceManagedField, targetManagedField))
            {
                if (targetManagedField.AllowMultipleValues == sourceManagedField.AllowMultipleValues)
                {
                    SetValueForTaxonomyField(base.TargetItem, base.TargetField, base.SourceItem[base.SourceField.InternalName]);
                }
                else
                {
                    // A null or non-term source value writes nothing.
                    TaxonomyFieldValue sourceValue = base.SourceItem[base.SourceField.Id] as TaxonomyFieldValue;
                    if (sourceValue != null)
                    {
                        // An empty target starts from a new value collection for the target field.
                        TaxonomyFieldValueCollection tcollection = base.TargetItem[base.TargetField.InternalName] as TaxonomyFieldValueCollection ?? new TaxonomyFieldValueCollection(base.TargetField);
                        // Clearing first leaves the target holding only the copied term.
                        tcollection.Clear();
                        tcollection.Add(base.SourceItem[base.SourceField.Id] as TaxonomyFieldValue);
                        SetValueForTaxonomyField(base.TargetItem, base.TargetField, tcollection);
                    }
                }
            }
        }
        /// <summary>
        /// Writes through the field whose Guid is stored in the field's TextField custom property,
        /// not through the taxonomy field itself.
        /// </summary>
        private static void SetValueForTaxonomyField(SPListItem item, SPField field, object value)
        {
            item[new Guid(field.GetCustomProperty("TextField").ToString())] = value;
        }
        private bool MatchManagedMetadata(SPField source, SPField target)
        {
            TaxonomyField sourceManagedField = source as TaxonomyField;
            TaxonomyField targetManagedField = target as TaxonomyField;
            // A target that is not a taxonomy field does not match; otherwise the term set and the lookup
            // settings must both match.
            return targetManagedField != null && (sourceManagedField.TermSetId == targetManagedField.TermSetId && this.MatchLookupField(source, target));
        }
        /// <summary>
        /// Example: a single-value source and a multi-value target on the same lookup column, web
        /// and list return true, which leads SyncTaxonomyField to its wrapping branch; a target
        /// that is not a lookup field passes.
        /// </summary>
        private bool MatchLookupField(SPField source, SPField target)
        {
            SPFieldLookup sourceLookup = source as SPFieldLookup;
            SPFieldLookup targetLookup = target as SPFieldLookup;
            if (targetLookup != null)
            {
                if (sourceLookup.AllowMultipleValues && !targetLookup.AllowMultipleValues)
                {
                    return false;
                }
                else
                {
                    return sourceLookup.LookupField == targetLookup.LookupField && sourceLookup.LookupWebId == targetLookup.LookupWebId && sourceLookup.LookupList == targetLookup.LookupList;
                }
            }
            else
            {
                return true;
            }
        }
    }
}
