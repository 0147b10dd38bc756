/*
 * Builds one page of a permission search for an account. It queries the repository at site, list
 * or folder scope, then converts the raw results into grid rows, a column schema and a
 * description. The query asks for one row more than the page holds, and ConvertToSearchPageInfo
 * uses that extra row only to set hasNextPage. Each row's Permissions text is built from direct
 * grants, domain-group grants and SharePoint-group grants, with separate resource formats for
 * Excel export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
using ElriFen.PermissionTracking.SystemInterface.SearchModule;
using ElriFen.SharePoint.Aop.WrapAttribute;
using ElriFen.Core.Aop.WrapAttribute;

namespace ElriFen.PermissionTracking.BLL.SearchModule
{
    public class SearchAccountPermissionManager : ISearchAccountPermissionManager
    {
        private SearchAccountPermissionRepository SearchAccountPermissionRepository { get; set; }

        public SearchAccountPermissionManager()
        {
            SearchAccountPermissionRepository = new SearchAccountPermissionRepository();
        }

        [LogException]
        [NotThrowException]
        [ElevatePrivilege]
        [SPDoesNotCatchAccessDeniedException]
        public SearchPageInfo GetSearchAccountPermissionInfo(SearchParameterInfo searchParameterInfo)
        {
            // Stays null for any other SearchPermissionLevel, and then the page comes back with no
            // items, no schema and an empty description.
            SearchAccountPermissionResult searchAccountPermissionResult = null;
            switch (searchParameterInfo.SearchPermissionLevel)
            {
                case SearchLevel.Site:
                    // EndIndex+1 passes one more than the page end, so an extra row can reveal a
                    // following page; e.g. StartIndex 0 and EndIndex 20 pass 21.
                    searchAccountPermissionResult = SearchAccountPermissionRepository.GetSearchWebAccountPermission(searchParameterInfo.SiteId, searchParameterInfo.WebId, searchParameterInfo.AccountName,
                        searchParameterInfo.StartIndex, searchParameterInfo.EndIndex+1, searchParameterInfo.IsContainItems, searchParameterInfo.PermissionType);
                    break;
                case SearchLevel.List:
                    searchAccountPermissionResult = SearchAccountPermissionRepository.GetSearchListAccountPermission(searchParameterInfo.SiteId, searchParameterInfo.WebId, searchParameterInfo.ListId, searchParameterInfo.AccountName,
                        searchParameterInfo.StartIndex, searchParameterInfo.EndIndex+1, searchParameterInfo.IsContainItems, searchParameterInfo.PermissionType);
                    break;
                case SearchLevel.Folder:
                    searchAccountPermissionResult = SearchAccountPermissionRepository.GetSearchFolderAccountPermission(searchParameterInfo.SiteId, searchParameterInfo.WebId, searchParameterInfo.ListId, searchParameterInfo.FolderId,
                        searchParameterInfo.AccountName, searchParameterInfo.StartIndex, searchParameterInfo.EndIndex+1, searchParameterInfo.IsContainItems, searchParameterInfo.PermissionType);
                    break;
            }
            return ConvertToSearchPageInfo(searchParameterInfo, searchAccountPermissionResult);
        }

        private SearchPageInfo ConvertToSearchPageInfo(SearchParameterInfo searchParameterInfo, SearchAccountPermissionResult searchAccountPermissionResult)
        {
            bool hasNextPage = false;
            IList<SearchAccountPermissionItem> items = new List<SearchAccountPermissionItem>();
            IList<DataGridStructure> schema = new List<DataGridStructure>();
            string description = string.Empty;
            if (searchAccountPermissionResult != null)
            {
                // Page size is EndIndex minus StartIndex; e.g. 0 and 20 give 20, so 21 returned
                // rows set hasNextPage and only the first 20 become items.
                hasNextPage = searchAccountPermissionResult.SearchAccountPermissions.Count > (searchParameterInfo.EndIndex - searchParameterInfo.StartIndex);
                // Math.Min stops the loop early when fewer rows come back than the page size, so a
                // short last page converts every row it has.
                for (int index = 0; index < Math.Min(searchAccountPermissionResult.SearchAccountPermissions.Count, (searchParameterInfo.EndIndex - searchParameterInfo.StartIndex)); index++)
                {
                    items.Add(ConvertToSearchAccountPermissionItem(searchParameterInfo, searchAccountPermissionResult.SearchAccountPermissions[index]));
                }
                // Excel export gets no grid schema; the on-screen columns have widths that sum to
                // 100%.
                if (!searchParameterInfo.ExportToExcel)
                {
                    schema.Add(new DataGridStructure { name = Resources.DomainResource.Search_GridHeader_Title, field = "Title", width = "10%" });
                    schema.Add(new DataGridStructure { name = Resources.DomainResource.Search_GridHeader_Permissions, field = "Permissions", width = "35%" });
                    schema.Add(new DataGridStructure { name = Resources.DomainResource.Search_GridHeader_Inheritance, field = "Inheritance", width = "15%" });
                    schema.Add(new DataGridStructure { name = Resources.DomainResource.Search_GridHeader_Level, field = "Level", width = "15%" });
                    schema.Add(new DataGridStructure { name = Resources.DomainResource.Search_GridHeader_Path, field = "Path", width = "25%" });
                }
                // Uses the account name returned by the repository, not the searched one, together
                // with the scope name from the request.
                description = string.Format(Resources.DomainResource.Search_Permission_Result_Description, searchAccountPermissionResult.AccountName, searchParameterInfo.ScopeName);
            }
            return new SearchPageInfo(items, hasNextPage, schema) { Description = description };
        }

        /// <summary>
        /// SiteId is taken from the request, while WebId, ListId and the item ids come from the
        /// result row.
        /// </summary>
        private SearchAccountPermissionItem ConvertToSearchAccountPermissionItem(SearchParameterInfo searchParameterInfo, SearchAccountPermission searchAccountPermission)
        {
            SearchAccountPermissionItem searchAccountPermissionItem = new SearchAccountPermissionItem();
            searchAccountPermissionItem.SiteId = searchParameterInfo.SiteId.ToString();
            searchAccountPermissionItem.WebId = searchAccountPermission.WebId.ToString();
            searchAccountPermissionItem.ListId = searchAccountPermission.ListId.ToString();
            // ItemId holds the item's unique id as a string, and ItemIntId holds its integer id.
            searchAccountPermissionItem.ItemId = searchAccountPermission.ItemUniqueId.ToString();
            searchAccountPermissionItem.ItemIntId = searchAccountPermission.ItemId;
            searchAccountPermissionItem.AccountName = searchAccountPermission.PrincipalName;
            // A missing or empty title is replaced by a localized placeholder.
            searchAccountPermissionItem.Title = string.IsNullOrEmpty(searchAccountPermission.Title) ? Resources.DomainResource.Search_Result_NoTitle : searchAccountPermission.Title;
            searchAccountPermissionItem.Path = searchAccountPermission.ServerUrl;
            searchAccountPermissionItem.Permissions = FormatPermissionLevels(searchAccountPermission, searchParameterInfo.ExportToExcel);

            // Any PermissionType other than Unique is shown as inherited.
            if (searchAccountPermission.PermissionType == PermissionType.Unique)
            {
                searchAccountPermissionItem.Inheritance = Resources.DomainResource.SearchInheritance_Unique;
                searchAccountPermissionItem.IsInheritance = false;
            }
            else
            {
                searchAccountPermissionItem.Inheritance = Resources.DomainResource.SearchInheritance_Inheritance;
                searchAccountPermissionItem.IsInheritance = true;
            }

            // DataType sets both the localized level label and the grid item type; note that Site
            // maps to Web.
            switch (searchAccountPermission.DataType)
            {
                case SearchLevel.Site:
                    searchAccountPermissionItem.Level = Resources.DomainResource.SearchScope_Site;
                    searchAccountPermissionItem.ItemType = DataGridItemType.Web.ToString();
                    break;
                case SearchLevel.List:
                    searchAccountPermissionItem.Level = Resources.DomainResource.SearchScope_List;
                    searchAccountPermissionItem.ItemType = DataGridItemType.List.ToString();
                    break;
                case SearchLevel.Folder:
                    searchAccountPermissionItem.Level = Resources.DomainResource.SearchScope_Folder;
                    searchAccountPermissionItem.ItemType = DataGridItemType.Folder.ToString();
                    break;
                case SearchLevel.Item:
                    searchAccountPermissionItem.Level = Resources.DomainResource.SearchScope_Item;
                    searchAccountPermissionItem.ItemType = DataGridItemType.Item.ToString();
                    break;
                // Unknown data types get ItemType Other and leave Level unset.
                default:
                    searchAccountPermissionItem.ItemType = DataGridItemType.Other.ToString();
                    break;
            }
            return searchAccountPermissionItem;
        }

        /// <summary>
        /// Builds the Permissions text from the direct grants first, then one entry per domain
        /// group and one per SharePoint group. Each part uses a resource format with the joined
        /// levels as {0} and the group name as {1}.
        /// </summary>
        private string FormatPermissionLevels(SearchAccountPermission searchAccountPermission, bool exportToExcel)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            string permissionLevels = FormatPermissionLevels(searchAccountPermission.DirectlyGivenPermissions);
            // Direct grants are written only when the joined titles are non-empty; e.g. Read and
            // Contribute give "Read, Contribute".
            if (!string.IsNullOrEmpty(permissionLevels))
            {
                sb.AppendFormat(exportToExcel ? Resources.DomainResource.Search_Permissions_GivenDirectly_Excel : Resources.DomainResource.Search_Permissions_GivenDirectly, permissionLevels);
            }

            foreach (var domainGivenPermission in searchAccountPermission.DomainGivenPermissions)
            {
                if (exportToExcel)
                {
                    // The newline is added before every group entry, even the first, so in Excel
                    // mode with no direct grants the text begins with a newline.
                    sb.Append('\n');
                }
                sb.AppendFormat(exportToExcel ? Resources.DomainResource.Search_Permissions_GivenDomainGroup_Excel : Resources.DomainResource.Search_Permissions_GivenDomainGroup, FormatPermissionLevels(domainGivenPermission.Value), domainGivenPermission.Key);
            }

            foreach (var sharepointGivenPermission in searchAccountPermission.SharepointGroupGivenPermissions)
            {
                if (exportToExcel)
                {
                    sb.Append('\n');
                }
                // Passes the searched principal's id so that levels granted to other principals in
                // the group can be labeled with their login.
                sb.AppendFormat(exportToExcel ? Resources.DomainResource.Search_Permissions_GivenSharePointGroup_Excel : Resources.DomainResource.Search_Permissions_GivenSharePointGroup, FormatPermissionLevelsForSharePointGroup(sharepointGivenPermission.Value, searchAccountPermission.PrincipalId), sharepointGivenPermission.Key);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Joins role titles with ", ", writing Title(LoginName) for a level whose PrincipalId
        /// differs from the searched principal; e.g. Read for the principal and Edit for login X
        /// give "Read, Edit(X)".
        /// </summary>
        private string FormatPermissionLevelsForSharePointGroup(IEnumerable<SearchPermissionLevel> permissionLevels, int principleId)
        {
            string result = string.Empty;
            foreach (var permissionLevel in permissionLevels)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += ", ";
                }
                if (permissionLevel.PrincipalId != principleId)
                {
                    result += string.Format("{0}({1})", permissionLevel.RoleTitle, permissionLevel.LoginName);
                }
                else
                {
                    result += permissionLevel.RoleTitle;
                }
            }
            return result;
        }

        /// <summary>
        /// Joins role titles with ", "; an empty sequence gives an empty string.
        /// </summary>
        private string FormatPermissionLevels(IEnumerable<SearchPermissionLevel> permissionLevels)
        {
            string result = string.Empty;
            foreach (var permissionLevel in permissionLevels)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += ", ";
                }
                result += permissionLevel.RoleTitle;
            }
            return result;
        }
    }
}
