// Stand-in for Microsoft.SharePoint.BusinessData.SharedService.BdcService, which no registry serves: the Business Data
// Connectivity service, whose external content types are in the farm file and whose rows are in plain local files.
//
// The service is one of the farm's services (SPFarm.Local.Services.GetValue<BdcService>(string.Empty) finds it):
//   <Services><Service Id="{guid}" Name="" TypeName="Microsoft.SharePoint.BusinessData.SharedService.BdcService, Microsoft.SharePoint" /></Services>
// The models are in a BusinessData element under the farm's root element:
//   <BusinessData>
//     <LobSystem Name="Events">
//       <LobSystemInstance Name="EventsStore" Store="events.xml" />    Store: the rows' file; a relative path is taken
//                                                                     from the farm file's folder
//       <Entity Id="1" Namespace="http://contoso/events" Name="Event">  Id: a number
//         <Method Name="ReadList" Type="Finder" />                     the operations the entity offers (Type: a
//         <Method Name="ReadItem" Type="SpecificFinder" />             MethodInstanceType name)
//         <Method Name="Create" Type="Creator" />
//         <Field Name="EventId" TypeName="System.Guid" Identifier="true" />
//         <Field Name="Title" TypeName="System.String" />
//         <Field Name="Start" TypeName="System.DateTime" />
//       </Entity>
//     </LobSystem>
//   </BusinessData>
// The store file of an instance holds the rows of its entities:
//   <Rows>
//     <Row Entity="Event"><Field Name="EventId">{guid}</Field><Field Name="Title">Review</Field>
//       <Field Name="Start">2026-12-14T09:00:00Z</Field></Row>
//   </Rows>
// Values are written in XML's invariant forms (dates ISO 8601, UTC kept as written); a missing Field is null.
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.BusinessData.MetadataModel;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.BusinessData.SharedService
{
    public partial class BdcService : SPService
    {
        /// <summary>The catalog of external content types that the service context's site sees: every model of the farm.</summary>
        public IMetadataCatalog GetDatabaseBackedMetadataCatalog(SPServiceContext serviceContext)
        {
            if (serviceContext == null)
            {
                throw new ArgumentNullException("serviceContext");
            }
            SPFarm farm = SPFarm.Local;
            return new BdcCatalog(farm, farm.Xml.Element("BusinessData"));
        }
    }

    internal sealed class BdcCatalog : IMetadataCatalog
    {
        private readonly SPFarm farm;
        private readonly XElement models;

        internal BdcCatalog(SPFarm farm, XElement models)
        {
            this.farm = farm;
            this.models = models;
        }

        public IEntity GetEntity(string entityNamespace, string entityName)
        {
            XElement entity = this.models == null ? null : this.models.Elements("LobSystem").Elements("Entity")
                .FirstOrDefault(x => (string)x.Attribute("Namespace") == entityNamespace && (string)x.Attribute("Name") == entityName);
            if (entity == null)
            {
                throw new ArgumentException("There is no external content type " + entityName + " in namespace " + entityNamespace + ".");
            }
            return new BdcEntity(this.farm, entity);
        }
    }
}
