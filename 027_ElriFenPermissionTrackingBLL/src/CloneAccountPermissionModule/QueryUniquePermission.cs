/*
 * Collects the list items that have their own permissions, either across a whole list or only
 * beneath one folder. Both overloads ask the list for its uniquely secured item infos and then
 * load each kept entry with GetItemById, so each result costs one extra lookup; a null info
 * collection yields an empty list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.BLL.CloneAccountPermissionModule
{
    class QueryUniquePermission
    {
        public QueryUniquePermission()
        {
            
        }

        public IList<SPListItem> GetItemsWithUniquePermission(SPList list)
        {
            IList<SPListItem> items = new List<SPListItem>();
            Collection<SPListItemInfo> itemInfos = list.GetItemsWithUniquePermissions();
            if (itemInfos != null)
            {
                foreach (var itemInfo in itemInfos)
                {
                    items.Add(list.GetItemById(itemInfo.Id));
                }
            }
            return items;
        }

        public IList<SPListItem> GetItemsWithUniquePermission(SPFolder folder)
        {
            IList<SPListItem> items = new List<SPListItem>();
            SPList list = folder.Item.ParentList;
            var folderUrl = string.Format("{0}/", folder.ServerRelativeUrl);
            Collection<SPListItemInfo> itemsInfo = list.GetItemsWithUniquePermissions();
            if (itemsInfo != null)
            {
                foreach (SPListItemInfo itemInfo in itemsInfo)
                {
                    // The trailing slash on the folder URL keeps out the folder itself and
                    // look-alike siblings: for folder "/Docs/F", an entry "Docs/F/a.txt" becomes
                    // "/Docs/F/a.txt" and matches, while "Docs/F2/b.txt" does not; case is
                    // ignored.
                    if (string.Format("/{0}", itemInfo.Url).StartsWith(folderUrl, System.StringComparison.OrdinalIgnoreCase))
                    {
                        items.Add(list.GetItemById(itemInfo.Id));
                    }
                }
            }
            return items;
        }
    }
}
