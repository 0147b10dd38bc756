using System;
using System.Collections.Generic;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.CascadedLookup.Utilities
{
    /// <summary>
    /// The cascaded lookup's helpers: the columns that can be linked (a parent column of the form's list, and the
    /// source list's column whose value must equal the parent's), and the parent's field control on a form.
    /// </summary>
    internal static class CascadedUtility
    {
        /// <summary>The form's field control of the column with that id, searched from the control's naming container down.</summary>
        internal static FormField FindFormField(Control start, Guid fieldId)
        {
            Control root = start;
            while (root != null && root.Parent != null && !(root is Page))
                root = root.Parent;
            return Find(root, fieldId);
        }

        static FormField Find(Control control, Guid fieldId)
        {
            if (control == null)
                return null;
            FormField formField = control as FormField;
            if (formField != null && formField.Field != null && formField.Field.Id == fieldId)
                return formField;
            foreach (Control child in control.Controls)
            {
                FormField found = Find(child, fieldId);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The source list's columns that a parent value can filter on: (title, id).</summary>
        internal static List<Pair> GetLookupListFilterFields(SPList list)
        {
            return Linkable(list.Fields);
        }

        /// <summary>The columns of the form's list that can be a parent: (title, id).</summary>
        internal static List<Pair> GetCurrentListParentFields(SPFieldCollection fields)
        {
            return Linkable(fields);
        }

        /// <summary>Visible, editable columns holding one text per item: lookups (of any lookup type), choices and texts.</summary>
        static List<Pair> Linkable(SPFieldCollection fields)
        {
            var result = new List<Pair>();
            foreach (SPField field in fields)
            {
                if (field.Hidden || field.ReadOnlyField)
                    continue;
                if (field is SPFieldLookup || field.Type == SPFieldType.Choice || field.Type == SPFieldType.Text)
                    result.Add(new Pair(field.Title, field.Id.ToString()));
            }
            return result;
        }
    }
}
