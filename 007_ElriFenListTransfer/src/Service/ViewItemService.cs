/*
 * Builds one page of list items for display and counts the items a view returns, through one
 * lazily created instance. GetViewItemCollection resolves the list and view, picks a fixed field
 * set by whether the list is a document library, queries the view restricted to those fields and
 * an optional folder, takes the requested page, and turns each row into a ViewItem with one
 * FieldValue per field. CountOfItems reuses the view and folder resolution but fetches only IDs
 * with no row limit.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System;
using System.Collections.Generic;
using System.Text;
using ElriFen.ListTransfer.Data;
namespace ElriFen.ListTransfer.Service
{
    internal class ViewItemService
    {
        /// <summary>
        /// Fields fetched for document libraries; each must exist on the list, because
        /// GetFieldByInternalName throws for an unknown name.
        /// </summary>
        private static readonly string[] DocumentLibraryViewFields = new string[]
        {
            "FileLeafRef",
            "File_x0020_Size",
            "ID",
            "DocIcon",
            "ServerUrl"
        };
        /// <summary>
        /// Fields whose titles become column headers; each display array is a subset of the
        /// matching fetched array, in header order.
        /// </summary>
        private static readonly string[] DisplayDocumentLibraryFields = new string[]
        {
            "DocIcon",
            "FileLeafRef",
            "File_x0020_Size"
        };
        private static readonly string[] ListViewFields = new string[]
        {
            "Title",
            "ID",
            "DocIcon",
            "ServerUrl"
        };
        private static readonly string[] DisplayListFields = new string[]
        {
            "DocIcon",
            "Title"
        };
        private static ViewItemService instance;
        /// <summary>
        /// Created on first access and reused for every later call.
        /// </summary>
        public static ViewItemService Instance
        {
            get
            {
                if (ViewItemService.instance == null)
                {
                    ViewItemService.instance = new ViewItemService();
                }
                return ViewItemService.instance;
            }
        }
        /// <summary>
        /// pageInfo is a zero-based page index and the view's RowLimit is the page size; an empty
        /// or unusable rootFolder leaves the query without a folder.
        /// </summary>
        public ViewItemCollection GetViewItemCollection(SPWeb web, Guid listId, Guid viewId, uint pageInfo, string rootFolder)
        {
            SPList list = web.Lists[listId];
            SPView view = this.GetView(list, viewId);
            List<SPField> viewFields = this.GetViewFields(list);
            SPQuery query = this.Query(view, viewFields);
            query.Folder = this.GetFolder(web, rootFolder);
            SPListItemCollection listItems = this.GetListItems(list, query, pageInfo, view.RowLimit);
            return this.GetViewItemCollection(list, viewFields, listItems);
        }
        private SPView GetView(SPList list, Guid viewId)
        {
            SPView view = null;
            // An empty viewId selects the list's default view.
            if (viewId != Guid.Empty)
            {
                view = list.GetView(viewId);
            }
            else
            {
                view = list.DefaultView;
            }
            return view;
        }
        public int CountOfItems(SPWeb web, Guid listId, Guid viewId, string rootFolder)
        {
            int count = 0;
            SPList list = web.Lists[listId];
            SPView view = this.GetView(list, viewId);
            SPQuery query = new SPQuery(view);
            query.Folder = this.GetFolder(web, rootFolder);
            // Only IDs are fetched and the row limit is lifted, so Count covers every matching
            // item in the folder rather than one page.
            query.ViewFields = "<FieldRef Name='ID' />";
            query.RowLimit = uint.MaxValue;
            count = list.GetItems(query).Count;
            return count;
        }
        private ViewItemCollection GetViewItemCollection(SPList list, List<SPField> viewFields, SPListItemCollection listItems)
        {
            ViewItemCollection collection = new ViewItemCollection();
            // A null collection, which GetListItems returns for a page past the end, yields an
            // empty result without header names.
            if (listItems != null)
            {
                collection.DisplayFieldNames.AddRange(this.DisplayFields(list));
                foreach (SPListItem item in listItems)
                {
                    ViewItem viewItem = new ViewItem();
                    foreach (SPField viewField in viewFields)
                    {
                        FieldValue value = new FieldValue(viewItem)
                        {
                            DisplayName = viewField.Title,
                            Name = viewField.InternalName,
                            Value = item[viewField.InternalName],
                            DisplayValue = viewField.GetFieldValueAsText(item[viewField.InternalName])
                        };
                        // Each value is keyed by the field's display title and holds both the
                        // stored value and its display text.
                        viewItem.FieldValues.Add(viewField.Title, value);
                    }

                    viewItem.Url = item.Url;
                    // Folder rows are flagged and get the folder's server-relative URL in place of
                    // the item URL.
                    if (item.Folder != null)
                    {
                        viewItem.IsFolder = true;
                        viewItem.Url = item.Folder.ServerRelativeUrl;
                    }
                    viewItem.Id = item.ID;
                    collection.Items.Add(viewItem);
                }
            }
            return collection;
        }
        private SPFolder GetFolder(SPWeb web, string url)
        {
            SPFolder folder = null;
            if (!string.IsNullOrEmpty(url))
            {
                folder = web.GetFolder(url);
                // A folder is used only if it exists, belongs to a list and has a list item;
                // otherwise null is returned and the query is not limited to a folder.
                if (!folder.Exists || folder.ParentListId == Guid.Empty || folder.Item == null)
                {
                    folder = null;
                }
            }
            return folder;
        }
        private List<string> DisplayFields(SPList list)
        {
            List<string> displayFieldNames = new List<string>();
            string[] fieldNames = ViewItemService.DisplayListFields;
            if (list.BaseType == SPBaseType.DocumentLibrary)
            {
                fieldNames = ViewItemService.DisplayDocumentLibraryFields;
            }
            string name;
            for (int i = 0; i < fieldNames.Length; i++)
            {
                name = fieldNames[i];
                displayFieldNames.Add(list.Fields.GetFieldByInternalName(name).Title);
            }
            return displayFieldNames;
        }
        private SPQuery Query(SPView view, List<SPField> viewFields)
        {
            // Keeps the view's own query and replaces only its view fields with the fixed list.
            SPQuery query = new SPQuery(view);
            StringBuilder builder = new StringBuilder();
            foreach (SPField field in viewFields)
            {
                builder.AppendFormat("<FieldRef Name='{0}' />", field.InternalName);
            }
            query.ViewFields = builder.ToString();
            return query;
        }
        private List<SPField> GetViewFields(SPList list)
        {
            List<SPField> fields = new List<SPField>();
            string[] names = ViewItemService.ListViewFields;
            if (list.BaseType == SPBaseType.DocumentLibrary)
            {
                names = ViewItemService.DocumentLibraryViewFields;
            }
            string name;
            SPField field;
            for (int i = 0; i < names.Length; i++)
            {
                name = names[i];
                field = list.Fields.GetFieldByInternalName(name);
                fields.Add(field);
            }
            return fields;
        }
        private SPListItemCollection GetListItems(SPList list, SPQuery query, uint pageInfo, uint pageLimit)
        {
            SPListItemCollection collection = null;
            // Page 0 returns the first page with the row limit taken from the view.
            if (pageInfo == 0u)
            {
                collection = list.GetItems(query);
            }
            else
            {
                // Example: pageInfo 2 with a page size of 30 first fetches 60 rows to get the
                // position after them, then a second query from that position fetches rows 61 to
                // 90.
                uint rowLimit = pageInfo * pageLimit;
                query.RowLimit = rowLimit;
                collection = list.GetItems(query);
                if (collection.ListItemCollectionPosition != null)
                {
                    // The new query copies only Query, ViewFields and Folder from the view query.
                    SPQuery nextQuery = new SPQuery();
                    nextQuery.Query = query.Query;
                    nextQuery.ViewFields = query.ViewFields;
                    nextQuery.Folder = query.Folder;
                    nextQuery.ListItemCollectionPosition = collection.ListItemCollectionPosition;
                    nextQuery.RowLimit = pageLimit;
                    collection = list.GetItems(nextQuery);
                }
                else
                {
                    // No position means nothing follows the skipped rows, so the requested page is
                    // empty.
                    collection = null;
                }
            }
            return collection;
        }
    }
}
