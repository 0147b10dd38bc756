/*
 * Exposes column-level permission checks for a SharePoint list. Each call is forwarded, through
 * reflection in SPBAdapterBase, to an implementation type loaded at runtime. Every check asks
 * TryInvokeMethod for a public method of the same name whose parameter types match the Type array
 * exactly. If the assembly, type, instance or method is missing, access and edit checks answer
 * true, and the field lists fall back to every field of the list. Exceptions thrown by the loaded
 * implementation reach the caller unwrapped.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.Integration.Permission
{
    /// <summary>
    /// Column permission adapter impl
    /// </summary>
    internal class ColumnPermissionAdapter : SPBAdapterBase, IColumnPermission
    {
        /// <summary>
        /// Only stores the list; the implementation is loaded lazily on the first permission call.
        /// </summary>
        internal ColumnPermissionAdapter(SPList list) : base(list) { }

        #region IColumnAPI impl
        /// <summary>
        /// Full type name looked up in the loaded assembly. If it no longer matches, every check
        /// falls back to its default.
        /// </summary>
        protected override string ImplementTypeName
        {
            get
            {
                return "ElriFen.PermissionBoost.Integration.ColumnPermissionImpl";
            }
        }
        /// <summary>
        /// Reading this triggers the one-time load, so it is true only when an implementation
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
        /// False when no instance exists or it has no public Enabled property. Otherwise it returns
        /// that property's value, which must be a bool or the cast throws.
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
                // Initialization already ran through ProductExists, so this only reads the
                // property from the cached instance.
                if (!this.TryReadProperty("Enabled", out enabled))
                {
                    return false;
                }

                return (bool)enabled;
            }
        }

        /// <summary>
        /// The Type array and the argument array must follow the implementation's parameter order,
        /// because GetMethod matches the types exactly. A mismatch silently falls back to allowing
        /// access.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPUser user, SPField field)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(SPField)                    },
                    new object[]{
                        user,
                        field
                    },
                    out accessable))
            {
                // No implementation method was invoked, so access is allowed by default.
                return true;
            }

            // Unboxing requires the implementation to return a bool; null or any other type throws
            // here.
            return (bool)accessable;
        }

        /// <summary>
        /// Same check with the field given as a string, passed through unchanged. Matching it to a
        /// field is left to the implementation.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPUser user, string fieldName)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(string)                    },
                    new object[]{
                        user,
                        fieldName
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Same check by field ID; the Guid is boxed into the argument array.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPUser user, Guid fieldId)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(Guid)                    },
                    new object[]{
                        user,
                        fieldId
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Passes the control mode through so the answer can depend on the form mode. Without an
        /// implementation the default is still true.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPUser user, SPControlMode controlMode, SPField field)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(SPControlMode),
                        typeof(SPField)                    },
                    new object[]{
                        user,
                        controlMode,
                        field
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Control mode plus a field name. The types array lists SPControlMode before string to
        /// match the argument order.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPUser user, SPControlMode controlMode, string fieldName)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(SPControlMode),
                        typeof(string)                    },
                    new object[]{
                        user,
                        controlMode,
                        fieldName
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Control mode plus field ID, with the same true fallback as the other overloads.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPUser user, SPControlMode controlMode, Guid fieldId)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(SPControlMode),
                        typeof(Guid)                    },
                    new object[]{
                        user,
                        controlMode,
                        fieldId
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Item-level variant: the list item comes first in both arrays and is handed to the
        /// implementation. Without an implementation, access is allowed.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPListItem item, SPUser user, SPControlMode controlMode, SPField field)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPListItem),
                        typeof(SPUser),
                        typeof(SPControlMode),
                        typeof(SPField)                    },
                    new object[]{
                        item,
                        user,
                        controlMode,
                        field
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Item, user, mode and field name, in that order in both arrays.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPListItem item, SPUser user, SPControlMode controlMode, string fieldName)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPListItem),
                        typeof(SPUser),
                        typeof(SPControlMode),
                        typeof(string)                    },
                    new object[]{
                        item,
                        user,
                        controlMode,
                        fieldName
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Item, user, mode and field ID; a null item is passed to the implementation without a
        /// check here.
        /// </summary>
        public bool DoesUserHavePermissionToAccessField(SPListItem item, SPUser user, SPControlMode controlMode, Guid fieldId)
        {
            object accessable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToAccessField",
                    new Type[]{
                        typeof(SPListItem),
                        typeof(SPUser),
                        typeof(SPControlMode),
                        typeof(Guid)                    },
                    new object[]{
                        item,
                        user,
                        controlMode,
                        fieldId
                    },
                    out accessable))
            {
                return true;
            }

            return (bool)accessable;
        }

        /// <summary>
        /// Returns the implementation's list cast to IList&lt;SPField&gt;. When no method was
        /// invoked, every field in list.Fields is copied into a new list, or an empty list is
        /// returned when the adapter has no list.
        /// </summary>
        public IList<SPField> GetAccessibleFields(SPUser user)
        {
            object accessableFields;
            if (TryInvokeMethod(
                    "GetAccessibleFields",
                    new Type[]
                    {
                        typeof(SPUser)
                    },
                    new object[]
                    {
                        user
                    },
                    out accessableFields))
            {
                // The cast throws if the implementation returns something other than an
                // IList<SPField>; a null result passes through as null.
                return (IList<SPField>)accessableFields;
            }

            // The fallback copies the fields one by one into a fresh List the caller can change.
            // It stays empty when the adapter was built with a null list.
            List<SPField> fields = new List<SPField>();
            if (this.list != null)
            {
                foreach (SPField fld in this.list.Fields)
                {
                    fields.Add(fld);
                }
            }
            return fields;
        }

        /// <summary>
        /// Same as the one-user overload, with the control mode passed along. The fallback ignores
        /// the mode and returns all fields.
        /// </summary>
        public IList<SPField> GetAccessibleFields(SPUser user, SPControlMode controlMode)
        {
            object accessableFields;
            if (TryInvokeMethod(
                    "GetAccessibleFields",
                    new Type[]
                    {
                        typeof(SPUser),
                        typeof(SPControlMode)
                    },
                    new object[]
                    {
                        user,
                        controlMode
                    },
                    out accessableFields))
            {
                return (IList<SPField>)accessableFields;
            }

            List<SPField> fields = new List<SPField>();
            if (this.list != null)
            {
                foreach (SPField fld in this.list.Fields)
                {
                    fields.Add(fld);
                }
            }
            return fields;
        }

        /// <summary>
        /// Edit check mirroring the access check: it returns the implementation's bool when its
        /// method exists, otherwise true.
        /// </summary>
        public bool DoesUserHavePermissionToEditField(SPUser user, SPField field)
        {
            object editable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToEditField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(SPField)                    },
                    new object[]{
                        user,
                        field
                    },
                    out editable))
            {
                return true;
            }

            return (bool)editable;
        }

        /// <summary>
        /// Edit check by field name string, with the same true fallback.
        /// </summary>
        public bool DoesUserHavePermissionToEditField(SPUser user, string fieldName)
        {
            object editable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToEditField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(string)                    },
                    new object[]{
                        user,
                        fieldName
                    },
                    out editable))
            {
                return true;
            }

            return (bool)editable;
        }

        /// <summary>
        /// Edit check by field ID.
        /// </summary>
        public bool DoesUserHavePermissionToEditField(SPUser user, Guid fieldId)
        {
            object editable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToEditField",
                    new Type[]{
                        typeof(SPUser),
                        typeof(Guid)                    },
                    new object[]{
                        user,
                        fieldId
                    },
                    out editable))
            {
                return true;
            }

            return (bool)editable;
        }

        /// <summary>
        /// Edit check for one list item, which comes first in the argument order. No edit check
        /// takes a control mode.
        /// </summary>
        public bool DoesUserHavePermissionToEditField(SPListItem item, SPUser user, SPField field)
        {
            object editable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToEditField",
                    new Type[]{
                        typeof(SPListItem),
                        typeof(SPUser),
                        typeof(SPField)                    },
                    new object[]{
                        item,
                        user,
                        field
                    },
                    out editable))
            {
                return true;
            }

            return (bool)editable;
        }

        /// <summary>
        /// Item and field ID; falls back to true.
        /// </summary>
        public bool DoesUserHavePermissionToEditField(SPListItem item, SPUser user, Guid fieldId)
        {
            object editable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToEditField",
                    new Type[]{
                        typeof(SPListItem),
                        typeof(SPUser),
                        typeof(Guid)                    },
                    new object[]{
                        item,
                        user,
                        fieldId
                    },
                    out editable))
            {
                return true;
            }

            return (bool)editable;
        }

        /// <summary>
        /// Item and field name; the types array lists string last to match the arguments.
        /// </summary>
        public bool DoesUserHavePermissionToEditField(SPListItem item, SPUser user, string fieldName)
        {
            object editable;
            if (!TryInvokeMethod(
                    "DoesUserHavePermissionToEditField",
                    new Type[]{
                        typeof(SPListItem),
                        typeof(SPUser),
                        typeof(string)                    },
                    new object[]{
                        item,
                        user,
                        fieldName
                    },
                    out editable))
            {
                return true;
            }

            return (bool)editable;
        }

        /// <summary>
        /// Editable fields for a user. When the implementation is absent, all list fields are
        /// treated as editable.
        /// </summary>
        public IList<SPField> GetEditableFields(SPUser user)
        {
            object editableFields;
            if (TryInvokeMethod(
                    "GetEditableFields",
                    new Type[]
                    {
                        typeof(SPUser)
                    },
                    new object[]
                    {
                        user
                    },
                    out editableFields))
            {
                return (IList<SPField>)editableFields;
            }

            List<SPField> fields = new List<SPField>();
            if (this.list != null)
            {
                foreach (SPField fld in this.list.Fields)
                {
                    fields.Add(fld);
                }
            }
            return fields;
        }
        #endregion
    }
}
