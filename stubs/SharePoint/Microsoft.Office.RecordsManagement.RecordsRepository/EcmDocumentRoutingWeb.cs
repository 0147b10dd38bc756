// Stand-in for Microsoft.Office.RecordsManagement.RecordsRepository.EcmDocumentRoutingWeb, which no registry serves: the
// Content Organizer of a web, which moves documents to the folders its rules name.
//
// Routing is on when the web has the Content Organizer feature (DocumentRouting, 7ad5272a-2694-4349-953e-ea5ef290e97c)
// activated. Its rules are the items of the web's list with Url "RoutingRules", with the values
//   RoutingContentType   the name of the content type the rule takes
//   RoutingTargetPath    the server-relative URL of the folder the document goes to
//   RoutingPriority      a number, lower first (default 5)
//   RoutingEnabled       "0" turns the rule off (default on)
using System;
using Microsoft.SharePoint;

namespace Microsoft.Office.RecordsManagement.RecordsRepository
{
    public partial class EcmDocumentRoutingWeb
    {
        internal static readonly Guid ContentOrganizerFeatureId = new Guid("7ad5272a-2694-4349-953e-ea5ef290e97c");

        private readonly SPWeb web;

        public EcmDocumentRoutingWeb(SPWeb web)
        {
            if (web == null)
            {
                throw new ArgumentNullException("web");
            }
            this.web = web;
        }

        public bool IsRoutingEnabled
        {
            get { return new SPFeatureCollection(this.web.Xml, this.web)[ContentOrganizerFeatureId] != null; }
        }

        /// <summary>The router that applies the web's rules.</summary>
        public EcmDocumentRouter Router
        {
            get { return new EcmDocumentRouter(this.web); }
        }
    }
}
