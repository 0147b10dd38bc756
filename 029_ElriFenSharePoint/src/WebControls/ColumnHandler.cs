/*
 * Builds PickerItem lists that describe the columns of a SharePoint list for picker controls,
 * optionally limited to a content type. Most column methods share one filter. A field is offered
 * when no content type is set, when the content type contains the field, or when FieldUtility
 * treats it as a list common field. Most methods also require FieldUtility.IsNormalField. Item
 * values are either FieldNode field text or the text a formatter writes using the key words.
 * Further pickers offer the special field names, email-carrying columns, related user fields, and
 * Now/Today.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint.Utilities;
using ElriFen.Common;
using Microsoft.SharePoint;
using ElriFen.SharePoint.ExpressionParser;
using System.Resources;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// List and ContentType must be set, through a constructor or the properties, before any picker
    /// method is called.
    /// </summary>
    public class ColumnHandler
    {
        public SPList List { get; set; }

        public SPContentType ContentType { get; set; }

        public ColumnHandler() { }

        public ColumnHandler(SPList list, SPContentType contentType)
        {
            this.List = list;
            this.ContentType = contentType;
        }

        /// <summary>Column values are written through a ColumnPickerItemFormater with these key words.</summary>
        public ColumnHandler(SPList list, SPContentType contentType, KeyWords keyWords)
            : this(list, contentType)
        {
            this.KeyWords = keyWords;
        }

        /// <summary>
        /// When these are null, GetColumnListByFilterField falls back to the FieldNode text of each
        /// field.
        /// </summary>
        public KeyWords KeyWords { get; set; }

        /// <summary>
        /// The usable columns, their text and value written by the formatter; each carries its list and the formatter's
        /// prefix, from which a picker's data source takes its list tags (GetDataSourceListTags).
        /// </summary>
        public List<PickerItem> GetColumnList(PickerItemFormater formater)
        {
            List<PickerItem> itemList = new List<PickerItem>();
            foreach (SPField field in GetOfferedFields())
            {
                // Site, web, list and field ids are stored as strings, together with the field's
                // title and its SPFieldType name.
                ColumnPickerItem item = new ColumnPickerItem { Prefix = formater.NodePrefix, SiteID = this.List.ParentWeb.Site.ID.ToString(),
                    WebID = this.List.ParentWeb.ID.ToString(), ListID = this.List.ID.ToString(), FieldID = field.Id.ToString(), FieldTitle = field.Title, FieldType = field.Type.ToString() };
                // The text is the formatted title followed by the field's type display name in
                // parentheses.
                item.Text = string.Format("{0} ({1})", formater.FormatText(field.Title), FieldNode.GetFieldTypeDisplayName(field));
                item.Value = formater.FormatValue(field.Title);
                itemList.Add(item);
            }
            return itemList;
        }

        /// <summary>The usable columns whose expression type is that of filterField (all of them when it is null).</summary>
        public List<PickerItem> GetColumnListByFilterField(SPField filterField)
        {
            List<PickerItem> itemList = new List<PickerItem>();
            // Uses an empty prefix, so only the key words shape the value.
            PickerItemFormater formater = new ColumnPickerItemFormater("", this.KeyWords);
            foreach (SPField field in GetOfferedFields())
            {
                // Types are compared through FieldNode.GetFieldType, not as raw SPFieldType
                // values.
                if (filterField == null || FieldNode.GetFieldType(field) == FieldNode.GetFieldType(filterField))
                {
                    PickerItem item = new PickerItem();
                    item.Text = string.Format("{0} ({1})", field.Title, FieldNode.GetFieldTypeDisplayName(field));
                    item.Value = this.KeyWords == null ? FieldNode.GetFieldNodeText(field) : formater.FormatValue(field.Title);
                    itemList.Add(item);
                }
            }
            return itemList;
        }

        /// <summary>
        /// A null List gives an empty list. Fields are read by enumerating the collection, without
        /// the per-index try/catch used in the picker methods below.
        /// </summary>
        private List<SPField> GetOfferedFields()
        {
            List<SPField> offered = new List<SPField>();
            if (this.List == null)
            {
                return offered;
            }
            SPFieldCollection contentTypeFields = this.ContentType == null ? null : this.ContentType.Fields;
            foreach (SPField field in this.List.Fields)
            {
                if ((contentTypeFields == null || contentTypeFields.ContainsField(field.InternalName) || FieldUtility.IsListCommonField(field)) && FieldUtility.IsNormalField(field))
                {
                    offered.Add(field);
                }
            }
            return offered;
        }

        #region pickers

        /// <summary>
        /// Applies the same filter as GetOfferedFields and uses FieldNode text as each value. Each
        /// field is fetched by index inside a try/catch, so a field whose lookup throws is skipped
        /// instead of failing the whole list.
        /// </summary>
        public List<PickerItem> GetColumnList()
        {
            List<PickerItem> itemList = new List<PickerItem>();
            PickerItem item = null;

            SPFieldCollection contentTypeFields = null;
            if (this.ContentType != null)
            {
                contentTypeFields = this.ContentType.Fields;
            }

            if (this.List != null)
            {
                SPFieldCollection fields = this.List.Fields;
                SPField field = null;
                // The count is read once before the loop.
                int count = fields.Count;
                for (int i = 0; i < count; i++)
                {
                    field = null;
                    try
                    {
                        field = fields[i];
                    }
                    catch
                    {
                        continue;
                    }

                    if (contentTypeFields == null || contentTypeFields.ContainsField(field.InternalName) || FieldUtility.IsListCommonField(field))
                    {
                        if (FieldUtility.IsNormalField(field))
                        {
                            string typeStr = FieldNode.GetFieldTypeDisplayName(field);
                            item = new PickerItem();
                            item.Text = string.Format("{0} ({1})", field.Title, typeStr);
                            item.Value = FieldNode.GetFieldNodeText(field);
                            itemList.Add(item);
                        }
                    }
                }
            }
            return itemList;
        }

        /// <summary>
        /// Adds one entry per SpecialFieldType name except Me. The text comes from the resource
        /// file, and the value is the name wrapped in the FieldNode start and end markers.
        /// </summary>
        public List<PickerItem> GetSpecialColumnList()
        {
            List<PickerItem> itemList = new List<PickerItem>();
            PickerItem item = null;
            string[] names = Enum.GetNames(typeof(SpecialFieldType));
            foreach (string name in names)
            {
                if (name != SpecialFieldType.Me.ToString())
                {
                    item = new PickerItem();
                    item.Text = SpecialFieldTypeRes.ResourceManager.GetString(name);
                    item.Value = string.Format("{0}{1}{2}", FieldNode.FieldNodeStart, name, FieldNode.FieldNodeEnd);
                    itemList.Add(item);
                }
            }
            return itemList;
        }

        /// <summary>
        /// Offers only fields that FieldUtility says contain an email address, under the
        /// content-type filter, and excludes number fields. IsNormalField is not checked here, and
        /// List is used without a null check.
        /// </summary>
        public List<PickerItem> GetEmailColumnList()
        {
            List<PickerItem> itemList = new List<PickerItem>();
            PickerItem item = null;

            SPFieldCollection contentTypeFields = null;
            if (this.ContentType != null)
            {
                contentTypeFields = this.ContentType.Fields;
            }

            SPFieldCollection fields = this.List.Fields;
            SPField field = null;
            int count = fields.Count;
            for (int i = 0; i < count; i++)
            {
                field = null;
                try
                {
                    field = fields[i];
                }
                catch
                {
                    continue;
                }

                if (FieldUtility.DoesFieldContainEmailAddress(field))
                {
                    if (contentTypeFields == null || contentTypeFields.ContainsField(field.InternalName) || FieldUtility.IsListCommonField(field))
                    {
                        // A number field is left out even when FieldUtility reports that it holds
                        // an email address.
                        if (!(field is SPFieldNumber))
                        {
                            string typeStr = FieldNode.GetFieldTypeDisplayName(field);
                            item = new PickerItem();
                            item.Text = string.Format("{0} ({1})", field.Title, typeStr);
                            item.Value = FieldNode.GetFieldNodeText(field);
                            itemList.Add(item);
                        }
                    }
                }
            }
            return itemList;
        }

        /// <summary>
        /// Both the text and the value are the field name from
        /// FieldUtility.GetAllRelatedUserFields.
        /// </summary>
        public List<PickerItem> GetAllRelatedPersonOrGroupColumnList()
        {
            List<PickerItem> itemList = new List<PickerItem>();
            PickerItem item = null;
            List<string> fieldNames = FieldUtility.GetAllRelatedUserFields(this.List);

            foreach (string fieldName in fieldNames)
            {
                item = new PickerItem();
                item.Text = fieldName;
                item.Value = fieldName;
                itemList.Add(item);
            }
            return itemList;
        }

        /// <summary>
        /// Same shape as the all-related picker, but its names come from
        /// FieldUtility.GetRelatedUserFields.
        /// </summary>
        public List<PickerItem> GetRelatedPersonOrGroupColumnList()
        {
            List<PickerItem> itemList = new List<PickerItem>();
            PickerItem item = null;
            List<string> fieldNames = FieldUtility.GetRelatedUserFields(this.List);

            foreach (string fieldName in fieldNames)
            {
                item = new PickerItem();
                item.Text = fieldName;
                item.Value = fieldName;
                itemList.Add(item);
            }
            return itemList;
        }

        /// <summary>
        /// Begins with Now and Today entries, each shown with the list's DateTime type display
        /// name. The same column items as GetColumnList follow. The two special entries are added
        /// before the List null check, so they appear even when no column is offered.
        /// </summary>
        public List<PickerItem> GetAdvancedConditionColumnList()
        {
            List<PickerItem> itemList = new List<PickerItem>();
            PickerItem item = new PickerItem();
            string text = string.Format("{0} ({1})", SpecialFieldTypeRes.ResourceManager.GetString(NowNode.NodeName),
                                        FieldNode.GetFieldTypedDisplayName(this.List, SPFieldType.DateTime));
            item.Text = text;
            item.Value = string.Format("{0}{1}{2}", FieldNode.FieldNodeStart, NowNode.NodeName, FieldNode.FieldNodeEnd);
            itemList.Add(item);

            text = string.Format("{0} ({1})", SpecialFieldTypeRes.ResourceManager.GetString(TodayNode.NodeName),
                                        FieldNode.GetFieldTypedDisplayName(this.List, SPFieldType.DateTime));
            item = new PickerItem();
            item.Text = text;
            item.Value = string.Format("{0}{1}{2}", FieldNode.FieldNodeStart, TodayNode.NodeName, FieldNode.FieldNodeEnd);
            itemList.Add(item);

            SPFieldCollection contentTypeFields = null;
            if (this.ContentType != null)
            {
                contentTypeFields = this.ContentType.Fields;
            }

            if (this.List != null)
            {
                SPFieldCollection fields = this.List.Fields;
                SPField field = null;
                int count = fields.Count;
                for (int i = 0; i < count; i++)
                {
                    field = null;
                    try
                    {
                        field = fields[i];
                    }
                    catch
                    {
                        continue;
                    }

                    if (contentTypeFields == null || contentTypeFields.ContainsField(field.InternalName) || FieldUtility.IsListCommonField(field))
                    {
                        if (FieldUtility.IsNormalField(field))
                        {
                            string typeStr = FieldNode.GetFieldTypeDisplayName(field);
                            item = new PickerItem();
                            item.Text = string.Format("{0} ({1})", field.Title, typeStr);
                            item.Value = FieldNode.GetFieldNodeText(field);
                            itemList.Add(item);
                        }
                    }
                }
            }
            return itemList;
        }

        #endregion pickers
    }
}
