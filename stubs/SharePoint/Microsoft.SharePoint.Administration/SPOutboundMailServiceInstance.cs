// Stand-in for Microsoft.SharePoint.Administration.SPOutboundMailServiceInstance, which no registry serves: the
// SMTP server that sends the farm's mail.
using System;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPOutboundMailServiceInstance
    {
        readonly string serverName;

        internal SPOutboundMailServiceInstance(string serverName) { this.serverName = serverName; }

        /// <summary>The farm's server of that name, or a server record with that name as its address.</summary>
        public SPServer Server
        {
            get
            {
                return SPFarm.Local.Servers[serverName]
                    ?? new SPServer(new XElement("Server", new XAttribute("Id", Guid.Empty), new XAttribute("Name", serverName), new XAttribute("Address", serverName)));
            }
        }
    }
}
