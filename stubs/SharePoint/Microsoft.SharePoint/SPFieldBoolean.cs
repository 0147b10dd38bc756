// Stand-in for Microsoft.SharePoint.SPFieldBoolean, which no registry serves: a yes/no column (stored "1"/"0").
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldBoolean : SPField
    {
        public SPFieldBoolean(SPFieldCollection fields, string fieldName) : base(fields, "Boolean", fieldName) { }

        public SPFieldBoolean(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldBoolean(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public override Type FieldValueType { get { return typeof(bool); } }

        internal override object ParseStored(string stored)
        {
            return ParseBool(stored);
        }

        internal static object ParseBool(string stored)
        {
            if (string.IsNullOrEmpty(stored))
                return null;
            return stored == "1" || stored.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || stored.Equals("yes", StringComparison.OrdinalIgnoreCase);
        }

        internal override string ToStored(object value)
        {
            if (value == null || value as string == string.Empty)
                return null;
            if (value is bool)
                return (bool)value ? "1" : "0";
            return (bool)ParseBool(value.ToString()) ? "1" : "0";
        }

        public override string GetFieldValueAsText(object value)
        {
            if (value == null)
                return string.Empty;
            bool flag = value is bool ? (bool)value : (bool)ParseBool(value.ToString());
            // The words are always the English Yes and No in this stub, whatever the web's
            // language; SharePoint gives them in the web's language.
            return flag ? "Yes" : "No";
        }
    }
}
