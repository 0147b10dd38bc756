/*
 * Exposes view-level permission checks for a SharePoint list by forwarding each call to a
 * runtime-loaded implementation through SPBAdapterBase. Each DoesUserHavePermissionToAccessView
 * overload builds a Type array and a matching argument array for TryInvokeMethod. If the
 * implementation or the exact method is absent, the answer is true, and GetAccessibleViews falls
 * back to every view of the list. Exceptions from the implementation reach the caller unwrapped.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;

namespace ElriFen.Integration.Permission
{
    internal class ViewPermissionAdapter : SPBAdapterBase, IVeiwPermission
    {
        /// <summary>
        /// Only stores the list; loading waits until the first check or the first read of
        /// ProductExists.
        /// </summary>
        internal ViewPermissionAdapter(SPList list) : base(list) { }

        #region IVeiwPermission Members
        /// <summary>
        /// Type name looked up in whichever candidate assembly loaded first.
        /// </summary>
        protected override string ImplementTypeName
        {
            get
            {
                return "ElriFen.PermissionBoost.Integration.ViewPermissionImpl";
            }
        }

        /// <summary>
        /// Reading this performs the one-time load; it is true only when the implementation
        /// instance was created.
        /// </summary>
        public bool ProductExists
        {
            get
            {
                return this.InstanceAvailable;
            }
        }

        /// <summary>
        /// False without an instance or without a public Enabled property. Otherwise the value must
        /// be a bool or the cast throws.
        /// </summary>
        public bool Enabled
        {
            get
            {
                if (!ProductExists)
                {
                    return false;
                }

                object enabled = null;
                if (!this.TryReadProperty("Enabled", out enabled))
                {
                    return false;
                }

                return (bool)enabled;
            }
        }

        /// <summary>
        /// View addressed by a name string, passed to the implementation unchanged. Defaults to
        /// true when no method is found.
        /// </summary>
        public bool DoesUserHavePermissionToAccessView(SPUser user, string viewName)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessView",
                    new Type[]{
                        typeof(SPUser),
                        typeof(string)                    },
                    new object[]{
                        user,
                        viewName
                    },
                    out accessable))
            {
                return true;
            }

            // The implementation must return a bool; unboxing null or any other type throws.
            return (bool)accessable;
        }

        /// <summary>
        /// Same check for an SPView object; the types array must name SPView for GetMethod to
        /// match.
        /// </summary>
        public bool DoesUserHavePermissionToAccessView(SPUser user, SPView view)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessView",
                    new Type[]{
                        typeof(SPUser),
                        typeof(SPView)                    },
                    new object[]{
                        user,
                        view
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Same check by view ID.
        /// </summary>
        public bool DoesUserHavePermissionToAccessView(SPUser user, Guid viewId)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessView",
                    new Type[]{
                        typeof(SPUser),
                        typeof(Guid)                    },
                    new object[]{
                        user,
                        viewId
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Adds the ignoreColumnPermission flag as a third argument. What it does is up to the
        /// implementation, and the fallback stays true whatever the flag is.
        /// </summary>
        public bool DoesUserHavePermissionToAccessView(SPUser user, string viewName, bool ignoreColumnPermission)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessView",
                    new Type[]{
                        typeof(SPUser),
                        typeof(string),
                        typeof(bool)                    },
                    new object[]{
                        user,
                        viewName,
                        ignoreColumnPermission
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// SPView plus the flag, typed as bool so GetMethod matches the three-parameter overload.
        /// </summary>
        public bool DoesUserHavePermissionToAccessView(SPUser user, SPView view, bool ignoreColumnPermission)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessView",
                    new Type[]{
                        typeof(SPUser),
                        typeof(SPView),
                        typeof(bool)                    },
                    new object[]{
                        user,
                        view,
                        ignoreColumnPermission
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// View ID plus the flag; falls back to true.
        /// </summary>
        public bool DoesUserHavePermissionToAccessView(SPUser user, Guid viewId, bool ignoreColumnPermission)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessView",
                    new Type[]{
                        typeof(SPUser),
                        typeof(Guid),
                        typeof(bool)                    },
                    new object[]{
                        user,
                        viewId,
                        ignoreColumnPermission
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Returns the implementation's IList&lt;SPView&gt; when its method ran. Otherwise it
        /// copies every view of list.Views into a new list, or returns an empty list when the
        /// adapter has no list.
        /// </summary>
        public IList<SPView> GetAccessibleViews(SPUser user)
        {
            object accessableViews;
            if (TryInvokeMethod(
                    "GetAccessibleViews",
                    new Type[]
                    {
                        typeof(SPUser)
                    },
                    new object[]
                    {
                        user
                    },
                    out accessableViews))
            {
                // Throws if the implementation returns something other than an IList<SPView>; a
                // null result is returned as null.
                return (IList<SPView>)accessableViews;
            }

            List<SPView> views = new List<SPView>();
            if (this.list != null)
            {
                foreach (SPView vw in this.list.Views)
                {
                    views.Add(vw);
                }
            }
            return views;
        }

        /// <summary>
        /// Flag variant; the fallback ignores the flag and returns all views.
        /// </summary>
        public IList<SPView> GetAccessibleViews(SPUser user, bool ignoreColumnPermission)
        {
            object accessableViews;
            if (TryInvokeMethod(
                    "GetAccessibleViews",
                    new Type[]{
                        typeof(SPUser),
                        typeof(bool)
                    },
                    new object[]{
                        user,
                        ignoreColumnPermission
                    },
                    out accessableViews))
            {
                return (IList<SPView>)accessableViews;
            }

            // Copying into a fresh List gives the caller a list it can change without touching
            // list.Views.
            List<SPView> views = new List<SPView>();
            if (this.list != null)
            {
                foreach (SPView vw in this.list.Views)
                {
                    views.Add(vw);
                }
            }
            return views;
        }
        #endregion
    }
}
