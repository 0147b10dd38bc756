using System;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Collections.Generic;
using ElriFen.CrossSiteLookup;
using Microsoft.SharePoint.Utilities;

namespace ElriFen.CrossSiteLookup.Utilities
{
    /// <summary>
    /// 继续沿用那个带ElriFen的Extension Mehtod的一点旧制。所以没改名
    /// </summary>
    public static class ElriFenExtension
    {

        /// <summary>
        /// 获取字段，但是不使用异常
        /// </summary>
        /// <param name="fields"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static SPField TryGetFieldByID(this SPFieldCollection fields, Guid id)
        {
            // Any exception from the collection is swallowed and reported as null, so callers
            // cannot tell a missing field from a failed lookup.
            try
            {
                if (fields.Contains(id))
                {
                    return fields[id];
                }
            }
            catch
            { }
            return null;
        }


        /// <summary>
        /// 获取视图，但是不使用异常
        /// </summary>
        /// <param name="views"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static SPView TryGetViewByID(this SPViewCollection views, Guid id)
        {
            // Linear scan with exceptions swallowed; returns null both when no view has the ID and
            // when enumeration fails.
            try
            {
                foreach (SPView view in views)
                {
                    if (view.ID == id)
                    {
                        return view;
                    }
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Provides an extension method of SPListItemCollection that can get the first SPListItmem that matched the given condition.
        /// </summary>
        /// <param name="itemCollection">the SPlistItemCollection instance</param>
        /// <param name="predicate">the </param>
        /// <returns></returns>
        public static SPListItem FirstOrDefault(this SPListItemCollection itemCollection, Func<SPListItem, bool> predicate)
        {
            // Indexes the collection by position on each check; returns null for an empty
            // collection or no match.
            for (int i = 0; i < itemCollection.Count; i++)
            {
                if (predicate(itemCollection[i]))
                {
                    return itemCollection[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Provides an extension method to SPListItemCollection that convert it into a List of SPListItem
        /// </summary>
        /// <param name="itemCollection">The SPListItemCollection instance</param>
        /// <returns></returns>
        public static List<SPListItem> ToList(this SPListItemCollection itemCollection)
        {
            List<SPListItem> items = new List<SPListItem>();
            foreach (SPListItem item in itemCollection)
            {
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// Provides an extends method of fined the index of the first element that matched the given condition
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="itemCollection">the IList instance</param>
        /// <param name="predicate">the </param>
        /// <returns></returns>
        public static int IndexOf<T>(this IList<T> itemCollection, Func<T, bool> predicate)
        {
            // Returns -1 when nothing matches or the list is empty, like List.IndexOf.
            for (int i = 0; i < itemCollection.Count; i++)
            {
                if (predicate(itemCollection[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// algorithm in order to find the specifies control from the given root control
        /// </summary>
        /// <param name="root"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        public static Control FindControlRecursivly(this Control root, Predicate<Control> predicate)
        {
            // Depth first, parent before its children, returning the first match; the root itself
            // is never tested, and a null root gives null.
            if (root != null)
            {
                foreach (Control control in root.Controls)
                {
                    if (predicate(control))
                    {
                        return control;
                    }

                    var ctrl = FindControlRecursivly(control, predicate);
                    if (ctrl != null)
                    {
                        return ctrl;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// algorithm in order to reset the control that meeting that specifies condition.
        /// /// </summary>
        /// <param name="root"></param>
        /// <param name="predicate"></param>
        /// <param name="action"></param>
        public static void ReSetControl(this Control root, Predicate<Control> predicate, Action<Control> action)
        {
            if (root != null)
            {
                foreach (Control control in root.Controls)
                {
                    // A matching control's children are not searched, so a matching nested control
                    // inside an already matched one is left alone.
                    if (predicate(control))
                    {
                        action(control);
                    }
                    else
                    {
                        ReSetControl(control, predicate, action);
                    }
                }
            }
        }

        /// <summary>
        /// get the list that has the given guid from the given web
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="listID"></param>
        /// <returns></returns>
        public static SPList TryGetList(this SPListCollection collection, Guid listID)
        {
            // Enumerates every list rather than using an ID lookup, so an unknown ID gives null
            // instead of throwing.
            foreach (SPList list in collection)
            {
                if (list.ID == listID)
                {
                    return list;
                }
            }
            return null;
        }
    }
}
