using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElriFen.PermissionBoost.Settings
{
    /// <summary>
    /// What a view permission part grants: a level per named view, and whether its people may create views.
    /// </summary>
    public class ViewPermissionGrantPart
    {
        public ViewPermissionGrantPart()
        {
            Views = new List<ViewPermissionGrantUnit>();
        }

        public bool DisableCreateView { get; set; }

        [XmlArray("Views")]
        [XmlArrayItem("View")]
        public List<ViewPermissionGrantUnit> Views { get; set; }
    }

    /// <summary>
    /// A view, named by id or by title, and its level: Invisible hides it, Read shows it read-only,
    /// ReadAndWrite shows it for editing.
    /// </summary>
    public class ViewPermissionGrantUnit
    {
        public Guid ViewId { get; set; }

        public string ViewName { get; set; }

        public PermissionLevel PermissionLevel { get; set; }
    }
}
