/*
 * Grants a permission part's item-fields permission when the current user is found in user columns
 * of external lists configured in the part's include section. For each configured list it opens
 * the site in the configured URL zone and then the web, and builds user, group and AD-group
 * queries for that list through the query factory. Without a condition, any query that returns at
 * least one item grants. With a condition, the ids of all items returned by the queries are
 * collected, and each such item is evaluated against the condition; the first item where it yields
 * true grants. If no list grants, the successor runs.
 */
using System;
using System.Collections.Generic;
using GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.Core.Calculator.NodeParsers;
using ElriFen.SharePoint.ConditionParser.Parsers;
using ElriFen.SharePoint.Calculator;
using ElriFen.Core.Calculator.DataTypes;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    class IncludeExternalListUserPartColumnPermissionHandler : PartColumnPermissionHandler
    {

        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            if (partValidationContext.User != null)
            {
                // Lists are tried in configured order; a grant from an earlier list returns before
                // later lists are opened.
                foreach (ExternalListUserField externalListUserField in partValidationContext.PermissionPart.IncludeUserSection.ExternalListsUserFieldsSection)
                {
                    // The site and web are opened for each list and disposed by the using blocks,
                    // also when a grant returns from inside them. Enum.Parse throws if UrlZone is
                    // not an SPUrlZone name, and that exception leaves this handler.
                    using (SPSite externalListSite = new SPSite(externalListUserField.SiteId, (SPUrlZone)Enum.Parse(typeof(SPUrlZone), externalListUserField.UrlZone)))
                    {
                        using (SPWeb externalListWeb = externalListSite.OpenWeb(externalListUserField.WebId))
                        {
                            SPList externalList = externalListWeb.Lists[externalListUserField.ListId];
                            if (!String.IsNullOrEmpty(externalListUserField.Condition))
                            {
                                // Collects the UniqueIds of items that name the user through any
                                // of the three query kinds. An item found by several queries is
                                // added more than once, which only repeats a Contains hit.
                                List<Guid> itemIds = new List<Guid>();
                                IQueryFactory factory = new QueryFactory(partValidationContext);
                                var query = new SPQuery();
                                query.Query = factory.BuildIncludeExternalListColumnUserQuery(externalList);
                                if (!String.IsNullOrEmpty(query.Query))
                                {
                                    SPListItemCollection items = externalList.GetItems(query);
                                    foreach (SPListItem item in items)
                                    {
                                        itemIds.Add(item.UniqueId);
                                    }
                                }
                                foreach (string queryText in factory.BuildIncludeExternalListColumnGroupQuerys(externalList))
                                {
                                    var groupQuery = new SPQuery() { Query = queryText };
                                    if (!String.IsNullOrEmpty(groupQuery.Query))
                                    {
                                        SPListItemCollection items = externalList.GetItems(groupQuery);
                                        foreach (SPListItem item in items)
                                        {
                                            itemIds.Add(item.UniqueId);
                                        }
                                    }
                                }
                                foreach (string queryText in factory.BuildIncludeExternalListColumnADGroupQuerys(externalList))
                                {
                                    var groupQuery = new SPQuery();
                                    groupQuery.Query = queryText;
                                    if (!String.IsNullOrEmpty(groupQuery.Query))
                                    {
                                        SPListItemCollection items = externalList.GetItems(groupQuery);
                                        foreach (SPListItem item in items)
                                        {
                                            itemIds.Add(item.UniqueId);
                                        }
                                    }
                                }
                                // Walks every item of the list and evaluates the condition only
                                // for items the queries returned, so the condition reads the
                                // fields of an item that names the user.
                                foreach (SPListItem item in externalList.Items)
                                {
                                    if (itemIds.Contains(item.UniqueId))
                                    {
                                        bool result = false;
                                        // Parsers are built for each item because each one is
                                        // bound to the item whose constants and fields the
                                        // condition reads.
                                        NodeParserCollection nodeParserCollection = new NodeParserCollection();

                                        var spConstantParser = new SPConstantParser(string.Empty, item);
                                        nodeParserCollection.Add(spConstantParser);

                                        // Add for field parser [This is a  Title.], with context
                                        var prefixedFieldParser = new FieldParser(item, ElriFen.Core.Calculator.KeyWords.Escape(externalList.Title));
                                        nodeParserCollection.Add(prefixedFieldParser);

                                        // Add for field parser [.Modified] shorthand syntax to External list
                                        var unprefixedFieldParser = new FieldParser(item, string.Empty);
                                        nodeParserCollection.Add(unprefixedFieldParser);

                                        // The calculator context carries the external web, list
                                        // and item, so the condition is evaluated against the
                                        // external list and not the related list.
                                        CalculatorContext calculatorContext = new CalculatorContext() { Web = externalListWeb, List = externalList, Item = item };

                                        SharePointSyntaxAnalizer syntaxAnalizer =
                                            new SharePointSyntaxAnalizer(externalListUserField.Condition, GetConditionConfiguration(), nodeParserCollection, calculatorContext);
                                        var expressionTree = syntaxAnalizer.Analysis();
                                        // Only a condition whose computed type is boolean is
                                        // evaluated. Any other type leaves result false, so a
                                        // condition that yields a number or text never grants.
                                        var valueType = expressionTree.CalculateType();
                                        if (valueType == typeof(TypeBoolean))
                                        {
                                            result = (bool)expressionTree.Calculate().GetValue();
                                        }
                                        if (result)
                                        {
                                            return GetItemFieldsPermission<TResult>(partValidationContext);
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // Without a condition, the presence of any item that names the
                                // user grants. Count > 0 is checked for each query in turn: the
                                // user query first, then the group queries, then the AD-group
                                // queries.
                                IQueryFactory factory = new QueryFactory(partValidationContext);
                                var query = new SPQuery();
                                query.Query = factory.BuildIncludeExternalListColumnUserQuery(externalList);
                                if (!String.IsNullOrEmpty(query.Query))
                                {
                                    SPListItemCollection items = externalList.GetItems(query);
                                    if (items.Count > 0)
                                    {
                                        return GetItemFieldsPermission<TResult>(partValidationContext);
                                    }
                                }
                                foreach (string queryText in factory.BuildIncludeExternalListColumnGroupQuerys(externalList))
                                {
                                    var groupQuery = new SPQuery() { Query = queryText };
                                    if (!String.IsNullOrEmpty(groupQuery.Query))
                                    {
                                        SPListItemCollection items = externalList.GetItems(groupQuery);
                                        if (items.Count > 0)
                                        {
                                            return GetItemFieldsPermission<TResult>(partValidationContext);
                                        }
                                    }
                                }
                                foreach (string queryText in factory.BuildIncludeExternalListColumnADGroupQuerys(externalList))
                                {
                                    var groupQuery = new SPQuery();
                                    groupQuery.Query = queryText;
                                    if (!String.IsNullOrEmpty(groupQuery.Query))
                                    {
                                        SPListItemCollection items = externalList.GetItems(groupQuery);
                                        if (items.Count > 0)
                                        {
                                            return GetItemFieldsPermission<TResult>(partValidationContext);
                                        }
                                    }
                                }
                            }

                        }
                    }

                }
            }

            // Reached when there is no current user, no external list is configured, or no list
            // granted.
            return Successor.AnalyzeFields<TResult>(partValidationContext);
        }
    }
}
