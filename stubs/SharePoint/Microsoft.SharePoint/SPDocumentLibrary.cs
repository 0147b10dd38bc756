// Stand-in for Microsoft.SharePoint.SPDocumentLibrary, which no registry serves: a list whose items are files.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, XElement xml) : base(web, xml)
        {
        }

    }
}
