/*
 * Root of the exported permission XML for one scope. It writes the site id and scope type as
 * attributes, followed by one ACLs element per access entry. The XmlNamespaceDeclarations field
 * makes XmlSerializer declare the SPB prefix on the root element. Because that field is an
 * instance field initializer, every new object starts with the declaration.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.Xml.Schema;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;


namespace ElriFen.PermissionTracking.SystemInterface.ExportImportModule
{
    [Serializable]
    [XmlRoot]
    public class ScopePermissionPersistance
    {
        [XmlAttribute("SiteId")]
        public Guid SiteId { get; set; }
        
        [XmlAttribute("ScopeType")]
        public ScopeType ScopeType { get; set; }

        [XmlElement("ACLs")]
        public Collection<ACLPersistance> ACLs { get; set; }

        [XmlNamespaceDeclarations]
        public XmlSerializerNamespaces XmlSerializerNamespaces = new XmlSerializerNamespaces(
            new XmlQualifiedName[] { 
                new XmlQualifiedName("SPB", "http://www.vendor.example")
            });
    }
}
