// Stand-in for Microsoft.SharePoint.SPFieldCurrency, which no registry serves: a number shown as money.
using System.Globalization;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldCurrency : SPFieldNumber
    {
        public SPFieldCurrency(SPFieldCollection fields, string fieldName) : base(fields, "Currency", fieldName) { }

        public SPFieldCurrency(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldCurrency(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public int CurrencyLocaleId
        {
            get { return SPXml.GetInt(Xml, "LCID", 1033); }
            set { Xml.SetAttributeValue("LCID", value); }
        }

        /// <summary>
        /// Ignores DisplayFormat and uses the locale's own currency decimals, unlike SharePoint,
        /// which formats to the column's DisplayFormat.
        /// </summary>
        public override string GetFieldValueAsText(object value)
        {
            double? number = value is double ? (double)value : ParseNumber(System.Convert.ToString(value, CultureInfo.InvariantCulture));
            return number == null ? string.Empty : number.Value.ToString("C", new CultureInfo(CurrencyLocaleId));
        }
    }
}
