// Stand-in for Microsoft.SharePoint.SPFieldFile, which no registry serves: the file name column of a document library.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldFile : SPField
    {
        public SPFieldFile(SPFieldCollection fields, string fieldName) : base(fields, "File", fieldName) { }

        public SPFieldFile(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        internal SPFieldFile(SPFieldCollection fields, XElement xml) : base(fields, xml) { }
    }
}
