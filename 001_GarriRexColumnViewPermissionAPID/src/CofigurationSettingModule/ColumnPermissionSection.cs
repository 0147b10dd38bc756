/*
 * Holds one permission grant of a part in XML-serialized form: a condition, kept both as entered
 * text and as CAML and switched by two flags, plus the per-form field permissions it grants.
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
    public class ColumnPermissionSection
    {
        /// <summary>
        /// Element names differ from property names; stored XML binds to the element names, so
        /// those must stay unchanged when a property is renamed.
        /// </summary>
        [XmlElement("EnableCondition")]
        public bool IsConditionEnabled { get; set; }

        [XmlElement("IsBasicCondition")]
        public bool IsBasicCondition { get; set; }

        [XmlElement("ConditionText")]
        public string Condition { get; set; }

        [XmlElement("CamlCondition")]
        public string CamlCondition { get; set; }

        [XmlElement("FormPermission")]
        public FormPermission FormPermission { get; set; }
    }
}
