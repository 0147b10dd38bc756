/*
 * Implements the resource-manager interface by returning, unchanged, the string dictionary that
 * SPBColumnViewPermissionUI.GetResources produces.
 */
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Collections.Generic;
using System.Resources;


namespace ElriFen.CVP.BLL.ResourceModule
{
    public class CVPResourceManager : ElriFen.CVP.SystemInterface.ResourceModule.ICVPResourceManager
    {
        public Dictionary<string, string> GetResources()
        {
            return SPBColumnViewPermissionUI.GetResources();
        }
    }
}
