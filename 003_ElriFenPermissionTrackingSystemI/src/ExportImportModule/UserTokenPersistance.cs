/*
 * XML form of the principal an access entry belongs to, with sid, login name, group id and
 * UserType each written as an attribute. XmlSerializer leaves out a null Sid or LoginName, but
 * always writes the int GroupId, including 0.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Xml.Schema;
using ElriFen.PermissionTracking.SystemInterface.PrincipalModule;
using ElriFen.PermissionTracking.SystemInterface.ScopeModule;

namespace ElriFen.PermissionTracking.SystemInterface.ExportImportModule
{
    [Serializable]
    public class UserTokenPersistance
    {
        [XmlAttribute("Sid")]
        public string Sid { get; set; }

        [XmlAttribute("LoginName")]
        public string LoginName { get; set; }

        [XmlAttribute("GroupId")]
        public int GroupId { get; set; }

        [XmlAttribute("Type")]
        public UserType Type { get; set; }
    }
}
