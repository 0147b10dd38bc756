// Stand-in for Microsoft.SharePoint.SPList (continued): an external list's data source.
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPList
    {
        /// <summary>The external list's data source (its DataSource element); null for a list that is not external.</summary>
        public SPListDataSource DataSource
        {
            get { return HasExternalDataSource ? new SPListDataSource(Xml.Element("DataSource") ?? new XElement("DataSource")) : null; }
        }
    }
}
