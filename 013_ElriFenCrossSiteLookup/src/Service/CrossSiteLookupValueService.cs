/*
 * Turns a lookup configuration into lists of ID/display-text pairs taken from a SharePoint list,
 * possibly in another site collection, and encodes them as strings or JSON. Each public entry
 * point resolves the site, web and list from the parameter, then hands the list to the virtual
 * list overload, which runs the query and builds the pairs in FilterLookupValueByViewOrFolderMode.
 * The JSON method also picks one "latest" item (or the first folder in folder mode) and reports
 * its ID and text. HasMoreData checks separately whether a list reaches a row limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using ElriFen.CrossSiteLookup.Utilities;

namespace ElriFen.CrossSiteLookup.Service
{
    public class CrossSiteLookupValueService : ILookupValueServices
    {
        /// <summary>
        /// Returns null for a null parameter; otherwise the pairs are plain LookupValue objects
        /// built before the web (and any site opened here) is disposed.
        /// </summary>
        public List<LookupValue> GetLookupValues(LookupParameter parentNode)
        {
            if (parentNode != null)
            {
                var currentSite = SPContext.Current.Site;
                // The current site belongs to SPContext and is reused without disposal; only a
                // site collection opened by ID in the else branch is wrapped in using.
                if (currentSite.ID == parentNode.LookupSiteId)
                {
                    using (var web = currentSite.OpenWeb(parentNode.LookupWebId))
                    {
                        var list = web.Lists[parentNode.LookupListId];
                        return GetLookupValues(list, parentNode);
                    }
                }
                else
                {
                    using (var oSite = new SPSite(parentNode.LookupSiteId))
                    {
                        using (var web = oSite.OpenWeb(parentNode.LookupWebId))
                        {
                            var list = web.Lists[parentNode.LookupListId];
                            return GetLookupValues(list, parentNode);
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Virtual so a subclass can change how values are read once the list is known; a null list
        /// gives null, not an empty list.
        /// </summary>
        public virtual List<LookupValue> GetLookupValues(SPList list, LookupParameter parentNode)
        {
            if (list != null)
            {
                return FilterLookupValueByViewOrFolderMode(list, parentNode);
            }
            return null;
        }
        public string GetLookupValuesAsString(LookupParameter parentNode)
        {
            var values = GetLookupValues(parentNode);
            // The string forms differ only in the encoder: single-value here,
            // MultiLookupValueEncode in the multi overloads, with the same query behind both.
            return LookupUtility.LookupValueEncode(values);
        }
        public string GetLastCreateItemLookupValuesAsJson(LookupParameter parentNode)
        {
            // These defaults are what gets serialized when the parameter is null, no item is found
            // or the lookup field is absent: ID "0" and empty text.
            List<LookupValue> values = null;
            var itemId = 0;
            var itemValue = string.Empty;
            if (parentNode != null)
            {
                var currentSite = SPContext.Current.Site;
                if (currentSite.ID == parentNode.LookupSiteId)
                {
                    using (var web = currentSite.OpenWeb(parentNode.LookupWebId))
                    {
                        var list = web.Lists[parentNode.LookupListId];
                        values = GetLookupValues(list, parentNode);
                        SPListItem createdItem = null;
                        // In folder mode the reported item is the first entry of list.Folders, not
                        // the most recently created folder.
                        if (parentNode.FolderModel)
                        {
                            createdItem = FirstFolder(list);
                        }
                        else
                        {
                            createdItem = LasterCreateLookupItem(list);
                        }
                        // The value list is filled before this check, so a missing field still
                        // yields an encoded (empty) resource list next to ID 0.
                        if (list.Fields.ContainsField(parentNode.LookupField))
                        {
                            var field = list.Fields.GetFieldByInternalName(parentNode.LookupField);
                            if (createdItem != null)
                            {
                                itemId = createdItem.ID;
                                itemValue = field.GetFieldValueAsText(createdItem[parentNode.LookupField]);
                            }
                        }
                    }
                }
                else
                {
                    // Same steps as the branch above, but against a site collection opened by ID
                    // and disposed here.
                    using (var oSite = new SPSite(parentNode.LookupSiteId))
                    {
                        using (var web = oSite.OpenWeb(parentNode.LookupWebId))
                        {
                            var list = web.Lists[parentNode.LookupListId];
                            values = GetLookupValues(list, parentNode);
                            SPListItem createdItem = null;
                            if (parentNode.FolderModel)
                            {
                                createdItem = FirstFolder(list);
                            }
                            else
                            {
                                createdItem = LasterCreateLookupItem(list);
                            }
                            if (list.Fields.ContainsField(parentNode.LookupField))
                            {
                                var field = list.Fields.GetFieldByInternalName(parentNode.LookupField);
                                if (createdItem != null)
                                {
                                    itemId = createdItem.ID;
                                    itemValue = field.GetFieldValueAsText(createdItem[parentNode.LookupField]);
                                }
                            }
                        }
                    }
                }
            }
            var relationships = string.Empty;
            // itemId is an int, so the JSON carries the ID as a string such as "42", or "0" when
            // nothing was found.
            return JsonSerializer<LookupValueInfo>.Serialize(new LookupValueInfo()
                                                                 {
                                                                     LastCreateItemId = itemId.ToString(),
                                                                     LastCreateItemText = itemValue,
                                                                     LookupResources =
                                                                         LookupUtility.LookupValueEncode(values),
                                                                 });
        }
        public string GetLookupValuesAsString(SPList list, LookupParameter parentNode)
        {
            var values = GetLookupValues(list, parentNode);
            return LookupUtility.LookupValueEncode(values);
        }

        public string GetMultiLookupValuesAsString(LookupParameter parentNode)
        {
            var values = GetLookupValues(parentNode);
            return LookupUtility.MultiLookupValueEncode(values);
        }

        public string GetMultiLookupValuesAsString(SPList list, LookupParameter parentNode)
        {
            var values = GetLookupValues(list, parentNode);
            return LookupUtility.MultiLookupValueEncode(values);
        }

        /// <summary>
        /// A filter view takes priority over folder mode; without a view, folder mode returns every
        /// folder of the list and ignores ItemLimit.
        /// </summary>
        private List<LookupValue> FilterLookupValueByViewOrFolderMode(SPList list, LookupParameter parentNode)
        {
            SPListItemCollection oResult = null;
            SPQuery query = null;
            if (parentNode.FilterViewId != Guid.Empty)
            {
                var view = list.Views[parentNode.FilterViewId];
                query = new SPQuery(view);
                // An ItemLimit of 0 means no limit and becomes uint.MaxValue; any other value caps
                // the rows, e.g. 50 returns at most 50 items.
                if (parentNode.ItemLimit == 0)
                {
                    query.RowLimit = uint.MaxValue;
                }
                else
                {
                    query.RowLimit = parentNode.ItemLimit;
                }
                // RecursiveAll returns folders and items from all subfolders, not only the list
                // root.
                query.ViewAttributes = "Scope=\"RecursiveAll\"";
                // Only the lookup field is requested, which is the one column read from each item
                // below.
                query.ViewFields = "<FieldRef Name=\"" + parentNode.LookupField + "\"/>";
                query.DatesInUtc = true;
                // The view ID is passed as an uppercase braced GUID, the form GetItems expects for
                // a view name.
                oResult = list.GetItems(query, view.ID.ToString("B").ToUpper());
            }
            else
            {
                if (parentNode.FolderModel)
                {
                    oResult = list.Folders;
                }
                else
                {
                    query = new SPQuery();
                    if (parentNode.ItemLimit == 0)
                    {
                        query.RowLimit = uint.MaxValue;
                    }
                    else
                    {
                        query.RowLimit = parentNode.ItemLimit;
                    }
                    query.ViewAttributes = "Scope=\"RecursiveAll\"";
                    query.ViewFields = "<FieldRef Name=\"" + parentNode.LookupField + "\"/>";
                    query.DatesInUtc = true;
                    oResult = list.GetItems(query);
                }
            }
            SPField spField = null;
            // When the field does not exist, spField stays null and an empty list is returned
            // rather than null.
            if (list.Fields.ContainsField(parentNode.LookupField))
            {
                spField = list.Fields.GetFieldByInternalName(parentNode.LookupField);
            }

            var valueCollection = new List<LookupValue>();
            if (spField != null)
            {
                var displayValues = new HashSet<string>();
                // With de-duplication on, the first item for each display text wins: items 3 "A",
                // 5 "A", 7 "B" give (3,"A") and (7,"B"); comparison is case-sensitive, so "a" and
                // "A" both stay.
                var removeDuplicateds = parentNode.RemoveDuplicateItems;
                foreach (SPListItem item in oResult)
                {
                    var itemId = Convert.ToString(item.ID);
                    var itemValue = spField.GetFieldValueAsText(item[parentNode.LookupField]);
                    if (removeDuplicateds)
                    {
                        if (!displayValues.Contains(itemValue))
                        {
                            displayValues.Add(itemValue);
                            valueCollection.Add(new LookupValue(itemId, itemValue));
                        }
                    }
                    else
                    {
                        valueCollection.Add(new LookupValue(itemId, itemValue));
                    }
                }
            }
            return valueCollection;
        }
        /// <summary>
        /// Finds the newest item by sorting on Created descending with a row limit of 1; Scope
        /// "Recursive" includes items in subfolders but not folders themselves.
        /// </summary>
        private SPListItem LasterCreateLookupItem(SPList list)
        {
            var query = new SPQuery();
            query.ViewAttributes = "Scope=\"Recursive\"";
            query.RowLimit = 1;
            query.DatesInUtc = true;
            query.Query = @"<OrderBy><FieldRef Name=""Created"" Ascending=""FALSE"" /></OrderBy>";
            var oResult = list.GetItems(query);
            // An empty list gives null, which the JSON method turns into ID 0.
            if (oResult != null && oResult.Count > 0)
            {
                return oResult[0];
            }
            return null;
        }

        private SPListItem FirstFolder(SPList list)
        {
            var folders = list.Folders;
            if (folders != null && folders.Count > 0)
            {
                return folders[0];
            }
            return null;
        }
        #region ILookupValueServices 成员
        public bool HasMoreData(SPList list)
        {
            // Uses 2000 as the default threshold.
            return HasMoreData(list, 2000);
        }

        public bool HasMoreData(SPList list, uint limit)
        {
            // Only IDs are requested, since just the row count matters.
            var query = new SPQuery();
            query.ViewFields = "ID";
            query.RowLimit = limit;
            query.ViewAttributes = "Scope=\"RecursiveAll\"";
            var oResult = list.GetItems(query);
            // True whenever the query fills the limit, so a list with exactly 2000 items also
            // reports true.
            return oResult.Count == limit;
        }

        #endregion
    }
}
