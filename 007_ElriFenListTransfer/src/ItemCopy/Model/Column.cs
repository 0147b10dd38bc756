/*
 * Holds a list column's internal name, display name and required flag, taken from given values or
 * from a SharePoint field, and orders columns so the placeholder empty-field column sorts ahead of
 * every named column.
 */
using Microsoft.SharePoint;
using System;
namespace ElriFen.ListTransfer.ItemCopy.Model
{
    public class Column : IComparable<Column>
    {
        private string internalName;
        private string name;
        private bool required;
        public bool Required
        {
            get
            {
                return this.required;
            }
            set
            {
                this.required = value;
            }
        }
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public string InternalName
        {
            get
            {
                return this.internalName;
            }
            set
            {
                this.internalName = value;
            }
        }
        /// <summary>
        /// The first argument becomes InternalName; Required stays false with this constructor.
        /// </summary>
        public Column(string id, string name)
        {
            this.InternalName = id;
            this.Name = name;
        }
        public Column(SPField field)
        {
            this.InternalName = field.InternalName;
            this.Required = field.Required;
            this.Name = field.Title;
        }
        /// <summary>
        /// A column whose internal name equals ColumnMap.EmptyFieldInternalName sorts first, and
        /// two such columns are equal; all others compare by display name. Example: the empty
        /// column E and columns titled B and A sort as E, A, B.
        /// </summary>
        public int CompareTo(Column other)
        {
            if (this.InternalName == ColumnMap.EmptyFieldInternalName)
            {
                if (other.InternalName == ColumnMap.EmptyFieldInternalName)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (other.InternalName == ColumnMap.EmptyFieldInternalName)
            {
                return 1;
            }
            return this.Name.CompareTo(other.Name);
        }
    }
}
