// Stand-in for Microsoft.SharePoint.Administration.SPServer, which no registry serves: a server of the farm
// (<Server ID Name Address Role> under the farm's <Servers>), with its property bag.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPServer : SPPersistedObject
    {
        internal SPServer(XElement xml) : base(null, xml) { }

        internal override XElement Container { get { return SecurityXml.Child(SPFarm.Local.Xml, "Servers"); } }

        internal override string ElementName { get { return "Server"; } }

        public string Address { get { return SecurityXml.Get(Xml, "Address", Name); } }

        public SPServerRole Role { get { return SecurityXml.GetEnum(Xml, "Role", SPServerRole.SingleServer); } }

        /// <summary>The server of the farm named as this machine; added to the farm when missing.</summary>
        public static SPServer Local
        {
            get
            {
                SPFarm farm = SPFarm.Local;
                SPServer server = farm.Servers[Environment.MachineName];
                if (server == null)
                {
                    var xml = new XElement("Server", new XAttribute("Id", Guid.NewGuid()), new XAttribute("Name", Environment.MachineName), new XAttribute("Role", SPServerRole.SingleServer));
                    SecurityXml.Child(farm.Xml, "Servers").Add(xml);
                    server = new SPServer(xml);
                }
                return server;
            }
        }
    }
}
