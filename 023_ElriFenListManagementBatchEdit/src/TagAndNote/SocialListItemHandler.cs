/*
 * Resolves a SharePoint list item from a list id string and an item id string, taken either from
 * the page query string or from the caller, and exposes whether the item exists, a display name
 * and an absolute URL. The list and the item are looked up lazily on first access and cached
 * together with flags, so each lookup runs at most once per handler, even when it finds nothing.
 * Numeric item ids are fetched directly by id. Non-numeric ids are matched by a CAML query against
 * RecurrenceID on lists that have that field, or against BdcIdentity on external lists. All
 * lookups go through SPContext.Current.Web.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using System.Web;

namespace ElriFen.ListManagement.BatchEdit.TagAndNote
{
    /// <summary>
    /// Handler for social list items
    /// </summary>
    public class SocialListItemHandler
    {
        /// <summary>
        /// item querystring
        /// </summary>
        public static string ItemIdKeyName = "id";
        /// <summary>
        /// list querystring
        /// </summary>
        public static string ListIdKeyName = "listid";
        /// <summary>
        /// Each cached value has its own flag so that a null result is remembered instead of
        /// triggering another lookup.
        /// </summary>
        private SPListItem m_item;
        private bool m_itemInitalized;
        private SPList m_list;
        private bool m_listInitialized;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="page">Web page</param>
        public SocialListItemHandler(System.Web.UI.Page page)
        {
            // The query-string keys are the static ListIdKeyName and ItemIdKeyName; a missing list
            // id leaves ListId null, and List then returns null.
            ListId = page.Request.QueryString[ListIdKeyName];
            ItemId = page.Request.QueryString[ItemIdKeyName];
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="listId">List id</param>
        /// <param name="itemId">Item id</param>
        public SocialListItemHandler(string listId, string itemId)
        {
            ListId = listId;
            ItemId = itemId;
        }

        private SPListItem QueryItemById(string fieldName, string fieldType, string id)
        {
            // Builds a CAML equality query on the given field and value type, limited to one row,
            // with recurrences expanded so that single recurrence instances can match.
            SPQuery spQuery = new SPQuery();
            spQuery.RowLimit = 1;
            spQuery.ExpandRecurrence = true;
            // The id is XML-escaped before it is placed inside the Value element.
            spQuery.Query = "<Query><Where><Eq><FieldRef Name='" + fieldName + "' /><Value Type='" + fieldType + "'>" + System.Security.SecurityElement.Escape(id) + "</Value></Eq></Where></Query>";
            SPListItem result = null;
            SPListItemCollection itemCollection = List.GetItems(spQuery);
            // Only a result of exactly one item counts; with RowLimit 1 an empty result yields
            // null.
            if (itemCollection != null && itemCollection.Count == 1)
            {
                result = itemCollection[0]; 
            }
            return result;
        }

        /// <summary>
        /// Whether the target item available
        /// </summary>
        public bool IsItemAvailable
        {
            get
            {
                return Item != null;
            }
        }

        private SPListItem Item
        {
            get
            {
                // The flag is set before the lookup, so an id that fails to resolve is not tried
                // again; if List is null the flag stays unset, but List itself is cached, so no
                // work repeats.
                if (!m_itemInitalized && List != null)
                {
                    m_itemInitalized = true;
                    int intItemId = 0;
                    // A numeric id such as "12" goes straight to GetItemById; an ArgumentException
                    // for a missing item is swallowed and leaves the item null.
                    if (int.TryParse(ItemId, out intItemId))
                    {
                        try
                        {
                            m_item = List.GetItemById(intItemId);
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                    else if (!List.HasExternalDataSource && List.Fields.ContainsField("RecurrenceID"))
                    {
                        // A non-numeric id on a non-external list with a RecurrenceID field is
                        // compared as a DateTime value; on a plain list without that field no
                        // branch runs and the item stays null.
                        m_item = QueryItemById("RecurrenceID", "DateTime", ItemId);
                    }
                    else if (List.HasExternalDataSource)
                    {
                        // External lists are matched as text against the BdcIdentity field.
                        m_item = QueryItemById("BdcIdentity", "Text", ItemId);
                    }
                }
                return m_item;
            }
        }

        private string ItemId { get; set; }

        /// <summary>
        /// Item name
        /// </summary>
        public string ItemName
        {
            get
            {
                string name = String.Empty;

                if (!IsItemAvailable)
                {
                    return name;
                }

                // External items fall back to the Entity property of the list data source when
                // their title is empty; other items use SPListItem.Name.
                if (List.HasExternalDataSource)
                {
                    if (!string.IsNullOrEmpty(Item.Title))
                    {
                        return Item.Title;
                    }

                    return List.DataSource.GetProperty("Entity");
                }

                return Item.Name;
            }
        }

        /// <summary>
        /// Item url
        /// </summary>
        public Uri ItemUrl
        {
            get
            {
                if (!IsItemAvailable)
                {
                    return null;
                }

                string urlString = String.Empty;

                // Documents use the item URL, folders the folder URL, and other items the list
                // display form with the raw ItemId appended as ?ID=. Slashes are trimmed on both
                // sides of each join, so a web URL ending in "/" and a path starting with "/" end
                // up separated by exactly one slash.
                if (List.BaseType == SPBaseType.DocumentLibrary)
                {
                    urlString = SPContext.Current.Web.Url.TrimEnd('/') + "/" + Item.Url.TrimStart('/');
                }
                else if (SPFileSystemObjectType.Folder == Item.FileSystemObjectType)
                {
                    urlString = SPContext.Current.Web.Url.TrimEnd('/') + "/" + Item.Folder.Url.TrimStart('/');
                }
                else
                {
                    urlString = SPContext.Current.Web.Url.TrimEnd('/') + "/" + List.Forms[PAGETYPE.PAGE_DISPLAYFORM].Url.TrimStart('/') + "?ID=" + ItemId;
                }

                // new Uri throws UriFormatException if the joined string is not an absolute URI.
                return new Uri(urlString);
            }
        }

        private SPList List
        {
            get
            {
                if (!m_listInitialized)
                {
                    // The flag is set first, so a bad id is parsed only once; a null, malformed or
                    // out-of-range string is caught and leaves Guid.Empty, which, like an explicit
                    // empty GUID, makes this property return null.
                    m_listInitialized = true;
                    Guid baseListId = Guid.Empty;
                    try
                    {
                        baseListId = new Guid(ListId);
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    catch (FormatException)
                    {
                    }
                    catch (OverflowException)
                    {
                    }
                    if (Guid.Empty.Equals(baseListId))
                    {
                        return null;
                    }
                    // The list is looked up in the current context web, not in a web derived from
                    // the id.
                    m_list = SPContext.Current.Web.Lists[baseListId];
                }
                return m_list;
            }
        }

        private string ListId { get; set; }

        /// <summary>
        /// List title
        /// </summary>
        public string ListTitle
        {
            get
            {
                string listTitle = string.Empty;
                // Gives an empty string when the list cannot be resolved.
                if (List != null)
                {
                    listTitle = List.Title;
                }

                return listTitle;
            }
        }
    }
}
