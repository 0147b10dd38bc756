/*
 * Adds predicate searches over SharePoint collections. Contains reports whether any element
 * matches, and FindFirstOrDefault returns the first match. Both give false or default(T) when the
 * predicate is null.
 */
using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.Common
{
    public static class SPFieldExtension
    {
        public static bool Contains<T>(this SPBaseCollection collection, System.Predicate<T> predicate)
        {
            if (predicate == null)
            {
                return false;
            }

            // The foreach casts each element to T, so an element of another type throws
            // InvalidCastException rather than being skipped.
            foreach (T item in collection)
            {
                if (predicate(item))
                {
                    return true;
                }
            }

            return false;
        }

        public static T FindFirstOrDefault<T>(this SPBaseCollection collection, System.Predicate<T> predicate)
        {
            if (predicate == null)
            {
                return default(T);
            }

            foreach (T item in collection)
            {
                if (predicate(item))
                {
                    return item;
                }
            }

            return default(T);
        }
    }
}
