using System;
using Microsoft.SharePoint;

namespace ElriFen.Integration.Permission
{
    /// <summary>
    /// Fetching column permission/view permission instance factory
    /// </summary>
    public class PermissionFactory
    {
        /// <summary>
        /// Create a permission interface instance
        /// </summary>
        /// <typeparam name="T">interface type</typeparam>
        /// <param name="list">target SPList</param>
        /// <returns>instance</returns>
        public static T Create<T>(SPList list)
        {
            return (T)Create(typeof(T), list);
        }

        /// <summary>
        /// Create a permission interface instance
        /// </summary>
        /// <param name="type">interface type</param>
        /// <param name="list">target SPList</param>
        /// <returns>instance</returns>
        public static object Create(Type type, SPList list)
        {
            // Types are compared exactly, so a derived or other interface type falls through to
            // the exception.
            if (type == typeof(IColumnPermission))
            {
                return new ColumnPermissionAdapter(list);
            }
            else if (type == typeof(IVeiwPermission))
            {
                return new ViewPermissionAdapter(list);
            }
            else
            {
                // Any other type throws rather than returning null.
                throw new NotSupportedException("permision type not support.");
            }
        }
    }
}
