// Stand-in for Microsoft.SharePoint.ApplicationPages.VersionsPage (the members 008's SiteActionAddPoint reads):
// the list (query string "list", a GUID) and the item (query string "ID") whose versions the page shows.
using System;

namespace Microsoft.SharePoint.ApplicationPages
{
    public partial class VersionsPage
    {
        private SPList list;
        private SPListItem item;

        public SPList List
        {
            get
            {
                string listId = Request.QueryString["list"];
                if (list == null && !string.IsNullOrEmpty(listId))
                    list = Web.Lists[new Guid(listId)];
                return list;
            }
        }

        public SPListItem m_item
        {
            get
            {
                string itemId = Request.QueryString["ID"];
                if (item == null && List != null && !string.IsNullOrEmpty(itemId))
                    item = List.GetItemById(int.Parse(itemId));
                return item;
            }
        }
    }
}
