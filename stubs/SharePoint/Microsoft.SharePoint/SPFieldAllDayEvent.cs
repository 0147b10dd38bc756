// Stand-in for Microsoft.SharePoint.SPFieldAllDayEvent, which no registry serves: whether an event lasts all day.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldAllDayEvent : SPFieldBoolean
    {
        public SPFieldAllDayEvent(SPFieldCollection fields, string fieldName) : base(fields, "AllDayEvent", fieldName) { }

        public SPFieldAllDayEvent(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldAllDayEvent(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
