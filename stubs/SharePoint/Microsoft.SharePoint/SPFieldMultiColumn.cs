// Stand-in for Microsoft.SharePoint.SPFieldMultiColumn, which no registry serves: a column holding several values
// (";#a;#b;#"), the base of custom multi-value column types.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldMultiColumn : SPField
    {
        public SPFieldMultiColumn(SPFieldCollection fields, string fieldName) : base(fields, "MultiColumn", fieldName) { }

        public SPFieldMultiColumn(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldMultiColumn(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
