// Stand-in for Microsoft.SharePoint.SPFieldText, which no registry serves: a single line of text.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldText : SPField
    {
        public SPFieldText(SPFieldCollection fields, string fieldName) : base(fields, "Text", fieldName) { }

        public SPFieldText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldText(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public int MaxLength
        {
            get { return SPXml.GetInt(Xml, "MaxLength", 255); }
            set { Xml.SetAttributeValue("MaxLength", value); }
        }
    }
}
