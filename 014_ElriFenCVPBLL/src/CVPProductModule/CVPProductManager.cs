/*
 * Reports whether a farm feature definition, looked up by a fixed GUID, has a Version property
 * starting with "4."; the one method runs under aspect attributes from the ElriFen AOP namespaces.
 */
using System;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Administration;
using ElriFen.Core.Aop.WrapAttribute;
using ElriFen.SharePoint.Aop.WrapAttribute;

namespace ElriFen.CVP.BLL.CVPProductModule
{
    public class CVPProductManager : ElriFen.CVP.SystemInterface.CVPProductModule.ICVPProductManager
    {
        [SPDoesNotCatchAccessDeniedException]
        [NotThrowException]
        [LogException]
        [ElevatePrivilege]
        public bool DoesCVP4Exist()
        {
            bool result = false;
            SPFeatureDefinition cvpFeatureDef = SPFarm.Local.FeatureDefinitions[new Guid("1d27901a-6a24-42c2-a743-bc0cd187002c")];

            if (cvpFeatureDef != null)
            {
                // Prefix match only: "4.0.1" gives true, while "14.0" or "40.2" gives false; a
                // missing definition leaves the result false.
                result = cvpFeatureDef.Properties["Version"].Value.StartsWith("4.");
            }

            return result;
        }
    }
}
