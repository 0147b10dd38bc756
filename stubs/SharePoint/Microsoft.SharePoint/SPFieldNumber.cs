// Stand-in for Microsoft.SharePoint.SPFieldNumber, which no registry serves: a number column (values are doubles).
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldNumber : SPField
    {
        public SPFieldNumber(SPFieldCollection fields, string fieldName) : base(fields, "Number", fieldName) { }

        public SPFieldNumber(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldNumber(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public override Type FieldValueType { get { return typeof(double); } }

        public bool ShowAsPercentage
        {
            get { return SPXml.GetBool(Xml, "Percentage"); }
            set { SPXml.SetBool(Xml, "Percentage", value); }
        }

        public SPNumberFormatTypes DisplayFormat
        {
            get { return (SPNumberFormatTypes)SPXml.GetInt(Xml, "Decimals", (int)SPNumberFormatTypes.Automatic); }
            set { Xml.SetAttributeValue("Decimals", (int)value); }
        }

        internal override object ParseStored(string stored)
        {
            return ParseNumber(stored);
        }

        internal static double? ParseNumber(string stored)
        {
            double value;
            if (string.IsNullOrEmpty(stored) || !double.TryParse(stored, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return null;
            return value;
        }

        internal override string ToStored(object value)
        {
            if (value == null || value as string == string.Empty)
                return null;
            if (value is string)
            {
                double parsed;
                if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed)
                    || double.TryParse((string)value, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed))
                    return parsed.ToString("R", CultureInfo.InvariantCulture);
                throw new ArgumentException("Invalid number value: " + value);
            }
            return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
        }

        public override string GetFieldValueAsText(object value)
        {
            double? number = value is double ? (double)value : ParseNumber(Convert.ToString(value, CultureInfo.InvariantCulture));
            if (number == null)
                return string.Empty;
            string format = DisplayFormat == SPNumberFormatTypes.Automatic ? "G" : "N" + (int)DisplayFormat;
            return ShowAsPercentage ? (number.Value * 100).ToString(format, CultureInfo.CurrentCulture) + " %" : number.Value.ToString(format, CultureInfo.CurrentCulture);
        }
    }
}
