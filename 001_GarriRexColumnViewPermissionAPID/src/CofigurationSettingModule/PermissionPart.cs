using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using System.Xml.Serialization;


namespace GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule
{
    /// <summary>
    /// One independently enabled rule: who it includes and excludes, and the grants it applies.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
    public class PermissionPart
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        [XmlElement("Id")]
        public Guid Id { get; set; }

        /// <summary>
        /// The name the settings pages show; the engine does not read it.
        /// </summary>
        [XmlElement("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Disabled parts still count for FindAllPartIds and FindPermissionPart.
        /// </summary>
        [XmlElement("Enabled")]
        public bool IsEnabled { get; set; }

        [XmlElement("IncludePeoples")]
        public IncludeUserSection IncludeUserSection { get; set; }

        [XmlElement("ExcludePeoples")]
        public ExcludeUserSection ExcludeUserSection { get; set; }

        [XmlArray("PermissionGrants")]
        [XmlArrayItem("ColumnPermissionGrantPart")]
        public List<ColumnPermissionSection> ColumnPermissionSections { get; set; }
    }
}
