using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.ItemCopy;

namespace ElriFen.ListTransfer.ColumnMapping
{
    /// <summary>
    /// Which columns can be copied from and into, and which pairs can be mapped. A column's identity is its field
    /// class name ("SPFieldText"), or for built-in columns the identity that BuiltInColumns gives it ("Author",
    /// "ContentType"...). Columns of the same identity map to each other; a plain column also maps to the other
    /// types that its field syncer writes (text and note for most, the numbers among themselves, choices).
    /// </summary>
    internal class ColumnMappingRule
    {
        private static readonly ColumnMappingRule instance = new ColumnMappingRule();

        private static readonly Dictionary<SPFieldType, SPFieldType[]> syncedTypes = new Dictionary<SPFieldType, SPFieldType[]>
        {
            { SPFieldType.Text, new[] { SPFieldType.Text, SPFieldType.Note } },
            { SPFieldType.Note, new[] { SPFieldType.Note } },
            { SPFieldType.Choice, new[] { SPFieldType.Choice, SPFieldType.MultiChoice, SPFieldType.Text, SPFieldType.Note } },
            { SPFieldType.OutcomeChoice, new[] { SPFieldType.Choice, SPFieldType.MultiChoice, SPFieldType.Text, SPFieldType.Note } },
            { SPFieldType.MultiChoice, new[] { SPFieldType.MultiChoice } },
            { SPFieldType.Integer, new[] { SPFieldType.Integer, SPFieldType.Number, SPFieldType.Currency, SPFieldType.Text, SPFieldType.Note } },
            { SPFieldType.Number, new[] { SPFieldType.Number, SPFieldType.Currency, SPFieldType.Text, SPFieldType.Note } },
            { SPFieldType.Currency, new[] { SPFieldType.Currency, SPFieldType.Number, SPFieldType.Text, SPFieldType.Note } },
            { SPFieldType.DateTime, new[] { SPFieldType.DateTime, SPFieldType.Text, SPFieldType.Note } },
            { SPFieldType.Boolean, new[] { SPFieldType.Boolean, SPFieldType.Text, SPFieldType.Note } },
        };

        private ColumnMappingRule()
        {
        }

        public static ColumnMappingRule Instance
        {
            get { return instance; }
        }

        /// <summary>A column shown as a source: not hidden, readable in its list, and holding a value of its own.</summary>
        public bool IsValideSourceField(SPField field)
        {
            if (field == null || field.Hidden)
            {
                return false;
            }
            if (BuiltInColumns.IsBuitInColumn(field))
            {
                return !string.IsNullOrEmpty(BuiltInColumns.GetSourceIdentity(field));
            }
            return !field.ReadOnlyField || field.Type == SPFieldType.Calculated;
        }

        /// <summary>A column mapped by title without the user asking: a plain column, or a built-in one that stands for
        /// a plain field type and can be written (Title); metadata (Author, Created...) is mapped only on request.</summary>
        public bool CanBeDefaultMappingSource(SPField field)
        {
            if (!IsValideSourceField(field))
            {
                return false;
            }
            if (BuiltInColumns.IsBuitInColumn(field))
            {
                return field.Id != SPBuiltInFieldId.FileLeafRef
                    && BuiltInColumns.GetTargetIdentity(field).StartsWith("SPField", StringComparison.Ordinal);
            }
            return true;
        }

        /// <summary>The source's values can be written into the target column.</summary>
        public bool CanTwoFieldsSync(SPField sourceField, SPField targetField)
        {
            if (!IsValideSourceField(sourceField) || !IsValidTargetField(targetField))
            {
                return false;
            }
            string sourceIdentity = SourceIdentity(sourceField);
            if (sourceIdentity == TargetIdentity(targetField))
            {
                return true;
            }
            if (!sourceIdentity.StartsWith("SPField", StringComparison.Ordinal))
            {
                return false;
            }
            SPFieldType[] types;
            return syncedTypes.TryGetValue(SourceValueType(sourceField), out types) && Array.IndexOf(types, targetField.Type) >= 0;
        }

        /// <summary>Both columns are of the same kind and the target can be written.</summary>
        public bool AreFieldsTypeEqual(SPField sourceField, SPField targetField)
        {
            return IsValideSourceField(sourceField) && IsValidTargetField(targetField)
                && SourceIdentity(sourceField) == TargetIdentity(targetField);
        }

        /// <summary>The predefined link sources (web, list and item links) go into hyperlink and text columns.</summary>
        public bool CanSyncWithPredifinedField(string sourceFieldInternalName, SPField targetField)
        {
            bool isLink = sourceFieldInternalName == ColumnMap.WebLinkFieldInternalName
                || sourceFieldInternalName == ColumnMap.ListLinkFieldInternalName
                || sourceFieldInternalName == ColumnMap.ItemLinkFieldInternalName;
            if (!isLink || !IsValidTargetField(targetField))
            {
                return false;
            }
            return targetField.Type == SPFieldType.URL || targetField.Type == SPFieldType.Text || targetField.Type == SPFieldType.Note;
        }

        private static bool IsValidTargetField(SPField field)
        {
            if (field == null || field.Hidden)
            {
                return false;
            }
            if (BuiltInColumns.IsBuitInColumn(field))
            {
                return !string.IsNullOrEmpty(BuiltInColumns.GetTargetIdentity(field));
            }
            return !field.ReadOnlyField;
        }

        private static string SourceIdentity(SPField field)
        {
            return BuiltInColumns.IsBuitInColumn(field) ? BuiltInColumns.GetSourceIdentity(field) : field.GetType().Name;
        }

        private static string TargetIdentity(SPField field)
        {
            return BuiltInColumns.IsBuitInColumn(field) ? BuiltInColumns.GetTargetIdentity(field) : field.GetType().Name;
        }

        /// <summary>The type of the values a column gives: a calculated column gives its output type.</summary>
        private static SPFieldType SourceValueType(SPField field)
        {
            SPFieldCalculated calculated = field as SPFieldCalculated;
            return calculated != null ? calculated.OutputType : field.Type;
        }
    }
}
