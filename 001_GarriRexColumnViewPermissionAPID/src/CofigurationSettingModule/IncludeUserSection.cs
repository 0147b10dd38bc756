/*
 * Describes who a permission part applies to, in XML-serialized form. UserSection holds named
 * principals, user fields of the current list, an anonymous flag and user fields of other lists.
 * IncludeUserSection adds a select-all flag, while ExcludeUserSection has the same shape as its
 * base. ExternalListUserField locates another list by site, web and list ids plus a URL zone, and
 * carries its own condition and user field names.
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
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
    public class UserFieldsSection
    {
        [XmlElement("IsLookupedFields")]
        public bool IsContainLookupedField { get; set; }

        /// <summary>
        /// Stored as a UserFields element with one string child per field name.
        /// </summary>
        [XmlArray("UserFields")]
        [XmlArrayItem("string")]
        public List<string> FieldNames { get; set; }
    }

    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
    public class UserSection
    {
        /// <summary>
        /// Principals are written under Peoples, each as a string element.
        /// </summary>
        [XmlArray("Peoples")]
        [XmlArrayItem("string")]
        public List<string> Principals { get; set; }

        [XmlElement("UserFieldRecipientSetting")]
        public UserFieldsSection CurrentListUserFieldsSection { get; set; }

        [XmlElement("AllowAnonymous")]
        public bool IsAnonymousChecked { get; set; }

        [XmlArray("ExternalListUserFields")]
        [XmlArrayItem("ListFieldsUnit", Type = typeof(ExternalListUserField))]
        public List<ExternalListUserField> ExternalListsUserFieldsSection { get; set; }
    }

    public class ExcludeUserSection : UserSection
    {
    }

    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    public class ExternalListUserField
    {
        [XmlElement("SiteID")]
        public Guid SiteId { get; set; }

        [XmlElement("WebID")]
        public Guid WebId { get; set; }

        [XmlElement("ListID")]
        public Guid ListId { get; set; }

        [XmlElement("UrlZone")]
        public string UrlZone { get; set; }

        /// <summary>
        /// These condition flags and texts mirror those of ColumnPermissionSection, but here the
        /// basic-condition flag is stored as UsingBasicCondition, and an extra
        /// ConditionStringUpgraded flag is kept.
        /// </summary>
        [XmlElement("EnableCondition")]
        public bool IsConditionEnabled { get; set; }

        [XmlElement("UsingBasicCondition")]
        public bool IsBasicCondition { get; set; }

        [XmlElement("ConditionStringUpgraded")]
        public bool IsConditionUpdateFromBasicToAdvanced { get; set; }

        [XmlElement("Condition")]
        public string Condition { get; set; }

        [XmlElement("CamlCondition")]
        public string CamlCondition { get; set; }

        /// <summary>
        /// Uses the same element name as CurrentListUserFieldsSection in UserSection, so both
        /// places serialize UserFieldsSection the same way.
        /// </summary>
        [XmlElement("UserFieldRecipientSetting")]
        public UserFieldsSection ExternalListUserSection { get; set; }
    }

    public class IncludeUserSection : UserSection
    {
        [XmlElement("SelectAllPeople")]
        public bool IsSelectAllUser { get; set; }
    }
}
