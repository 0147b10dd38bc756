// Stand-in for Microsoft.SharePoint.WebControls.LayoutsPageBase, which no registry serves:
// a _layouts page that checks the current user's rights on the web before it runs.
using System;
using System.Web;

namespace Microsoft.SharePoint.WebControls
{
    public partial class LayoutsPageBase : UnsecuredLayoutsPageBase
    {
        public enum RightsCheckModes { OnPreInit = 0, OnPreLoad = 1, None = 2, NONE = None }

        private RightsCheckModes rightsCheckMode = RightsCheckModes.OnPreInit;

        protected override bool AllowAnonymousAccess
        {
            get { return false; }
        }

        protected virtual SPBasePermissions RightsRequired
        {
            get { return SPBasePermissions.Open | SPBasePermissions.ViewPages; }
        }

        protected virtual bool RequireSiteAdministrator
        {
            get { return false; }
        }

        protected RightsCheckModes RightsCheckMode
        {
            get { return rightsCheckMode; }
            set { rightsCheckMode = value; }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            if (rightsCheckMode == RightsCheckModes.OnPreInit)
                CheckRights();
        }

        protected override void OnPreLoad(EventArgs e)
        {
            base.OnPreLoad(e);
            if (rightsCheckMode == RightsCheckModes.OnPreLoad)
                CheckRights();
        }

        protected virtual void CheckRights()
        {
            SPWeb web = Web;
            if (web == null)
                return;
            bool allowed = RequireSiteAdministrator
                ? web.CurrentUser != null && web.CurrentUser.IsSiteAdmin
                : web.DoesUserHavePermissions(RightsRequired);
            if (!allowed)
                RedirectToAccessDenied();
        }
    }
}
