/*
 * Excludes a signed-in user from a permission part when they match configured external lists. For
 * each list entry it opens the site, web and list, then runs CAML queries from QueryFactory for
 * the user, their groups and their AD groups. A match returns the empty result and does not
 * forward the context. If the entry has a condition, a match counts only when that condition is
 * also true on a matched external item. A null user, or no excluding list, passes the context on
 * to Successor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarriRex.ColumnViewPermission.API.ColumnPermissionModule;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
using GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using ElriFen.Core.Calculator;
using ElriFen.Core.Calculator.NodeParsers;
using ElriFen.SharePoint.ConditionParser.Parsers;
using ElriFen.SharePoint.Calculator;
using ElriFen.Core.Calculator.DataTypes;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    internal class ExcludeExternalListUserPartColumnPermissionHandler : PartColumnPermissionHandler
    {
        AnalizerConfiguration analizerConfiguration;
        
        /// <summary>
        /// AnalyzeFields
        /// </summary>
        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            // A null user skips every external-list check and goes straight to Successor.
            if (partValidationContext.User != null)
            {
                // Lists are checked in configured order, and the first one that excludes the user
                // ends the method, so later lists are never opened.
                foreach (ExternalListUserField externalListUserField in partValidationContext.PermissionPart.ExcludeUserSection.ExternalListsUserFieldsSection) 
                {
                    // UrlZone holds the name of an SPUrlZone member, and Enum.Parse throws
                    // ArgumentException for a name that matches none. The using blocks dispose the
                    // site and web on every exit, including the early returns below.
                    using (SPSite externalListSite = new SPSite(externalListUserField.SiteId, (SPUrlZone)Enum.Parse(typeof(SPUrlZone), externalListUserField.UrlZone)))
                    using (SPWeb externalListWeb = externalListSite.OpenWeb(externalListUserField.WebId))
                    {
                        // The external list is looked up by its Guid inside the external web.
                        SPList externalList = externalListWeb.Lists[externalListUserField.ListId];
                        
                        // There are two modes. With a condition, matched items are first collected
                        // and then tested. Without one, any query hit excludes at once.
                        if (!string.IsNullOrEmpty(externalListUserField.Condition))
                        {
                            // Holds the UniqueIds of items hit by any of the three query kinds. An
                            // item hit by several queries appears more than once, which only costs
                            // extra Contains work.
                            List<Guid> externalListItemIdList = new List<Guid>();

                            // One factory per external list is built from the same context, so
                            // each query targets the current user against this list.
                            IQueryFactory queryFactory = new QueryFactory(partValidationContext);

                            SPQuery userQuery = new SPQuery();
                            userQuery.Query = queryFactory.BuildExcludeExternalListColumnUserQuery(externalList);
                            // An empty query string means there is nothing to match for the user,
                            // so GetItems is not called. The group and AD group queries still run.
                            if (!string.IsNullOrEmpty(userQuery.Query))
                            {
                                SPListItemCollection externalListItemCollection = externalList.GetItems(userQuery);
                                foreach (SPListItem externalListItem in externalListItemCollection)
                                {
                                    externalListItemIdList.Add(externalListItem.UniqueId);
                                }
                            }

                            // Each group query string runs on its own, and its hits are added to
                            // the same id list.
                            foreach (string groupQueryString in queryFactory.BuildExcludeExternalListColumnGroupQuerys(externalList))
                            {
                                SPQuery groupQuery = new SPQuery { Query = groupQueryString };
                                if (!string.IsNullOrEmpty(groupQuery.Query))
                                {
                                    SPListItemCollection externalListItemCollection = externalList.GetItems(groupQuery);
                                    foreach (SPListItem externalListItem in externalListItemCollection)
                                    {
                                        externalListItemIdList.Add(externalListItem.UniqueId);
                                    }
                                }
                            }

                            // AD group queries follow the same pattern, adding their hits to the
                            // shared id list.
                            foreach (string adGroupQueryString in queryFactory.BuildExcludeExternalListColumnADGroupQuerys(externalList))
                            {
                                SPQuery adGroupQuery = new SPQuery();
                                adGroupQuery.Query = adGroupQueryString;
                                if (!string.IsNullOrEmpty(adGroupQuery.Query))
                                {
                                    SPListItemCollection externalListItemCollection = externalList.GetItems(adGroupQuery);
                                    foreach (SPListItem externalListItem in externalListItemCollection)
                                    {
                                        externalListItemIdList.Add(externalListItem.UniqueId);
                                    }
                                }
                            }

                            // Walks every item of the external list, not only the hits, and tests
                            // just those whose UniqueId was collected. With no hits, the loop ends
                            // without evaluating any condition.
                            foreach (SPListItem externalListItem in externalList.Items)
                            {
                                if (externalListItemIdList.Contains(externalListItem.UniqueId))
                                {
                                    bool conditionResult = false;
                                    
                                    // Parsers are added in this order: constants, fields prefixed
                                    // with the escaped external list title, then bare field names.
                                    // A condition can therefore name a column with or without the
                                    // list prefix.
                                    NodeParserCollection externalNodeParserCollection = new NodeParserCollection();

                                    SPConstantParser externalSpConstantParser = new SPConstantParser(string.Empty, externalListItem);
                                    externalNodeParserCollection.Add(externalSpConstantParser);

                                    FieldParser externalPrefixedFieldParser = new FieldParser(externalListItem, KeyWords.Escape(externalList.Title));
                                    externalNodeParserCollection.Add(externalPrefixedFieldParser);

                                    FieldParser externalUnprefixedFieldParser = new FieldParser(externalListItem, string.Empty);
                                    externalNodeParserCollection.Add(externalUnprefixedFieldParser);

                                    // The calculator context points at the external web, list and
                                    // item, not at the item being secured.
                                    CalculatorContext externalCalculatorContext = new CalculatorContext()
                                    {
                                        Web = externalListWeb,
                                        List = externalList,
                                        Item = externalListItem
                                    };

                                    // The analyzer configuration comes from the base class cache.
                                    // Errors from parsing or calculating the condition are not
                                    // caught here and leave AnalyzeFields as an exception.
                                    SharePointSyntaxAnalizer externalSyntaxAnalizer = new SharePointSyntaxAnalizer(externalListUserField.Condition, GetConditionConfiguration(), externalNodeParserCollection, externalCalculatorContext);

                                    ExpressionTree externalExpressionTree = externalSyntaxAnalizer.Analysis();

                                    Type externalValueType = externalExpressionTree.CalculateType();
                                    // A condition whose type is not boolean counts as false and
                                    // does not exclude.
                                    if (externalValueType == typeof(TypeBoolean))
                                    {
                                        conditionResult = (bool)externalExpressionTree.Calculate().GetValue();
                                    }

                                    // The first matched item whose condition is true ends the
                                    // search with the empty result, and the remaining items and
                                    // lists are skipped.
                                    if (conditionResult)
                                    {
                                        // Exclude
                                        return (TResult)GetEmptyItemFieldsPermission(partValidationContext);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without a condition, each query runs in turn, and the first one that
                            // returns at least one item excludes the user.
                            IQueryFactory queryFactory = new QueryFactory(partValidationContext);

                            SPQuery userQuery = new SPQuery();
                            userQuery.Query = queryFactory.BuildExcludeExternalListColumnUserQuery(externalList);
                            if (!string.IsNullOrEmpty(userQuery.Query))
                            {
                                SPListItemCollection externalListItemCollection = externalList.GetItems(userQuery);
                                // For example, if the user query finds nothing but a group query
                                // finds two items, the method returns at that group query and the
                                // AD group queries never run.
                                if (externalListItemCollection.Count > 0)
                                {
                                    // Exclude
                                    return (TResult)GetEmptyItemFieldsPermission(partValidationContext);
                                }
                            }

                            foreach (string groupQueryString in queryFactory.BuildExcludeExternalListColumnGroupQuerys(externalList))
                            {
                                SPQuery groupQuery = new SPQuery { Query = groupQueryString };
                                if (!string.IsNullOrEmpty(groupQuery.Query))
                                {
                                    SPListItemCollection externalListItemCollection = externalList.GetItems(groupQuery);
                                    if (externalListItemCollection.Count > 0)
                                    {
                                        // Exclude
                                        return (TResult)GetEmptyItemFieldsPermission(partValidationContext);
                                    }
                                }
                            }

                            foreach (string adGroupQueryString in queryFactory.BuildExcludeExternalListColumnADGroupQuerys(externalList))
                            {
                                SPQuery adGroupQuery = new SPQuery();
                                adGroupQuery.Query = adGroupQueryString;
                                if (!string.IsNullOrEmpty(adGroupQuery.Query))
                                {
                                    SPListItemCollection externalListItemCollection = externalList.GetItems(adGroupQuery);
                                    if (externalListItemCollection.Count > 0)
                                    {
                                        // Exclude
                                        return (TResult)GetEmptyItemFieldsPermission(partValidationContext);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when the user is null or no external list excluded them. Successor must be
            // set here, or the call throws NullReferenceException.
            return Successor.AnalyzeFields<TResult>(partValidationContext);
        }
    }
}
