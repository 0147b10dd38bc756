/*
 * XML-serializable record of one access entry: the permission levels granted and the user token
 * they are granted to. Because XmlElement is placed on a collection, each level is written as a
 * repeated PermissionLevels element with no wrapper element.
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
    public class ACLPersistance
    {
        [XmlElement("PermissionLevels")]
        public Collection<PermissionLevelPersistance> PermissionLevels { get; set; }

        [XmlElement("UserToken")]
        public UserTokenPersistance UserToken { get; set; }
    }
}
