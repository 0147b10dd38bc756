using System;
using ElriFen.Core.Xml;
using ElriFen.PermissionBoost.Settings;

namespace ElriFen.ColumnViewPermission.Controllers
{
    /// <summary>Reads imported setting files.</summary>
    public class DataAdapter
    {
        /// <summary>The view permission setting in the XML, or null when the text is not one.</summary>
        public ViewPermissionConf GetViewConf(string xml)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }
            try
            {
                return XmlSerializerT.Deserialize<ViewPermissionConf>(xml.Trim());
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
