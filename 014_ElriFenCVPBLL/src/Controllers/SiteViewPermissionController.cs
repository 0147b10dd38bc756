using System.Collections.Generic;
using System.Linq;
using ElriFen.PermissionBoost.Settings;
using Microsoft.SharePoint;

namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>The view permission settings overview of a web: its lists that the user may manage, a page at a time.</summary>
    public static class SiteViewPermissionController
    {
        /// <summary>
        /// The page pageIndex (from 1; moved back to the last page when past it) of pageCount rows of the web's
        /// visible lists that the user may manage, filtered by queryType; totalCount is the number of rows in all pages.
        /// </summary>
        public static List<ViewPermissionManageModel> GetWebPermissionConfigurations(SPWeb web, SPUser user, int pageCount, ref int pageIndex, ListQueryType queryType, ref int totalCount)
        {
            List<ViewPermissionManageModel> rows = new List<ViewPermissionManageModel>();
            foreach (SPList list in web.Lists.Cast<SPList>().Where(list => !list.Hidden))
            {
                if (user != null && !list.DoesUserHavePermissions(user, SPBasePermissions.ManageLists))
                {
                    continue;
                }
                bool configured = ViewPermissionMainController.HasViewPermissionConf(list);
                if ((queryType == ListQueryType.Configured && !configured) || (queryType == ListQueryType.NotConfigured && configured))
                {
                    continue;
                }
                ViewPermissionConf conf = ViewPermissionMainController.LoadViewPermissionConf(list);
                rows.Add(new ViewPermissionManageModel
                {
                    ListId = list.ID,
                    ListTitle = list.Title,
                    ListUrl = list.DefaultViewUrl,
                    Configured = configured,
                    Enabled = conf.Enabled,
                    PartCount = conf.PermissionParts.Count
                });
            }
            totalCount = rows.Count;
            if (pageCount <= 0)
            {
                pageIndex = 1;
                return rows;
            }
            int lastPage = System.Math.Max(1, (totalCount + pageCount - 1) / pageCount);
            pageIndex = System.Math.Min(System.Math.Max(1, pageIndex), lastPage);
            return rows.Skip((pageIndex - 1) * pageCount).Take(pageCount).ToList();
        }
    }
}
