// Stand-in for Microsoft.SharePoint.SPFieldCrossProjectLink, which no registry serves: the meeting workspace link of an event.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldCrossProjectLink : SPField
    {
        public SPFieldCrossProjectLink(SPFieldCollection fields, string fieldName) : base(fields, "CrossProjectLink", fieldName) { }

        public SPFieldCrossProjectLink(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldCrossProjectLink(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
