// Stand-in for Microsoft.SharePoint.SPFieldComputed, which no registry serves: a column computed from other columns (LinkTitle, DocIcon ...).
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldComputed : SPField
    {
        public SPFieldComputed(SPFieldCollection fields, string fieldName) : base(fields, "Computed", fieldName) { }

        public SPFieldComputed(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldComputed(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
