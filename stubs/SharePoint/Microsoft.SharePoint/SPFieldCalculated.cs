// Stand-in for Microsoft.SharePoint.SPFieldCalculated, which no registry serves: a column whose value is computed by
// a formula from the item's other columns.
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldCalculated : SPField
    {
        public SPFieldCalculated(SPFieldCollection fields, string fieldName) : base(fields, "Calculated", fieldName) { }

        public SPFieldCalculated(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldCalculated(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        /// <summary>The formula (see SPFormula for what is understood).</summary>
        public string Formula
        {
            get { XElement formula = Xml.Element("Formula"); return formula == null ? string.Empty : formula.Value; }
            set { SPXml.Child(Xml, "Formula").Value = value ?? string.Empty; }
        }

        /// <summary>The type of the result (attribute ResultType).</summary>
        public SPFieldType OutputType
        {
            get
            {
                SPFieldType type;
                return Enum.TryParse(SPXml.Get(Xml, "ResultType", "Text"), out type) ? type : SPFieldType.Text;
            }
            set { Xml.SetAttributeValue("ResultType", value.ToString()); }
        }

        public SPDateTimeFieldFormatType DateFormat
        {
            get { return SPXml.Get(Xml, "Format") == "DateTime" ? SPDateTimeFieldFormatType.DateTime : SPDateTimeFieldFormatType.DateOnly; }
            set { Xml.SetAttributeValue("Format", value.ToString()); }
        }

        /// <summary>The result without its type prefix ("float;#3" gives "3").</summary>
        public override string GetFieldValueAsText(object value)
        {
            string text = value == null ? string.Empty : value.ToString();
            int separator = text.IndexOf(";#");
            return separator >= 0 ? text.Substring(separator + 2) : text;
        }
    }
}
