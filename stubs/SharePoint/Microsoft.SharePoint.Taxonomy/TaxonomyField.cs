// Stand-in for Microsoft.SharePoint.Taxonomy.TaxonomyField, which no registry serves: a managed metadata column
// (types TaxonomyFieldType and TaxonomyFieldTypeMulti, declared in the setup folder's TEMPLATE/XML/fldtypes_taxonomy.xml).
// Its store, term set and anchor term are the attributes SspId, TermSetId and AnchorId of the field's element; see
// TaxonomySession.cs for the value text.
using System;
using System.Linq;

namespace Microsoft.SharePoint.Taxonomy
{
    public partial class TaxonomyField : SPFieldLookup
    {
        public TaxonomyField(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
        }

        /// <summary>The id of the term store the column takes its terms from.</summary>
        public Guid SspId
        {
            get { return TaxonomyXml.GetGuid(this.Xml, "SspId"); }
        }

        public Guid TermSetId
        {
            get { return TaxonomyXml.GetGuid(this.Xml, "TermSetId"); }
        }

        /// <summary>The term whose subtree the column offers; Guid.Empty for the whole term set.</summary>
        public Guid AnchorId
        {
            get { return TaxonomyXml.GetGuid(this.Xml, "AnchorId"); }
        }

        public override Type FieldValueType
        {
            get { return this.AllowMultipleValues ? typeof(TaxonomyFieldValueCollection) : typeof(TaxonomyFieldValue); }
        }

        /// <summary>The stored text as a TaxonomyFieldValue, or a TaxonomyFieldValueCollection when the column takes
        /// several terms; null for empty text.</summary>
        public override object GetFieldValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            if (this.AllowMultipleValues)
            {
                return new TaxonomyFieldValueCollection(value);
            }
            return new TaxonomyFieldValue(value);
        }

        /// <summary>The labels of the terms, separated by ";".</summary>
        public override string GetFieldValueAsText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            TaxonomyFieldValueCollection values = value as TaxonomyFieldValueCollection;
            if (values == null)
            {
                TaxonomyFieldValue single = value as TaxonomyFieldValue;
                values = single == null ? new TaxonomyFieldValueCollection(value.ToString()) : new TaxonomyFieldValueCollection(this) { single };
            }
            return string.Join(";", values.Where(v => v != null).Select(v => v.Label));
        }

        internal override object ParseStored(string stored)
        {
            return this.GetFieldValue(stored);
        }

        /// <summary>A term value, a collection of them or their text, as the column's stored text.</summary>
        internal override string ToStored(object value)
        {
            if (value == null)
            {
                return null;
            }
            string text = value.ToString();
            return text.Length == 0 ? null : text;
        }

        public void SetFieldValue(SPListItem item, TaxonomyFieldValue value)
        {
            if (this.AllowMultipleValues)
            {
                TaxonomyFieldValueCollection values = new TaxonomyFieldValueCollection(this);
                if (value != null)
                {
                    values.Add(value);
                }
                this.SetFieldValue(item, values);
                return;
            }
            item[this.InternalName] = value == null || string.IsNullOrEmpty(value.TermGuid) ? null : value;
        }

        public void SetFieldValue(SPListItem item, TaxonomyFieldValueCollection value)
        {
            if (!this.AllowMultipleValues && value != null && value.Count > 1)
            {
                throw new ArgumentException("The column " + this.InternalName + " takes one term only.");
            }
            item[this.InternalName] = value == null || value.Count == 0 ? null : value;
        }
    }
}
