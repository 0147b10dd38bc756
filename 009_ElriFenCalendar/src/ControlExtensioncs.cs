/*
 * Extension helpers fill a list control either from SharePoint fields or from a single name and
 * value pair. Each entry is tagged with title and dataType attributes for client use.
 */
using System;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using Microsoft.SharePoint;
using System.Collections;

namespace ElriFen.Calendar
{
    /// <summary>
    /// control extensioncs
    /// </summary>
    public static class ControlExtensioncs
    {
        /// <summary>
        /// bind listItems.
        /// </summary>
        public static void Bind(this ListControl listControl,IList<SPField> fields)
        {
            // Replaces any existing entries. Each field becomes an item whose text is its title
            // and whose value is its internal name.
            listControl.Items.Clear();
            foreach (SPField field in fields)
            {
                ListItem item = new ListItem();
                item.Text = field.Title;
                item.Value = field.InternalName;
                item.Attributes.Add("title", item.Text);
                item.Attributes.Add("dataType",field.StringFieldType());
                listControl.Items.Add(item);
            }
        }

        /// <summary>
        /// bind
        /// </summary>
        public static void Bind(this ListControl listControl,string name, string value, string datatype)
        {
            // Appends rather than replacing, and only when both name and value are non-empty. The
            // datatype is added as given, without a check.
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
            {
                ListItem item = new ListItem();
                item.Text = name;
                item.Value = value;
                item.Attributes.Add("title", item.Text);
                item.Attributes.Add("dataType", datatype);
                listControl.Items.Add(item);
            }
        }

        static string StringFieldType(this SPField field)
        {
            // The type tests also match subclasses, so a field derived from one of these three
            // types reports that base name instead of its own TypeAsString.
            if (field is SPFieldBoolean) return SPFieldType.Boolean.ToString();
            if (field is SPFieldText) return SPFieldType.Text.ToString();
            if (field is SPFieldNumber) return SPFieldType.Number.ToString();
            return field.TypeAsString;
        }
    }
}
