/*
 * Searches ASP.NET control trees for controls that match a ControlMatch predicate. Parents are
 * walked upward, and children are searched depth-first. The file can also find a SharePoint
 * FormField bound to a given field id, starting from any control on the page.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;
using System.Web.UI.WebControls;

namespace ElriFen.SharePoint
{
    public static class FormUtility
    {
        /// <summary>
        /// Tests the control itself first, then each ancestor in turn. A null start or no match
        /// returns null.
        /// </summary>
        public static Control FindParentControl(Control control, ControlMatch match)
        {
            for (; control != null; control = control.Parent)
            {
                if (match(control))
                {
                    return control;
                }
            }
            return null;
        }

        /// <summary>
        /// Pre-order, depth-first search where the first match wins. The control itself is tested
        /// before its children, and an earlier child's whole subtree before later siblings.
        /// </summary>
        public static Control FindChildControl(Control control, ControlMatch match)
        {
            if (match(control))
            {
                return control;
            }

            foreach (Control child in control.Controls)
            {
                Control c = FindChildControl(child, match);
                if (c != null)
                {
                    return c;
                }
            }

            return null;
        }

        public static List<Control> FindChildControls(Control control, ControlMatch match)
        {
            return FindChildControls(control, match, true);
        }

        /// <summary>
        /// With isContinue false, a matched control's descendants are not searched, but its
        /// siblings still are. A matching panel that holds a matching textbox gives [panel,
        /// textbox] with true and [panel] with false.
        /// </summary>
        public static List<Control> FindChildControls(Control control, ControlMatch match, bool isContinue)
        {
            List<Control> controls = new List<Control>();

            FindChildControls(control, match, controls, isContinue);

            return controls;
        }

        private static void FindChildControls(Control control, ControlMatch match, List<Control> foundControls, bool isContinue)
        {
            if (match(control))
            {
                foundControls.Add(control);
                if (!isContinue)
                {
                    return;
                }
            }

            foreach (Control child in control.Controls)
            {
                FindChildControls(child, match, foundControls, isContinue);
            }
        }

        public static FormField FindFormField(Control parent, Guid fieldId)
        {
            // A FormField ends its branch. If its field id differs, the search returns null
            // without looking inside it.
            if (parent is FormField)
            {
                FormField fieldControl = (FormField)parent;
                if (fieldControl.Field.Id == fieldId)
                {
                    return fieldControl;
                }
                return null;
            }

            foreach (Control control in parent.Controls)
            {
                FormField f = FindFormField(control, fieldId);
                if (f != null)
                {
                    return f;
                }
            }

            return null;
        }

        /// <summary>
        /// Climbs to the root of the control tree from the given field control and then searches
        /// the whole tree. Sibling field controls on the same form are therefore found as well.
        /// </summary>
        public static FormField FindFormField(BaseFieldControl fromFieldControl, Guid fieldId)
        {
            Control parent = fromFieldControl;
            while (parent.Parent != null)
            {
                parent = parent.Parent;
            }
            if (parent != null)
            {
                return FindFormField(parent, fieldId);
            }
            else
            {
                return null;
            }
        }

        public delegate bool ControlMatch(Control control);
    }
}
