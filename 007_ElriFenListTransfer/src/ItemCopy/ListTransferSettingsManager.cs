/*
 * Stores one XML-serialized ListTransferSettings per web in that web's property bag, keyed by
 * ProjectGlobal.ProjectName. Each method opens its own site and web inside
 * RunWithElevatedPrivileges, so reading and writing work whatever the calling user's rights on the
 * web. Every method first requires non-empty web and site IDs.
 */
using System;
using System.Xml.Serialization;
using ElriFen.ListTransfer.ItemCopy.Model;
using Microsoft.SharePoint;
using ElriFen.ListTransfer.Common;
using ElriFen.ListTransfer.Foundation;
using ElriFen.ListTransfer.Utilities;
using ElriFen.Core.Xml;

namespace ElriFen.ListTransfer.ItemCopy
{
    public class ListTransferSettingsManager : GenericSingleton<ListTransferSettingsManager>
    {
        public ListTransferSettings GetSettings(Guid webId, Guid siteId)
        {
            webId.RequireNotEmpty("webId");
            siteId.RequireNotEmpty("siteId");
            // Returned unchanged, with default values, when the web has no stored settings.
            var settings = new ListTransferSettings();

            // Objects are created inside the elevated delegate so they carry the elevated
            // identity; they are disposed before it returns.
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (var targetSite = new SPSite(siteId))
                using (SPWeb targetWeb = targetSite.OpenWeb(webId))
                {
                    if (!string.IsNullOrEmpty(targetWeb.Properties[ProjectGlobal.ProjectName]))
                    {
                        settings = XmlSerializerT.Deserialize<ListTransferSettings>(targetWeb.Properties[ProjectGlobal.ProjectName]);
                    }
                }
            });

            return settings;
        }

        public void Save(ListTransferSettings settings, Guid webId, Guid siteId)
        {
            webId.RequireNotEmpty("webId");
            siteId.RequireNotEmpty("siteId");
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (var targetSite = new SPSite(siteId))
                using (SPWeb targetWeb = targetSite.OpenWeb(webId))
                {
                    targetWeb.AllowUnsafeUpdates = true;
                    // Overwrites any previous value; the property change is only persisted by
                    // Properties.Update.
                    targetWeb.Properties[ProjectGlobal.ProjectName] = XmlSerializerT.Serialize(settings);
                    targetWeb.Properties.Update();
                }
            });
        }

        public void Delete(Guid webId, Guid siteId)
        {
            webId.RequireNotEmpty("webId");
            siteId.RequireNotEmpty("siteId");
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (var targetSite = new SPSite(siteId))
                using (SPWeb targetWeb = targetSite.OpenWeb(webId))
                {
                    targetWeb.AllowUnsafeUpdates = true;
                    // Setting the key to null and updating clears the stored settings, so
                    // GetSettings falls back to defaults.
                    targetWeb.Properties[ProjectGlobal.ProjectName] = null;
                    targetWeb.Properties.Update();
                }
            });
        }
    }
}
