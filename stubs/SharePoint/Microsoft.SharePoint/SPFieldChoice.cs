// Stand-in for Microsoft.SharePoint.SPFieldChoice, which no registry serves: one value from a list of choices.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldChoice : SPFieldMultiChoice
    {
        public SPFieldChoice(SPFieldCollection fields, string fieldName) : base(fields, "Choice", fieldName) { }

        public SPFieldChoice(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldChoice(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public override object GetFieldValue(string value)
        {
            return value;
        }

        public override string GetFieldValueAsText(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }
}
