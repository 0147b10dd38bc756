// Stand-in for Microsoft.SharePoint.SPContext, which no registry serves: the SharePoint context of the current web
// request, made from HttpContext.Current: site and web from the request URL, list from the query string's "List"
// (a GUID; else the list the URL is in), item from "ID", the user from the request's user name or the farm's
// DefaultUser. Outside a request there is none (null).
using System;
using System.Web;

namespace Microsoft.SharePoint
{
    public partial class SPContext
    {
        private const string ItemKey = "Microsoft.SharePoint.SPContext";
        private readonly HttpContext http;
        private SPList list;
        private bool listResolved;
        private SPListItem item;
        private bool itemResolved;
        private readonly int explicitItemId;
        private readonly Guid explicitListId;

        private SPContext(HttpContext http, SPWeb web, int itemId, Guid listId)
        {
            this.http = http;
            Web = web;
            Site = web.Site;
            explicitItemId = itemId;
            explicitListId = listId;
        }

        /// <summary>The context of the current request (kept for the request), or null outside a request.</summary>
        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                return http == null ? null : GetContext(http);
            }
        }

        public static SPContext GetContext(HttpContext context)
        {
            var current = context.Items[ItemKey] as SPContext;
            if (current == null)
            {
                var site = new SPSite(context.Request.Url.GetLeftPart(UriPartial.Path));
                current = new SPContext(context, site.OpenWeb(), -1, Guid.Empty);
                context.Items[ItemKey] = current;
            }
            return current;
        }

        /// <summary>A context for an item of a list of the given web.</summary>
        public static SPContext GetContext(HttpContext context, int itemId, Guid listId, SPWeb web)
        {
            return new SPContext(context, web, itemId, listId);
        }

        public SPSite Site { get; private set; }

        public SPWeb Web { get; private set; }

        public SPList List
        {
            get
            {
                if (!listResolved)
                {
                    listResolved = true;
                    Guid id = explicitListId;
                    string text = http == null ? null : http.Request.QueryString["List"];
                    if (id == Guid.Empty && !string.IsNullOrEmpty(text))
                        Guid.TryParse(text, out id);
                    if (id != Guid.Empty)
                        list = Web.Lists.GetList(id, true);
                    else if (http != null && explicitItemId < 0)
                        list = Web.FindListByUrl(Uri.UnescapeDataString(http.Request.Url.AbsolutePath));
                }
                return list;
            }
        }

        public Guid ListId
        {
            get { return List == null ? Guid.Empty : List.ID; }
        }

        public int ItemId
        {
            get
            {
                if (explicitItemId >= 0)
                    return explicitItemId;
                int id;
                string text = http == null ? null : http.Request.QueryString["ID"];
                return text != null && int.TryParse(text, out id) ? id : 0;
            }
        }

        public SPListItem ListItem
        {
            get
            {
                if (!itemResolved)
                {
                    itemResolved = true;
                    if (List != null && ItemId > 0)
                        item = List.GetItemById(ItemId);
                }
                return item;
            }
        }

        public SPItem Item
        {
            get { return ListItem; }
        }

        public SPFile File
        {
            get { return ListItem == null ? null : ListItem.File; }
        }

        /// <summary>The folder being browsed: the query string's "RootFolder" (server-relative URL).</summary>
        /// <summary>The folder of the request's RootFolder, else the root folder of the context's list.</summary>
        public string RootFolderUrl
        {
            get
            {
                if (http == null)
                    return null;
                string folder = http.Request.QueryString["RootFolder"];
                return string.IsNullOrEmpty(folder) && List != null ? List.RootFolder.ServerRelativeUrl : folder;
            }
        }

        /// <summary>The columns of the context's list.</summary>
        public SPFieldCollection Fields
        {
            get { return List == null ? null : List.Fields; }
        }

        public SPRegionalSettings RegionalSettings
        {
            get { return Web.RegionalSettings; }
        }

        public SPViewContext ViewContext
        {
            get { return new SPViewContext(this, http == null ? null : http.Request.QueryString["View"]); }
        }

        public bool IsDesignTime
        {
            get { return false; }
        }
    }
}
