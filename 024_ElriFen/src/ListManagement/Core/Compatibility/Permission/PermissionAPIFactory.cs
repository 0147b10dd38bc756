/*
 * Chooses the IColumnAPI implementation for a list. The constructor checks whether the column
 * permission feature is installed and, if so, reads its version. CreateColumnAPI then requires
 * that version to be at least 3.0 and the feature to be active on the list's site collection. It
 * returns the V1 adapter below version 4.6.913 and the V2 adapter from there on. In every other
 * case it returns UnlimitColumnAPI, which allows everything.
 */
using System;
using System.Linq;
using System.Web;
using ElriFen.Integration.Permission;
using ElriFen.SharePoint.Feature;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using ElriFen.ListManagement.Core.Compatibility.Permission.CvpAPIV1;
using ElriFen.ListManagement.Core.Compatibility.Permission.CvpAPIV2;

namespace ElriFen.ListManagement.Core.Compatibility.Permission
{
    public class PermissionAPIFactory
    {
        private bool featureExist;
        private Version newAPILeastVersion;
        private Version oldAPILeastVersion;
        private Version currentVersion;

        public PermissionAPIFactory()
        {
            newAPILeastVersion = new Version(4, 6, 913);
            oldAPILeastVersion = new Version(3, 0);

            FeatureUtil util = new FeatureUtil(BuildInFeatureId.ColumnViewPermissionId);
            featureExist = util.DoesFeatureExist();
            if (featureExist)
            {
                // When the feature is absent, currentVersion stays null and APIExist is false.
                currentVersion = util.GetFeatureVersion();
            }
        }

        /// <summary>
        /// Scans the farm feature definitions for the given id and parses its Version property. The
        /// scan stops after the first match, and the result is null when there is no match.
        /// </summary>
        private Version GetCVPVersion(Guid id)
        {
            Version version = null;
            if (SPFarm.Local.FeatureDefinitions != null)
            {
                foreach (SPFeatureDefinition fd in SPFarm.Local.FeatureDefinitions)
                {
                    if (version != null)
                    {
                        break;
                    }
                    if (fd != null)
                    {
                        if (fd.Id == id && fd.Properties["Version"] != null)
                        {
                            version = new Version(fd.Properties["Version"].Value);
                        }
                    }
                }
            }
            return version;
        }

        public bool APIExist
        {
            get
            {
                // If featureExist is false, && ends the check before the version is compared.
                return featureExist && currentVersion >= oldAPILeastVersion;
            }
        }

        public IColumnAPI CreateColumnAPI(SPList list)
        {
            if (APIExist)
            {
                // Installation in the farm is not enough: the feature must also be activated on
                // this site collection.
                if (list.ParentWeb.Site.Features.Any(f => f.DefinitionId == BuildInFeatureId.ColumnViewPermissionId))
                {
                    if (currentVersion < newAPILeastVersion)
                    {
                        return new ColumnAPIV1Adapter(list);
                    }
                    else
                    {
                        return new ColumnAPIV2Adapter(list);
                    }
                }
            }
            return new UnlimitColumnAPI();
        }
    }

    /// <summary>
    /// Fallback used when column permissions are unavailable: every field is editable and visible
    /// in every mode.
    /// </summary>
    public class UnlimitColumnAPI : IColumnAPI
    {
        public bool CanUserEditField(SPListItem item, SPField field, SPUser user)
        {
            return true;
        }

        public bool CanUserAccessField(SPListItem item, SPField field, SPUser user, SPControlMode model)
        {
            return true;
        }
    }
}
