/*
 * Gives callers column permission objects for a SharePoint list, and returns null when the list is
 * null.
 */
using System;
using ElriFen.ListManagement.Core.Compatibility.Permission;
using Microsoft.SharePoint;
using System.Web;

namespace ElriFen.Integration.Permission
{
    public class ClassifierCvpCache
    {
        public static IColumnPermission LoadColumnPermission(SPList list)
        {
            // Builds a new adapter on each call; nothing is cached here.
            return list != null ? PermissionFactory.Create<IColumnPermission>(list) : null;
        }


        public static IColumnAPI LoadColumnAPI(SPList list)
        {
            if (list != null)
            {
                // Caches one object per list per HTTP request. The key holds the list ID, and
                // HttpContext.Items lasts only as long as the request. A stored null is rebuilt.
                string key = string.Format("List_{0}_ColumnAPICache", list.ID);
                HttpContext context = HttpContext.Current;

                IColumnAPI columnApi;
                if (context != null)
                {
                    if (context.Items.Contains(key) && context.Items[key] != null)
                    {
                        columnApi = context.Items[key] as IColumnAPI;
                    }
                    else
                    {
                        PermissionAPIFactory factory = new PermissionAPIFactory();
                        columnApi = factory.CreateColumnAPI(list);
                        context.Items[key] = columnApi;
                    }
                }
                else
                {
                    // Outside a web request there is no context to cache in, so each call creates
                    // a new object.
                    PermissionAPIFactory factory = new PermissionAPIFactory();
                    columnApi = factory.CreateColumnAPI(list);
                }
                return columnApi;
            }

            return null;
        }
    }
}
