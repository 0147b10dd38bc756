/*
 * Produces the values a cascaded lookup offers. A list query is built from the parent fields'
 * filter values and, optionally, a view's filter and sort, then each item's lookup field becomes
 * an (item id, text) pair. GetLookupValuesExAsJson opens the source web, calls GetLookupValues,
 * and returns the encoded values plus a flag as JSON in a LookupValueEx. If the filtered query is
 * empty and the parameter allows it, GetLookupValues reruns the query with only the view applied
 * and sets that flag. GetFilterValues collects the distinct values each filter field takes across
 * the source list.
 */
using ElriFen.CrossSiteLookup.Service;
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;

using ElriFen.CrossSiteLookup;
using ElriFen.CrossSiteLookup.Utilities;

namespace ElriFen.CascadedLookup.Service
{
    class CascadedLookupValueService : CrossSiteLookupValueService
    {
        /// <summary>
        /// Get <see cref="LookupValue"/> mapping to the <seealso cref="LookupParameter"/>.
        /// The result is a JSON string of a <see cref="LookupValueEx"/> holding the encoded values
        /// and whether all items are shown because none matched the filter.
        /// </summary>
        /// <param name="lookupParam">the lookup parameter describing the source list and the filter.</param>
        /// <returns>the serialized <see cref="LookupValueEx"/>.</returns>
        public string GetLookupValuesExAsJson(LookupParameter lookupParam)
        {
            // Stay null and false when lookupParam is null, so the JSON then carries an encoded
            // null list and ShowAllItem false.
            List<LookupValue> lookupValues = null;
            bool showAllItem = false;
            if (lookupParam != null)
            {
                SPSite site = SPContext.Current.Site;
                SPWeb web;
                SPList srcList;

                // The request's own site is reused when it already is the lookup site. It is not
                // disposed here, because it belongs to the request context. Only the web opened
                // from it is disposed.
                if (site.ID == lookupParam.LookupSiteId)
                {
                    // site context is the same to the Site of context.Web
                    web = site.OpenWeb(lookupParam.LookupWebId);
                    try
                    {
                        srcList = web.Lists[lookupParam.LookupListId];
                        // uint.MaxValue as row limit asks for every matching item.
                        lookupValues = GetLookupValues(srcList, lookupParam, uint.MaxValue, out showAllItem);
                    }
                    finally
                    {
                        if (web != null)
                        {
                            web.Dispose();
                        }
                    }
                }
                else
                {
                    // open the lookup site separately
                    using (SPSite lookupSite = new SPSite(lookupParam.LookupSiteId))
                    {
                        web = lookupSite.OpenWeb(lookupParam.LookupWebId);
                        try
                        {
                            srcList = web.Lists[lookupParam.LookupListId];
                            lookupValues = GetLookupValues(srcList, lookupParam, uint.MaxValue, out showAllItem);
                        }
                        finally
                        {
                            if (web != null)
                            {
                                web.Dispose();
                            }
                        }
                    }
                }
            }

            LookupValueEx result = new LookupValueEx()
            {
                ShowAllItem = showAllItem,
                Result = LookupUtility.LookupValueEncode(lookupValues),
            };

            return JsonSerializer<LookupValueEx>.Serialize(result);
        }

        /// <summary>
        /// Runs the filtered query first. The unfiltered fallback runs only when ShowAllItemNoMatch
        /// is set and the first result is empty. showAllItem becomes true only if that fallback
        /// actually found items; when both are empty it stays false. A null list returns null.
        /// </summary>
        public List<LookupValue> GetLookupValues(SPList list, LookupParameter parentNode, uint rowLimit, out bool showAllItem)
        {
            showAllItem = false;
            if (list != null)
            {
                List<LookupValue> lookupValues = FilterLookupValueByCaml(list, parentNode, rowLimit);
                if (parentNode.ShowAllItemNoMatch)
                {
                    if (lookupValues != null && lookupValues.Count <= 0)
                    {
                        lookupValues = ShowAllItemNoFilter(list, parentNode, rowLimit);
                        if (lookupValues != null && lookupValues.Count > 0)
                        {
                            showAllItem = true;
                        }
                    }
                }
                return lookupValues;
            }
            return null;
        }

        /// <summary>
        /// Override used by the base service; it keeps no row limit and discards the fallback flag.
        /// </summary>
        public override List<LookupValue> GetLookupValues(SPList list, LookupParameter parentNode)
        {
            bool showAllItem;
            return GetLookupValues(list, parentNode, uint.MaxValue, out showAllItem);
        }

        /// <summary>
        /// If corresponding fiilter values with preferred view returns nothing, this function will be called.
        /// </summary>
        private List<LookupValue> ShowAllItemNoFilter(SPList list, LookupParameter parentNode, uint rowLimit)
        {
            SPListItemCollection items = null;
            SPQuery query = new SPQuery();

            if (parentNode.FilterViewId != Guid.Empty)
            {
                try
                {
                    SPView view = list.Views[parentNode.FilterViewId];
                    SPQuery viewQuery = LookupUtility.ExtensionViewFilter(view, string.Empty, parentNode.UserViewSort);
                    if (viewQuery != null)
                    {
                        query.Query = viewQuery.Query;
                    }

                }
                catch
                {
                    query.Query = string.Empty;
                }
            }

            query.RowLimit = rowLimit;
            // RecursiveAll also returns items inside folders, and ViewFields loads only the lookup
            // field the caller needs.
            query.ViewAttributes = "Scope=\"RecursiveAll\"";
            query.ViewFields = "<FieldRef Name=\"" + parentNode.LookupField + "\"/>";
            query.DatesInUtc = true;
            items = list.GetItems(query);

            return FilterLookupValueByFilterField(list, items, parentNode);
        }

        /// <summary>
        /// filterCondition is the CAML condition built from the parent fields' values. With a view,
        /// the view's filter and sort are merged with it. Without a view, or when the view cannot
        /// be read, only the condition is used, wrapped in a Where element. An empty condition
        /// leaves Query unset, so the list returns all items.
        /// </summary>
        private List<LookupValue> FilterLookupValueByCaml(SPList list, LookupParameter parentNode, uint rowLimit)
        {
            string filterCondition = LookupUtility.FilterCondition(list, parentNode.LookupFilterValues);

            SPListItemCollection items = null;
            SPQuery query = new SPQuery();

            if (parentNode.FilterViewId != Guid.Empty)
            {
                try
                {
                    SPView view = list.Views[parentNode.FilterViewId];
                    SPQuery viewQuery = LookupUtility.ExtensionViewFilter(view, filterCondition, parentNode.UserViewSort);
                    if (viewQuery != null)
                    {
                        query.Query = viewQuery.Query;
                    }
                }
                catch
                {
                    if (filterCondition.Length > 0)
                    {
                        query.Query = "<Where>" + filterCondition + "</Where>";
                    }
                }
            }
            else
            {
                if (filterCondition.Length > 0)
                {
                    query.Query = "<Where>" + filterCondition + "</Where>";
                }
            }
            query.RowLimit = rowLimit;
            query.ViewAttributes = "Scope=\"RecursiveAll\"";
            query.ViewFields = "<FieldRef Name=\"" + parentNode.LookupField + "\"/>";
            query.DatesInUtc = true;
            items = list.GetItems(query);

            return FilterLookupValueByFilterField(list, items, parentNode);
        }

        /// <summary>
        /// Turns items into (item id, text) pairs, keeping query order. If the lookup field is
        /// missing from the list, the result is an empty list, never null. Items whose text is
        /// empty are skipped.
        /// </summary>
        private List<LookupValue> FilterLookupValueByFilterField(SPList list, SPListItemCollection items, LookupParameter parentNode)
        {
            SPField lookupField = null;

            if (list.Fields.ContainsField(parentNode.LookupField))
            {
                lookupField = list.Fields.GetFieldByInternalName(parentNode.LookupField);
            }

            List<LookupValue> lookupValues = new List<LookupValue>();

            if (lookupField != null)
            {
                HashSet<string> existedValues = new HashSet<string>();

                bool removeDuplicated = parentNode.RemoveDuplicateItems;

                foreach (SPListItem item in items)
                {
                    string itemId = Convert.ToString(item.ID);
                    string fieldTextValue = lookupField.GetFieldValueAsText(item[parentNode.LookupField]);
                    if (!string.IsNullOrEmpty(fieldTextValue))
                    {
                        // With duplicates removed, the first item for each text wins. For example,
                        // items 3 "Red", 7 "Red" and 9 "Blue" give (3,Red) and (9,Blue).
                        if (removeDuplicated)
                        {
                            if (!existedValues.Contains(fieldTextValue))
                            {
                                existedValues.Add(fieldTextValue);
                                lookupValues.Add(new LookupValue(itemId, fieldTextValue));
                            }
                        }
                        else
                        {
                            lookupValues.Add(new LookupValue(itemId, fieldTextValue));
                        }
                    }
                }
            }

            return lookupValues;
        }

        /// <summary>
        /// get the filter values of the dependent fields.
        /// the result is :
        /// the keys are the internal names of the filter fields that exist in the source list
        /// the values are the distinct values of that field over the items of the source list
        /// </summary>
        /// <param name="cascadedLookup">the field whose source list and filter view are used.</param>
        /// <param name="filterFields">the internal names of the filter fields.</param>
        /// <returns>the filter values in the format.</returns>
        public Dictionary<string, HashSet<string>> GetFilterValues(CascadedLookup cascadedLookup, IEnumerable<string> filterFields)
        {
            Dictionary<string, HashSet<string>> result = new Dictionary<string, HashSet<string>>();

            if (filterFields != null && filterFields.Count() > 0)
            {
                SPQuery query = new SPQuery();

                SPList sourceList = cascadedLookup.SourceList;
                if (sourceList != null)
                {
                    SPView view = sourceList.GetView(cascadedLookup.ViewFilterId);
                    if (view != null)
                    {
                        query.Query = view.Query;
                    }

                    string viewFields = string.Empty;
                    var correspondingFields = new Dictionary<string, SPField>();
                    foreach (string parentFieldName in filterFields)
                    {
                        string parentFieldInternalName = parentFieldName;
                        viewFields += string.Format(@"<FieldRef Name=""{0}""/>", parentFieldInternalName);

                        if (sourceList.Fields.ContainsField(parentFieldInternalName))
                        {
                            correspondingFields.Add(parentFieldInternalName,
                                sourceList.Fields.GetFieldByInternalName(parentFieldInternalName));
                        }
                    }
                    query.ViewFields = viewFields;
                    query.DatesInUtc = true;

                    SPListItemCollection items = sourceList.GetItems(query);

                    foreach (SPListItem item in items)
                    {
                        foreach (var correspondingField in correspondingFields.Keys)
                        {
                            string parentFieldInternalName = correspondingField;
                            // Keys are added lazily inside the item loop, so a list with no items
                            // gives an empty dictionary even for existing fields.
                            if (!result.ContainsKey(parentFieldInternalName))
                            {
                                result.Add(parentFieldInternalName, new HashSet<string>());
                            }

                            HashSet<string> values = result[parentFieldInternalName];
                            SPField spfield = correspondingFields[parentFieldInternalName];

                            // Multi-value lookups, including this module's multi type names,
                            // contribute each selected value separately. For example, "A;B" adds
                            // both "A" and "B".
                            if (spfield.TypeAsString == "LookupMulti"
                                || spfield.TypeAsString == "Rentanor.SharePoint.LookupPro.CascadedLookup.Multi"
                                || spfield.TypeAsString == "Rentanor.SharePoint.LookupPro.CrossSiteLookup.Multi")
                            {
                                SPFieldLookupValueCollection col = item[parentFieldInternalName] as SPFieldLookupValueCollection;
                                if (null != col)
                                {
                                    foreach (SPFieldLookupValue lookupValue in col)
                                    {
                                        values.Add(lookupValue.LookupValue);
                                    }
                                }
                                else
                                {
                                    // An item with no selection in a multi-value field adds the
                                    // empty string, so "no value" appears among the distinct
                                    // values.
                                    values.Add(string.Empty);
                                }
                            }
                            else
                            {
                                // Single-value fields add their display text, and the HashSet
                                // drops repeats across items.
                                values.Add(spfield.GetFieldValueAsText(item[parentFieldInternalName]));
                            }
                        }
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Payload returned to the client as JSON: Result holds the encoded lookup values, and
    /// ShowAllItem tells whether they are the unfiltered fallback. The public parameterless
    /// constructor lets serializers create instances.
    /// </summary>
    [Serializable]
    public class LookupValueEx
    {
        public LookupValueEx()
        {
        }

        private bool showAllItem;

        public bool ShowAllItem
        {
            get { return showAllItem; }
            set { showAllItem = value; }
        }

        private string result;

        public string Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
