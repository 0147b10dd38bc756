/*
 * Grants a permission part's item-fields permission when the current user is named in user,
 * SharePoint group or AD group columns of the related list item under validation. The query
 * factory builds one user query and lists of group and AD-group queries. Each query runs against
 * the related list, and the first one that returns the validated item grants. In the chain built
 * by PartColumnPermissionHandlerChainGenerator it comes after every Exclude handler. With no
 * current user or no match, the successor runs.
 */
using System;
using GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule;
using Microsoft.SharePoint;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule
{
    internal class IncludeCurrentListUserPartColumnPermissionHandler : PartColumnPermissionHandler
    {
        public override TResult AnalyzeFields<TResult>(PartValidationContext partValidationContext)
        {
            if (partValidationContext.User != null)
            {
                var query = new SPQuery();
                IQueryFactory factory = new QueryFactory(partValidationContext);
                query.Query = factory.BuildIncludeCurrentListColumnUserQuery();
                // Skipping an empty query keeps an unfiltered query from returning the validated
                // item and granting the permission.
                if (!String.IsNullOrEmpty(query.Query))
                {
                    SPListItemCollection items = partValidationContext.RelateList.GetItems(query);
                    foreach (SPListItem item in items)
                    {
                        // The grant depends on the validated item's UniqueId being among the
                        // returned items, not on the query returning anything at all.
                        if (item.UniqueId == partValidationContext.RelateListItemUniqueId)
                        {
                            return GetItemFieldsPermission<TResult>(partValidationContext);
                        }
                    }
                }
                foreach (string queryText in factory.BuildIncludeCurrentListColumnGroupQuerys())
                {
                    var groupQuery = new SPQuery() { Query = queryText };
                    if (!String.IsNullOrEmpty(groupQuery.Query))
                    {
                        SPListItemCollection items = partValidationContext.RelateList.GetItems(groupQuery);
                        foreach (SPListItem item in items)
                        {
                            if (item.UniqueId == partValidationContext.RelateListItemUniqueId)
                            {
                                return GetItemFieldsPermission<TResult>(partValidationContext);
                            }
                        }
                    }
                }
                // AD-group queries are tried last; the first returned item equal to the validated
                // item grants.
                foreach (string queryText in factory.BuildIncludeCurrentlListColumnADGroupQuerys())
                {
                    var groupQuery =new SPQuery();
                    groupQuery.Query = queryText;
                    if (!String.IsNullOrEmpty(groupQuery.Query))
                    {
                        SPListItemCollection items = partValidationContext.RelateList.GetItems(groupQuery);
                        foreach (SPListItem item in items)
                        {
                            if (item.UniqueId == partValidationContext.RelateListItemUniqueId)
                            {
                                return GetItemFieldsPermission<TResult>(partValidationContext);
                            }
                        }
                    }
                }
            }
            return Successor.AnalyzeFields<TResult>(partValidationContext);
        }
    }

}
