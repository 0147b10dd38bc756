// Stand-in for Microsoft.SharePoint.Administration.SPWebApplication, which no registry serves: the web
// application's features, timer jobs, web.config modifications, IIS settings, claims setting, web service and outgoing
// mail, in the area of
// sp-security.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPWebApplication
    {
        SPWebConfigModificationCollection webConfigModifications;

        public SPFeatureCollection Features { get { return new SPFeatureCollection(Xml, this); } }

        public SPJobDefinitionCollection JobDefinitions { get { return new SPJobDefinitionCollection(Xml, this, null); } }

        public Collection<SPWebConfigModification> WebConfigModifications
        {
            get
            {
                if (webConfigModifications == null) webConfigModifications = new SPWebConfigModificationCollection(Xml);
                return webConfigModifications;
            }
        }

        /// <summary>The IIS settings of each zone, from the &lt;IisSettings Zone&gt; children; the Default zone, from the URL, always.</summary>
        public Dictionary<SPUrlZone, SPIisSettings> IisSettings
        {
            get
            {
                var settings = new Dictionary<SPUrlZone, SPIisSettings>();
                foreach (XElement e in Xml.Elements("IisSettings"))
                    settings[SecurityXml.GetEnum(e, "Zone", SPUrlZone.Default)] = new SPIisSettings(e, SecurityXml.Get(Xml, "Url"));
                if (!settings.ContainsKey(SPUrlZone.Default))
                    settings[SPUrlZone.Default] = new SPIisSettings(new XElement("IisSettings"), SecurityXml.Get(Xml, "Url"));
                return settings;
            }
        }

        public bool UseClaimsAuthentication
        {
            get { return SecurityXml.GetBool(Xml, "UseClaimsAuthentication"); }
            set { SecurityXml.Set(Xml, "UseClaimsAuthentication", value); }
        }

        public SPWebService WebService
        {
            get { return SecurityXml.GetBool(Xml, "Administration") ? SPWebService.AdministrationService : SPWebService.ContentService; }
        }



        public string OutboundMailSenderAddress
        {
            get { return SecurityXml.Get(Xml, "OutboundMailSenderAddress", string.Empty); }
            set { SecurityXml.Set(Xml, "OutboundMailSenderAddress", value); }
        }

        public string OutboundMailReplyToAddress
        {
            get { return SecurityXml.Get(Xml, "OutboundMailReplyToAddress", string.Empty); }
            set { SecurityXml.Set(Xml, "OutboundMailReplyToAddress", value); }
        }

        /// <summary>The outgoing mail service of the web application's OutboundMailServer attribute (else the farm's), or null.</summary>
        public SPOutboundMailServiceInstance OutboundMailServiceInstance
        {
            get
            {
                string server = SecurityXml.Get(Xml, "OutboundMailServer") ?? SecurityXml.Get(SPFarm.Local.Xml, "OutboundMailServer");
                return string.IsNullOrEmpty(server) ? null : new SPOutboundMailServiceInstance(server);
            }
        }
    }
}
