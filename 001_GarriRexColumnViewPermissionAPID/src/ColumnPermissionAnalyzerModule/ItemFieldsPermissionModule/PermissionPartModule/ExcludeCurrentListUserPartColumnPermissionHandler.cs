/*
 * Decides whether the current user is excluded from a permission part through user, SharePoint
 * group or AD group columns of the related list. A query factory built from the part context
 * produces one user query and lists of group and AD-group queries. Each query is run against the
 * related list, and if any returned item is the item being validated, the handler returns the
 * empty item-fields permission and the chain stops. With no current user, or with no match across
 * all queries, the successor handles the context.
 */
using System;
using GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule;
using Microsoft.SharePoint;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    internal class ExcludeCurrentListUserPartColumnPermissionHandler : PartColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            if (partValidationContext.User != null)
            {
                var query = new SPQuery();
                IQueryFactory factory = new QueryFactory(partValidationContext);
                query.Query = factory.BuildExcludeCurrentListColumnUserQuery();
                // An empty query text means the factory had nothing to match on, so the query is
                // skipped rather than run without a filter, which could return the validated item
                // and exclude the user.
                if (!String.IsNullOrEmpty(query.Query))
                {
                    SPListItemCollection items = partValidationContext.RelateList.GetItems(query);
                    foreach (SPListItem item in items)
                    {
                        // Matching is by UniqueId, so the query only needs to narrow the list to
                        // items that name this user; the exclusion applies only when the validated
                        // item is among them.
                        if (item.UniqueId == partValidationContext.RelateListItemUniqueId)
                        {
                            return GetEmptyItemFieldsPermission<TResult>(partValidationContext);
                        }
                    }
                }
                // Group queries run in the order the factory yields them, and the first hit
                // returns; AD-group queries run only when no user or SharePoint-group query
                // matched.
                foreach (string queryText in factory.BuildExcludeCurrentListColumnGroupQuerys())
                {
                    var groupQuery = new SPQuery() { Query = queryText };
                    if (!String.IsNullOrEmpty(groupQuery.Query))
                    {
                        SPListItemCollection items = partValidationContext.RelateList.GetItems(groupQuery);
                        foreach (SPListItem item in items)
                        {
                            if (item.UniqueId == partValidationContext.RelateListItemUniqueId)
                            {
                                return GetEmptyItemFieldsPermission<TResult>(partValidationContext);
                            }
                        }
                    }
                }
                foreach (string queryText in factory.BuildExcludeCurrentListColumnADGroupQuerys())
                {
                    var groupQuery = new SPQuery();
                    groupQuery.Query = queryText;
                    if (!String.IsNullOrEmpty(groupQuery.Query))
                    {
                        SPListItemCollection items = partValidationContext.RelateList.GetItems(groupQuery);
                        foreach (SPListItem item in items)
                        {
                            if (item.UniqueId == partValidationContext.RelateListItemUniqueId)
                            {
                                return GetEmptyItemFieldsPermission<TResult>(partValidationContext);
                            }
                        }
                    }
                }
            }
            return Successor.AnalyzeFields<TResult>(partValidationContext);
        }
    }
}
