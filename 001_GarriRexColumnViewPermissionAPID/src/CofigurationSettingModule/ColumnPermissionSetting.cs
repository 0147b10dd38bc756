/*
 * Root of the XML that ColumnPermissionSettingRepository reads from a list's root folder property
 * bag; it carries the global switch, the exempt-user type and the ordered permission parts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


using System.Xml;
using System.Xml.Serialization;

using Microsoft.SharePoint;
using ElriFen.Core.Xml;
using ElriFen.SharePoint.Security;

using Microsoft.SharePoint.WebPartPages;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule
{
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
    [Serializable]
    [XmlRoot("ColumnPermissionConf")]
    public class ColumnPermissionSetting
    {
        [XmlElement("Id")]
        public Guid Id { get; set; }

        [XmlElement("Enabled")]
        public bool IsEnabled { get; set; }

        [XmlElement("ExemptUser")]
        public ExemptUserType ExemptType { get; set; }

        /// <summary>
        /// Each part is written as a ColumnPermissionConfPart element inside PermissionParts; the
        /// repository creates an empty list when nothing is stored.
        /// </summary>
        [XmlArray("PermissionParts")]
        [XmlArrayItem("ColumnPermissionConfPart", Type = typeof(PermissionPart))]
        public List<PermissionPart> PermissionParts { get; set; }
    }
}
