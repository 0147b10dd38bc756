using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ElriFen.PermissionBoost.Settings
{
    /// <summary>
    /// The view permission setting of a list, stored as XML on its root folder under
    /// "RentaNor_SharePoint_Together_View_Permission_". Views that no enabled part names follow the default.
    /// </summary>
    [Serializable]
    [XmlRoot("ViewPermissionConf")]
    public class ViewPermissionConf
    {
        public ViewPermissionConf()
        {
            PermissionParts = new List<ViewPermissionConfPart>();
            RedirectPageSetting = new RedirectPageSetting();
        }

        public Guid Id { get; set; }

        public bool Enabled { get; set; }

        public DefaultViewPermissionType DefaultViewPermissionType { get; set; }

        /// <summary>The page shown instead of a view the user may not see.</summary>
        public RedirectPageSetting RedirectPageSetting { get; set; }

        [XmlArray("PermissionParts")]
        [XmlArrayItem("ViewPermissionConfPart")]
        public List<ViewPermissionConfPart> PermissionParts { get; set; }
    }
}
