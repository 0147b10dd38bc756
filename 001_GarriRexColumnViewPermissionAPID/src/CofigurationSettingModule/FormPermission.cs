/*
 * Groups field permission settings by form, with one list each for the display, new and edit
 * forms; each entry is serialized as a FieldPermissionSetting element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


using System.Xml.Serialization;

using Microsoft.SharePoint;
using ElriFen.Core.Xml;
using ElriFen.SharePoint.Security;

using Microsoft.SharePoint.WebPartPages;

namespace GarriRex.ColumnViewPermission.API.DomainLayer.CofigurationSettingModule
{
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
    public class FormPermission
    {
        /// <summary>
        /// The display form list is stored under DisplayFormFieldPermissionSettings even though the
        /// property name says View; stored XML depends on the element name.
        /// </summary>
        [XmlArray("DisplayFormFieldPermissionSettings")]
        [XmlArrayItem("FieldPermissionSetting", Type = typeof(FieldPermissionSetting))]
        public List<FieldPermissionSetting> ViewFormFieldPermissionSettings { get; set; }

        [XmlArray("NewFormFieldPermissionSettings")]
        [XmlArrayItem("FieldPermissionSetting", Type = typeof(FieldPermissionSetting))]
        public List<FieldPermissionSetting> NewFormFieldPermissionSettings { get; set; }

        [XmlArray("EditFormFieldPermissionSettings")]
        [XmlArrayItem("FieldPermissionSetting", Type = typeof(FieldPermissionSetting))]
        public List<FieldPermissionSetting> EditFormFieldPermissionSettings { get; set; }
    }
}
