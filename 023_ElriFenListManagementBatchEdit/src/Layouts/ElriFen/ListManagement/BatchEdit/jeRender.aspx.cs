/*
 * Serves a small JavaScript file instead of a page: it creates the
 * ElriFen.ListManagement.BatchEdit namespace if missing and sets the license flag and
 * invalid-license message on it.
 */
namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    using System;
    using System.Web;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;

    using global::ElriFen.ListManagement.BatchEdit.Resource;

    public class jeRender : UnsecuredLayoutsPageBase
    {
        protected override bool AllowAnonymousAccess
        {
            get
            {
                return true;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Clearing the output and headers and ending the response in OnInit means no page
            // markup is ever rendered; only the three script lines are sent, as
            // application/javascript.
            this.Response.Clear();
            this.Response.ClearHeaders();
            this.Response.ContentType = "application/javascript";

            this.Response.Write(string.Format("{0}\n", this.GenerateNsCheck()));
            this.Response.Write(string.Format("ElriFen.ListManagement.BatchEdit.LicenseValid = '{0}'; \n", ProjectGlobal.LicenseUtility.LicenseValid));
            this.Response.Write(string.Format("ElriFen.ListManagement.BatchEdit.InvalidLicenseMessage = '{0}'; \n", SPB_ElriFen_ListManagement_BatchEdit_Core.InvalidLicenseMessage));            
            this.Response.End();

        }


        private string GenerateNsCheck()
        {
            // Each level is reused if already defined, so loading this script twice keeps existing
            // members.
            return
                "var ElriFen = window.ElriFen || {}; ElriFen.__namespace = true; ElriFen.ListManagement = ElriFen.ListManagement || {}; ElriFen.ListManagement.BatchEdit = ElriFen.ListManagement.BatchEdit || {};";
        }
    }
}
