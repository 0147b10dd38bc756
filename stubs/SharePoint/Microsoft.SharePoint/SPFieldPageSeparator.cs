// Stand-in for Microsoft.SharePoint.SPFieldPageSeparator, which no registry serves: a page break of a survey.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldPageSeparator : SPField
    {
        public SPFieldPageSeparator(SPFieldCollection fields, string fieldName) : base(fields, "PageSeparator", fieldName) { }

        public SPFieldPageSeparator(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldPageSeparator(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
