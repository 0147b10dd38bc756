/*
 * Lists a list's columns of one field type that can appear in the edit form and pass
 * FieldUtility.IsNormalField, as a map from internal name to display title.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Portal.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.ListManagement.Core.Utils;

namespace ElriFen.ListManagement.AutoComplete.BL
{
    class ListFieldsFilter
    {
        private SPList list;

        public ListFieldsFilter(SPList list)
        {
            this.list = list;
        }

        public Dictionary<string, string> GetColumnsByType(SPFieldType fieldType)
        {
            Dictionary<string, string> columns = new Dictionary<string, string>();
            foreach (SPField field in list.Fields)
            {
                if (field.Type == fieldType && field.CanBeDisplayedInEditForm && FieldUtility.IsNormalField(field))
                {
                    // Dictionary.Add throws if an internal name repeats, so each kept field must
                    // have a distinct internal name.
                    columns.Add(field.InternalName, field.Title);
                }
            }

            return columns;
        }
    }
}
