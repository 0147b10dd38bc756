/*
 * Defines the XML shape that XmlSerializer maps IISConfig.xml onto: a root IISConfig element with
 * six child elements, each holding its single value in an attribute rather than in element text.
 * Program reads every value through these wrappers. It also edits the UserPass pass attribute
 * directly with XmlDocument, so the element and attribute names here must match the paths used
 * there.
 */
using System.Xml;
using System.Xml.Serialization;

namespace ElriFen.PermissionManagerSite
{
    [XmlRoot("IISConfig", Namespace = "")]
    public class IISConfig
    {
        /// <summary>
        /// A missing child element leaves its property null, so reading its attribute value in
        /// Program throws.
        /// </summary>
        [XmlElement(ElementName = "SiteName")]
        public SiteName SiteName { get; set; }
        [XmlElement(ElementName = "SitePort")]
        public SitePort SitePort { get; set; }
        [XmlElement(ElementName = "SitePath")]
        public SitePath SitePath { get; set; }
        [XmlElement(ElementName = "DomainName")]
        public DomainName DomainName { get; set; }
        [XmlElement(ElementName = "UserName")]
        public UserName UserName { get; set; }
        [XmlElement(ElementName = "UserPass")]
        public UserPass UserPass { get; set; }
    }
    public class SitePath
    {
        [XmlAttribute("path")]
        public string path { get; set; }
    }

    public class SitePort
    {
        [XmlAttribute("port")]
        public string port { get; set; }
    }

    public class SiteName
    {
        [XmlAttribute("name")]
        public string name { get; set; }
    }

    public class DomainName
    {
        [XmlAttribute("name")]
        public string name { get; set; }
    }

    public class UserName
    {
        [XmlAttribute("name")]
        public string name { get; set; }
    }

    public class UserPass
    {
        [XmlAttribute("pass")]
        public string pass { get; set; }
    }
}
