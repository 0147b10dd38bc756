using System;
using System.Collections.Generic;
using System.Linq;
using ElriFen.PermissionBoost.Settings;
using Microsoft.SharePoint;

namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>The permission settings overview of a web: its lists that the user may manage, a page at a time.</summary>
    public static class SiteViewPermissionController
    {
        /// <summary>The view permission overview.</summary>
        public static List<ViewPermissionManageModel> GetWebPermissionConfigurations(SPWeb web, SPUser user, int pageCount, ref int pageIndex, ListQueryType queryType, ref int totalCount)
        {
            return GetListConfigurations(web, user, pageCount, ref pageIndex, queryType, ref totalCount, list =>
            {
                ViewPermissionConf conf = ViewPermissionMainController.LoadViewPermissionConf(list);
                return new ViewPermissionManageModel
                {
                    Configured = ViewPermissionMainController.HasViewPermissionConf(list),
                    Enabled = conf.Enabled,
                    PartCount = conf.PermissionParts.Count
                };
            });
        }

        /// <summary>
        /// The page pageIndex (from 1; moved back to the last page when past it) of pageCount rows of the web's
        /// visible lists that the user may manage, each described by describe and filtered by queryType;
        /// totalCount is the number of rows in all pages.
        /// </summary>
        internal static List<ViewPermissionManageModel> GetListConfigurations(SPWeb web, SPUser user, int pageCount, ref int pageIndex, ListQueryType queryType, ref int totalCount, Func<SPList, ViewPermissionManageModel> describe)
        {
            List<ViewPermissionManageModel> rows = new List<ViewPermissionManageModel>();
            foreach (SPList list in web.Lists.Cast<SPList>().Where(list => !list.Hidden))
            {
                if (user != null && !list.DoesUserHavePermissions(user, SPBasePermissions.ManageLists))
                {
                    continue;
                }
                ViewPermissionManageModel row = describe(list);
                if ((queryType == ListQueryType.Configured && !row.Configured) || (queryType == ListQueryType.NotConfigured && row.Configured))
                {
                    continue;
                }
                row.ListId = list.ID;
                row.ListTitle = list.Title;
                row.ListUrl = list.DefaultViewUrl;
                rows.Add(row);
            }
            totalCount = rows.Count;
            if (pageCount <= 0)
            {
                pageIndex = 1;
                return rows;
            }
            int lastPage = Math.Max(1, (totalCount + pageCount - 1) / pageCount);
            pageIndex = Math.Min(Math.Max(1, pageIndex), lastPage);
            return rows.Skip((pageIndex - 1) * pageCount).Take(pageCount).ToList();
        }
    }
}
