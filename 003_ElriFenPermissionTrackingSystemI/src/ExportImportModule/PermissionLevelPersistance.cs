/*
 * XML form of a permission level, with id, name and SPBasePermissions all written as attributes.
 * The flags enum serializes as its member names separated by spaces, so a combined mask survives a
 * round trip through the attribute.
 */
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Xml.Schema;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;
using Microsoft.SharePoint;

namespace ElriFen.PermissionTracking.SystemInterface.ExportImportModule
{
    public class PermissionLevelPersistance
    {
        [XmlAttribute("Id")]
        public int Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Permissions")]
        public SPBasePermissions Permissions { get; set; }
    }
}
