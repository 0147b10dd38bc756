// Stand-in for Microsoft.SharePoint.SPListItemCollection, which no registry serves: the items of a list, or the
// result of a query.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPListItemCollection : SPBaseCollection
    {
        private readonly List<XElement> elements;
        private readonly List<string> viewFields;

        internal SPListItemCollection(SPList list, List<XElement> elements, List<string> viewFields = null,
            SPListItemCollectionPosition position = null)
        {
            List = list;
            this.elements = elements;
            this.viewFields = viewFields;
            ListItemCollectionPosition = position;
        }

        public SPList List { get; private set; }

        public override int Count { get { return elements.Count; } }

        public SPListItem this[int index] { get { return new SPListItem(List, elements[index]); } }

        public SPListItem this[Guid uniqueId]
        {
            get
            {
                XElement item = elements.FirstOrDefault(e => SPXml.GetGuid(e, "UniqueId") == uniqueId);
                if (item == null)
                    throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
                return new SPListItem(List, item);
            }
        }

        /// <summary>The position after the last item returned, for the next page; null when there is none.</summary>
        public SPListItemCollectionPosition ListItemCollectionPosition { get; private set; }

        public SPListItem GetItemById(int id)
        {
            XElement item = elements.FirstOrDefault(e => SPXml.GetInt(e, "ID") == id);
            if (item == null)
                throw new ArgumentException("Item does not exist. It may have been deleted by another user.");
            return new SPListItem(List, item);
        }

        /// <summary>A new item in the list's root folder, stored on Update().</summary>
        public SPListItem Add()
        {
            return List.AddItem();
        }

        public SPListItem Add(string folderUrl, SPFileSystemObjectType underlyingObjectType, string leafName)
        {
            return List.AddItem(folderUrl, underlyingObjectType, leafName);
        }

        public void Delete(int index)
        {
            this[index].Delete();
            elements.RemoveAt(index);
        }

        public void DeleteItemById(int id)
        {
            GetItemById(id).Delete();
            elements.RemoveAll(e => SPXml.GetInt(e, "ID") == id);
        }

        /// <summary>The items as a table: one column per view field, in the view fields' order (every column of the list
        /// without view fields), holding the columns' texts.</summary>
        public DataTable GetDataTable()
        {
            if (elements.Count == 0)
                return null;
            var table = new DataTable();
            List<SPField> fields = viewFields == null || viewFields.Count == 0 ? List.Fields.Cast<SPField>().ToList()
                : viewFields.Select(n => List.Fields.Cast<SPField>().FirstOrDefault(f => f.InternalName == n)).Where(f => f != null).ToList();
            foreach (SPField field in fields)
                if (!table.Columns.Contains(field.InternalName))
                    table.Columns.Add(field.InternalName, ColumnType(field));
            foreach (XElement element in elements)
            {
                var item = new SPListItem(List, element);
                DataRow row = table.NewRow();
                foreach (SPField field in fields)
                {
                    object value = item[field.Id];
                    if (value == null)
                        continue;
                    Type type = table.Columns[field.InternalName].DataType;
                    row[field.InternalName] = type == typeof(string) ? field.GetFieldValueAsText(value) : value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        private static Type ColumnType(SPField field)
        {
            switch (field.Type)
            {
                case SPFieldType.Counter:
                case SPFieldType.Integer: return typeof(int);
                case SPFieldType.Number:
                case SPFieldType.Currency: return typeof(double);
                case SPFieldType.DateTime: return typeof(DateTime);
                default: return typeof(string);
            }
        }

        public override IEnumerator GetEnumerator()
        {
            return elements.Select(e => new SPListItem(List, e)).ToList().GetEnumerator();
        }
    }
}
