// Stand-in for Microsoft.SharePoint.SPFieldAttachments, which no registry serves: whether an item has attachments.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldAttachments : SPField
    {
        public SPFieldAttachments(SPFieldCollection fields, string fieldName) : base(fields, "Attachments", fieldName) { }

        public SPFieldAttachments(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldAttachments(SPFieldCollection fields, XElement xml) : base(fields, xml) { }

        public override System.Type FieldValueType { get { return typeof(bool); } }

        internal override object ParseStored(string stored)
        {
            return SPFieldBoolean.ParseBool(stored) ?? false;
        }
    }
}
