/*
 * Shows the messages recorded for one batch operation as a paged grid in a dialog. BindData loads
 * the status named by the statusId query string through StatusManager and turns each message into
 * a row of item name, category and shortened content. It then pads the table to a whole number of
 * pages, and it runs on every load and again whenever the grid page changes. OnPreRender passes
 * localised texts and today's date to client script through ClientObjRegister.
 */
namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    using System;
    using System.Data;
    using Microsoft.SharePoint.WebControls;
    using static Resource.SPB_ElriFen_ListManagement_BatchEdit_Core;
    using global::ElriFen.ListManagement.Core.Status;
    using Microsoft.SharePoint.Utilities;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using global::ElriFen.Web.UI.WebControls;

    public class ViewLogPage : LayoutsPageBase
    {
        /// <summary>
        /// Pager labels read from the static resource class when the page object is created.
        /// </summary>
        protected string first = ViewLogPage_First;
        protected string pre = ViewLogPage_Previous;
        protected string next = ViewLogPage_Next;
        protected string last = ViewLogPage_Last;
        protected string statusId;
        protected ClientObjectRegister ClientObjRegister;
        protected UpdatePanel UpdatePanel1;
        protected GridView gridViewLog;
        protected Button viewLogPageClose;
        protected EncodedLiteral ViewLogFormTitle;
        protected Label ViewLogPageTitle;

        /// <summary>
        /// Returns true so the layouts base class does not refuse anonymous requests to this page.
        /// </summary>
        protected override bool AllowAnonymousAccess
        {
            get { return true; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            RightsCheckMode = RightsCheckModes.OnPreInit;

            BindData();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientObjRegister.AddResource("timeTitle", ViewLogPage_TimeTitle);
            string time = "";
            // Today's date, taken in UTC and formatted as date-only with the current web's
            // settings.
            time = Microsoft.SharePoint.Utilities.SPUtility.FormatDate(Web, DateTime.UtcNow, SPDateFormat.DateOnly);
            ClientObjRegister.AddResource("timeNow", time);
            ClientObjRegister.AddResource("finishPageClose", ResultSummaryPage_FinishPageClose);
            ViewLogFormTitle.Text = ViewLogPage_FormTitle;
            ViewLogPageTitle.Text = ViewLogPage_PageTitle;
        }

        protected void BindData()
        {
            viewLogPageClose.Text = ResultSummaryPage_FinishPageClose;
            statusId = Request.QueryString["statusId"];

            var statusManager = new StatusManager(Web);
            // new Guid throws if statusId is missing or malformed; a status that is not found, or
            // that has no messages, leaves the grid unbound.
            OperationStatus operationStatus = statusManager.GetStatus(new Guid(statusId));

            if (operationStatus != null && operationStatus.messages.Count > 0)
            {
                var dt = new DataTable();

                var itemName = new DataColumn("itemName", typeof(String));
                var errorType = new DataColumn("errorType", typeof(String));
                var errorContent = new DataColumn("errorContent", typeof(String));

                dt.Columns.Add(itemName);
                dt.Columns.Add(errorType);
                dt.Columns.Add(errorContent);

                for (int index = 0; index < operationStatus.messages.Count; index++)
                {
                    DataRow dr = dt.NewRow();

                    Message message = operationStatus.messages[index];

                    dr["itemName"] = message.FileName;
                    dr["errorType"] = message.Category;
                    // Content is cut at the first ". (" and the period is kept, so "Save failed.
                    // (details)" shows as "Save failed.".
                    dr["errorContent"] = message.Content.Contains(". (") ? message.Content.Substring(0, message.Content.IndexOf(". (")) + "." : message.Content;

                    dt.Rows.Add(dr);
                }

                // Blank rows fill out the last page so every page has PageSize rows. With PageSize
                // 10 and 23 messages, 23 % 10 is 3, giving 7 blank rows and 30 in all; with 20
                // messages the remainder equals PageSize and nothing is added.
                int remainder = gridViewLog.PageSize - operationStatus.messages.Count % gridViewLog.PageSize;

                if (remainder != gridViewLog.PageSize)
                {
                    for (int i = 0; i < remainder; i++)
                    {
                        DataRow dr = dt.NewRow();

                        dt.Rows.Add(dr);
                    }
                }

                gridViewLog.Columns[0].HeaderText = ViewLogPage_ItemName;
                gridViewLog.Columns[1].HeaderText = ViewLogPage_ErrorType;
                gridViewLog.Columns[2].HeaderText = ViewLogPage_ErrorContent;

                gridViewLog.DataSource = dt;
                gridViewLog.DataBind();
            }
        }

        /// <summary>
        /// The table is rebuilt and rebound after the new index is set because a GridView does not
        /// keep its DataSource between postbacks.
        /// </summary>
        protected void gridViewLog_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gridViewLog.PageIndex = e.NewPageIndex;
            BindData();
        }
    }
}
