// Stand-in for Microsoft.SharePoint.SPFieldRecurrence, which no registry serves: whether an event recurs.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldRecurrence : SPFieldBoolean
    {
        public SPFieldRecurrence(SPFieldCollection fields, string fieldName) : base(fields, "Recurrence", fieldName) { }

        public SPFieldRecurrence(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldRecurrence(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
