/*
 * Builds the column lists and default column maps used to pair fields of a source list with fields
 * of a target list. Every decision about which fields qualify or can sync goes through the
 * ColumnMappingRule singleton. The predefined keys in ColumnMap.PredefinedFields are also used,
 * and the empty key serves as a "no column" placeholder. Source fields come from a lazy filter
 * over SourceList.Fields, so each method reads the list afresh. Either list may be null, and each
 * method then falls back to predefined or placeholder entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.ItemCopy.Model;
using ElriFen.ListTransfer.Common;
using ElriFen.ListTransfer.ItemCopy;

namespace ElriFen.ListTransfer.ColumnMapping
{
    public class ColumnMappingDataProvider
    {
        /// <summary>
        /// Filled on first read of MappingRule from ColumnMappingRule.Instance and then reused, so
        /// all rule checks in this provider go through that one object.
        /// </summary>
        private ColumnMappingRule mappingRule;

        private SPList sourceSPList;

        /// <summary>
        /// List to be transferred.
        /// </summary>
        public SPList SourceList
        {
            get
            {
                return sourceSPList;
            }
            private set
            {
                sourceSPList = value;
            }
        }

        private SPList targetSPList;

        /// <summary>
        /// Target list.
        /// </summary>
        public SPList TargetList
        {
            get
            {
                return targetSPList;
            }
            private set
            {
                targetSPList = value;
            }
        }

        private ColumnMappingRule MappingRule
        {
            get
            {
                if (mappingRule == null)
                {
                    mappingRule = ColumnMappingRule.Instance;
                }
                return mappingRule;
            }
        }

        /// <summary>
        /// Leaves both lists null; the source methods then return only predefined entries, and
        /// target lookups add nothing beyond the placeholder.
        /// </summary>
        public ColumnMappingDataProvider() { }

        public ColumnMappingDataProvider(SPList sourceList, SPList targetList)
        {
            this.SourceList = sourceList;
            this.TargetList = targetList;
        }

        /// <summary>
        /// Get all valid fields from source list.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Column> GetSourceFields()
        {
            List<Column> result = new List<Column>();

            // Only the predefined entry whose key equals ColumnMap.EmptyFieldInternalName is taken
            // here, so the result always contains a "no column" choice alongside the valid source
            // fields.
            AddPredifinedSourceItems(result);

            var fields = GetValidateSourceFields();

            foreach (var item in fields)
            {
                result.Add(new Column(item));
            }

            result.Sort();
            return result;
        }

        /// <summary>
        /// Get all valid fields from target list.
        /// </summary>
        /// <param name="sourceFieldInternalName"></param>
        /// <returns></returns>
        public IEnumerable<Column> GetValidateTargetField(string sourceFieldInternalName)
        {
            List<Column> result = new List<Column>();

            // The placeholder is always present, so a caller can clear a mapping even when no
            // target field fits or either list is null.
            AddEmptyItem(result);

            if (sourceFieldInternalName != ColumnMap.EmptyFieldInternalName
                && (SourceList != null))
            {
                // Matching is by exact, case-sensitive InternalName. A name not found among the
                // source list's fields is taken to be a predefined key and is checked with the
                // predefined-field rule instead.
                if (SourceList.Fields.Contains<SPField>(p => sourceFieldInternalName.Equals(p.InternalName)))
                {
                    DealWithNormalField(sourceFieldInternalName, result);
                }
                else
                {
                    DealWithSpecialField(sourceFieldInternalName, result);
                }
            }

            result.Sort();
            return result;
        }

        /// <summary>
        /// Gets the default column mapping.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ColumnMap> GetDefaultColumnMapping()
        {
            List<ColumnMap> result = new List<ColumnMap>();

            var fields = GetValidateSourceFields();
            // Predefined maps are added first, each with an empty target. GetValidateSourceFields
            // is lazy, so the source fields are read only when the loop below enumerates them.
            AddPredefinedMapping(result);

            if (TargetList != null)
            {
                foreach (var sourceField in fields)
                {
                    if (MappingRule.CanBeDefaultMappingSource(sourceField))
                    {
                        // Pairing is by display title, ignoring case, and takes the first target
                        // match. A source field whose title matches nothing in the target list
                        // gets no map at all.
                        var targetField = TargetList.Fields.FindFirstOrDefault<SPField>(p => p.Title.Equals(sourceField.Title, StringComparison.OrdinalIgnoreCase));
                        if (targetField != null)
                        {
                            // The map starts with an empty target and keeps it when the rule says
                            // the two fields cannot sync. A title match between incompatible
                            // fields therefore still yields a row, just an unmapped one.
                            ColumnMap cm = new ColumnMap(sourceField.InternalName, ColumnMap.EmptyFieldInternalName);
                            if (MappingRule.CanTwoFieldsSync(sourceField, targetField))
                            {
                                cm.TargetInternalName = targetField.InternalName;
                                cm.Reversible = false;
                            }
                            result.Add(cm);
                        }
                    }
                }
            }
            else
            {
                // With no target list, every eligible source field gets a row with an empty
                // target.
                foreach (var sourceField in fields)
                {
                    if (MappingRule.CanBeDefaultMappingSource(sourceField))
                    {
                        ColumnMap cm = new ColumnMap(sourceField.InternalName, ColumnMap.EmptyFieldInternalName);
                        cm.Reversible = false;
                        result.Add(cm);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get columns wich have same title and type in source list and target list. 
        /// </summary>
        /// <returns></returns>
        internal List<ColumnMap> GetColumnsWithSameTitleAndType()
        {
            List<ColumnMap> result = new List<ColumnMap>();

            var fields = GetValidateSourceFields();
            AddPredefinedMapping(result);

            if (TargetList != null)
            {
                foreach (var sourceField in fields)
                {
                    if (MappingRule.CanBeDefaultMappingSource(sourceField))
                    {
                        var targetField = TargetList.Fields.FindFirstOrDefault<SPField>(p => p.Title.Equals(sourceField.Title, StringComparison.OrdinalIgnoreCase));
                        if (targetField != null)
                        {
                            ColumnMap cm = new ColumnMap(sourceField.InternalName, ColumnMap.EmptyFieldInternalName);
                            // Unlike GetDefaultColumnMapping, a title match is kept only when the
                            // field types are equal, and mismatched pairs are dropped rather than
                            // added with an empty target. With no target list, only the predefined
                            // maps are returned.
                            if (MappingRule.AreFieldsTypeEqual(sourceField, targetField))
                            {
                                cm.TargetInternalName = targetField.InternalName;
                                cm.Reversible = false;
                                result.Add(cm);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds every predefined key except the empty placeholder as a source with an empty target.
        /// </summary>
        private void AddPredefinedMapping(List<ColumnMap> result)
        {
            foreach (var item in ColumnMap.PredefinedFields)
            {
                if (item.Key != ColumnMap.EmptyFieldInternalName)
                {
                    result.Add(new ColumnMap(item.Key, ColumnMap.EmptyFieldInternalName, false));
                }
            }
        }

        private void AddPredifinedSourceItems(List<Column> items)
        {
            foreach (var item in ColumnMap.PredefinedFields)
            {
                if (item.Key == ColumnMap.EmptyFieldInternalName)
                {
                    items.Add(new Column(item.Key, item.Value));
                }
            }
        }

        private void AddEmptyItem(List<Column> items)
        {
            items.Add(new Column(ColumnMap.EmptyFieldInternalName, ColumnMap.PredefinedFields[ColumnMap.EmptyFieldInternalName]));
        }

        /// <summary>
        /// Iterator method: nothing is read until enumeration, and each enumeration walks
        /// SourceList.Fields again. A null SourceList yields no fields.
        /// </summary>
        private IEnumerable<SPField> GetValidateSourceFields()
        {
            if (SourceList != null)
            {
                foreach (SPField field in SourceList.Fields)
                {
                    if (MappingRule.IsValideSourceField(field))
                    {
                        yield return field;
                    }
                }
            }
        }

        private void DealWithNormalField(string sourceFieldInternalName, List<Column> targetItems)
        {
            // The name is known to exist here because the caller checked SourceList.Fields first.
            // Every target field that the rule lets sync with it is offered, with no title
            // matching.
            SPField sourceField = SourceList.Fields.GetFieldByInternalName(sourceFieldInternalName);

            if (TargetList != null)
            {
                foreach (SPField targetField in TargetList.Fields)
                {
                    if (MappingRule.CanTwoFieldsSync(sourceField, targetField))
                    {
                        targetItems.Add(new Column(targetField));
                    }
                }
            }
        }

        /// <summary>
        /// Deal with special field, like content type.
        /// </summary>
        /// <param name="sourceFieldInternalName"></param>
        /// <param name="targetItems"></param>
        private void DealWithSpecialField(string sourceFieldInternalName, List<Column> targetItems)
        {
            // No source SPField exists for a predefined key, so the key string itself is passed to
            // the rule for each target field.
            if(TargetList != null)
            {
                foreach (SPField targetField in TargetList.Fields)
                {
                    if (MappingRule.CanSyncWithPredifinedField(sourceFieldInternalName, targetField))
                    {
                        targetItems.Add(new Column(targetField));
                    }
                }
            }
        }
    }
}
