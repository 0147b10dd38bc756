/*
 * Declares twelve builders of query strings, one for each combination of include or exclude,
 * current list or another list, and user, group or AD group. The user builders return a single
 * string, while the group and AD group builders return a list of strings. The variants for another
 * list take that SPList as an argument, and the current-list variants take no arguments.
 */
using System.Collections.Generic;
using Microsoft.SharePoint;
using GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule;
namespace GarriRex.ColumnViewPermission.API.DomainLayer.ColumnPermissionAnalyzerModule.ItemFieldsPermissionModule.PermissionPartModule.QueryModule
{
    interface IQueryFactory
    {
        string BuildExcludeCurrentListColumnUserQuery();
        List<string> BuildExcludeCurrentListColumnGroupQuerys();
        string BuildExcludeExternalListColumnUserQuery(SPList list);
        List<string> BuildExcludeExternalListColumnGroupQuerys(SPList list);
        string BuildIncludeCurrentListColumnUserQuery();
        List<string> BuildIncludeCurrentListColumnGroupQuerys();
        string BuildIncludeExternalListColumnUserQuery(SPList list);
        List<string> BuildIncludeExternalListColumnGroupQuerys(SPList list);
        List<string> BuildIncludeExternalListColumnADGroupQuerys(SPList list);
        List<string> BuildExcludeExternalListColumnADGroupQuerys(SPList list);
        List<string> BuildIncludeCurrentlListColumnADGroupQuerys();
        List<string> BuildExcludeCurrentListColumnADGroupQuerys();
    }
}
