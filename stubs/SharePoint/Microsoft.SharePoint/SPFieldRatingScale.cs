// Stand-in for Microsoft.SharePoint.SPFieldRatingScale, which no registry serves: a rating scale (GridChoice) column.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldRatingScale : SPFieldMultiChoice
    {
        public SPFieldRatingScale(SPFieldCollection fields, string fieldName) : base(fields, "GridChoice", fieldName) { }

        public SPFieldRatingScale(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldRatingScale(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
