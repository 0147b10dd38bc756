// Stand-in for Microsoft.SharePoint.SPListDataSource, which no registry serves: where an external list's rows come
// from. It is the DataSource child of an external list's element (HasExternalDataSource="TRUE"); its attributes name
// the external content type as the farm's BusinessData models do (see BusinessData.SharedService/BdcService.cs):
//   <DataSource Entity="Event" EntityNamespace="http://contoso/events" LobSystemInstance="EventsStore"
//               SpecificFinder="ReadItem" />
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPListDataSource
    {
        internal SPListDataSource(XElement xml)
        {
            Xml = xml;
        }

        internal XElement Xml { get; private set; }

        /// <summary>A property of the data source (Entity, EntityNamespace, LobSystemInstance, SpecificFinder); null when not set.</summary>
        public string GetProperty(string propertyName)
        {
            return SPXml.Get(Xml, propertyName);
        }
    }
}
