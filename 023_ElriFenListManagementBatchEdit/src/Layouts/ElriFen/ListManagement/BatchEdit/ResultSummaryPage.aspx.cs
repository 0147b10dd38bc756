/*
 * Renders the closing summary of a batch edit run: either a link to the run's log, identified by
 * statusId, or a message that the folder held no documents. All values reach the page script as
 * named resources through the ClientObjectRegister. The page's script is then registered, and the
 * parent window is told the dialog is closed.
 */
namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    using System;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;
    using Microsoft.SharePoint.Utilities;

    using global::ElriFen.ListManagement.BatchEdit.Resource;
    using global::ElriFen.Web.UI.WebControls;

    public class ResultSummaryPage : UnsecuredLayoutsPageBase
    {
        protected string statusId;
        protected bool isEmptyFolder;
        protected string noDocument;
        protected ClientObjectRegister ClientObjRegister;
        protected EncodedLiteral finishFormTitle;
        protected System.Web.UI.WebControls.Label finishPageTitle;

        /// <summary>
        /// Returning true lets the page load without an authenticated user.
        /// </summary>
        protected override bool AllowAnonymousAccess
        {
            get
            {
                return true;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A missing isEmptyFolder reads as false; any value other than true or false
            // (case-insensitive) throws a FormatException.
            isEmptyFolder = Convert.ToBoolean(Request.QueryString["isEmptyFolder"]);
            if (!isEmptyFolder) {
                statusId = Request.QueryString["statusId"];
                // statusId is appended exactly as given, and IsDlg is 1 when this page runs in
                // dialog mode, otherwise 0.
                string redirectUrl = string.Format("{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ViewLogPage.aspx?IsDlg={1}&statusId=" + statusId, this.Web.Url, this.IsDialogMode ? "1" : "0");
                ClientObjRegister.AddResource("redirectUrl", redirectUrl);
                ClientObjRegister.AddResource("statusId", statusId);
                ClientObjRegister.AddResource("viewLog", SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_ViewLog);
                ClientObjRegister.AddResource("successDescription", SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_SuccessDescription);
                ClientObjRegister.AddResource("errorDescription", SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_ErrorDescription);
                ClientObjRegister.AddResource("isEmptyFolder", "false");
            }
            else {
                ClientObjRegister.AddResource("noDocument", SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_NoDocument);
                ClientObjRegister.AddResource("isEmptyFolder", "true");
            }
            
            ClientObjRegister.AddResource("labFinished", SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_LabFinished);
            ClientObjRegister.AddResource("labWarnning", SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_LabWarnning);
            ClientObjRegister.AddResource("finishPageClose", SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_FinishPageClose);
            ClientObjRegister.AddResource("dataTimeNow", SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_DataTimeNow);
            string dateTimeNow = "";
            // Today's date, date only, formatted for this web from the current UTC time.
            dateTimeNow = SPUtility.FormatDate(this.Web, DateTime.UtcNow, SPDateFormat.DateOnly);            
            ClientObjRegister.AddResource("showTimeNow", dateTimeNow);
            finishFormTitle.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_FinishFormTitle;
            finishPageTitle.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.ResultSummaryPage_FinishPageTitle;
            ResourceRegister.RegisterResultSummaryPageJs(this, this.Web.Url);
            // Registered as a startup script, so it runs once the page has loaded and sets
            // dialogstatus on the parent window.
            string script = "window.parent.dialogstatus = 'closed';";
            ClientScript.RegisterStartupScript(this.GetType(), this.ClientID, script, true);
        }
    }
}
