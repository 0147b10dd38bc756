/*
 * Pairs a field, named in the FieldName element, with the permission level it gets on one form;
 * the level is stored under the FieldPermissionLevel element.
 */
using System.Diagnostics.CodeAnalysis;


using System.Xml;
using System.Xml.Serialization;

using Microsoft.SharePoint;
using ElriFen.Core.Xml;
using ElriFen.SharePoint.Security;

using Microsoft.SharePoint.WebPartPages;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
    public class FieldPermissionSetting
    {
        [XmlElement("FieldName")]
        public string FieldName { get; set; }

        [XmlElement("FieldPermissionLevel")]
        public FieldPermissionType FieldPermissionType { get; set; }
    }
}
