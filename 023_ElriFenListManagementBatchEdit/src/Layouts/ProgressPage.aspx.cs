/*
 * Renders the progress view for one batch operation, identified by the statusId query value that
 * the edit page passes along. At prerender it hands client code the status ID, localized texts and
 * a result summary URL through the client object register. It then sets both titles and registers
 * the progress script for this web.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using ElriFen.ListManagement.BatchEdit.Resource;
using ElriFen.Web.UI.WebControls;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class ProgressPage : Microsoft.SharePoint.WebControls.UnsecuredLayoutsPageBase
    {

        protected string statusId;

        protected ClientObjectRegister ClientObjRegister;

        protected EncodedLiteral processFormTitle;

        protected System.Web.UI.WebControls.Label processPageTitle;

        #region Overrides

        /// <summary>
        /// Anonymous requests are allowed, so the page does not require a signed-in user before it
        /// renders.
        /// </summary>
        protected override bool AllowAnonymousAccess
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Page Lifecycle

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The ID is taken as given from the query string and reused unchanged in the summary
            // URL and in the client resources.
            statusId = Request.QueryString["statusId"];
            // The summary URL keeps the same statusId and the current dialog mode, with
            // isEmptyFolder fixed to false.
            string redirectUrl = string.Format("{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ResultSummaryPage.aspx?IsDlg={1}&isEmptyFolder=false" + "&statusId=" + statusId, this.Web.Url, this.IsDialogMode ? "1" : "0");

            this.ClientObjRegister.AddResource("statusId", statusId);
            this.ClientObjRegister.AddResource("textContent", Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ProgressPage_TextContent);
            this.ClientObjRegister.AddResource("processPageText", Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ProgressPage_PageText);
            this.ClientObjRegister.AddResource("processPageTitle", Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ProgressPage_PageTitle);
            this.ClientObjRegister.AddResource("redirectUrl", redirectUrl);

            processFormTitle.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ProgressPage_FormTitle;
            processPageTitle.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.ProgressPage_PageTitle;
            ResourceRegister.RegisterProgressPageJs(this, this.Web.Url);
        }

        #endregion
    }
}
