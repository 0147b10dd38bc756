/*
 * Lets a user set one moderation status and comment on several list items at once. On every
 * request OnLoad reads the list GUID and a comma-separated item ID list from the query string,
 * rejects lists without content approval, and rebuilds the item collection. The rebuild matters
 * because on postback the click handler runs after Load and works on that collection.
 * BtnSubmit_Click puts each item into a succeeded, skipped or failed group, first cancelling the
 * list's default approval workflow on the item when one is configured. It then either closes the
 * modal dialog with a three-part summary or redirects to settings.aspx.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.ApplicationPages;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using ElriFen.ListManagement.BatchEdit.Resource;

namespace ElriFen.ListManagement.BatchEdit
{
    /// <summary>
    /// m_item and m_spModInf are overwritten on each pass of the submit loop, so they only ever
    /// describe the item currently being processed.
    /// </summary>
    public class BatchApprovalPage : WebAdminPageBase
    {
        protected InputFormSection approveDescription;
        protected Button BtnSubmit;
        protected TextBox Comments;
        protected Label LabelPageTitle;
        /// <summary>
        /// Guid.Empty when the list has no default content approval workflow; any other value
        /// switches on the workflow description text, the confirm prompt and workflow cancellation
        /// before each status change.
        /// </summary>
        Guid m_defautlWorkflowid;
        List<SPListItem> m_itemcollection;
        SPListItem m_item;
        SPModerationInformation m_spModInf;
        protected RadioButtonList RadioBtnApprovalStatus;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.RightsCheckMode = RightsCheckModes.OnPreInit;

            if (base.Request.QueryString.GetValues("List") == null)
            {
                throw new ArgumentException(SPResource.GetString("MissingRequiredQueryString", new object[] { "List" }));
            }
            if (base.Request.QueryString.GetValues("ID") == null)
            {
                throw new ArgumentException(SPResource.GetString("MissingRequiredQueryString", new object[] { "ID" }));
            }
            string sListId = base.Request.QueryString.GetValues("List")[0]; //list id
            string sItemIds = base.Request.QueryString.GetValues("ID")[0];   //item ids, COULD be "1,2,3,4" or "1"

            // new Guid throws FormatException when the List value is not a GUID, so a malformed
            // query string fails here before any item is read.
            SPList _list = SPContext.GetContext(this.Context).Web.Lists[new Guid(sListId)];
            // Only lists with content approval turned on have moderation information to change, so
            // other lists are refused with a bare InvalidOperationException.
            if (!_list.EnableModeration)
            {
                throw new InvalidOperationException();
            }
            else
            {
                // Runs on postbacks too, because the submit handler has no other source for the
                // items it must process.
                this.m_itemcollection = this.GetItemCollectionByIds(_list, sItemIds);

                this.m_defautlWorkflowid = _list.DefaultContentApprovalWorkflowId;
                if (this.m_defautlWorkflowid != Guid.Empty)
                {
                    approveDescription.Description = SPResource.GetString("ApproveDescWorkflow", new object[0]);
                }
                // Options, title and default are set only on the first request; on postback view
                // state restores them and keeps the user's choice.
                if (!base.Page.IsPostBack)
                {
                    // The values 0, 1 and 2 are cast straight to SPModerationStatusType on submit,
                    // giving Approved, Denied and Pending respectively.
                    this.RadioBtnApprovalStatus.Items.Add(new ListItem(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchApprovalPage_Option_Approved, "0"));
                    this.RadioBtnApprovalStatus.Items.Add(new ListItem(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchApprovalPage_Option_Rejected, "1"));
                    this.RadioBtnApprovalStatus.Items.Add(new ListItem(Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchApprovalPage_Option_Pending, "2"));
                    this.LabelPageTitle.Text = SPHttpUtility.HtmlEncode(_list.Title);

                    //default status
                    RadioBtnApprovalStatus.SelectedValue = Convert.ToString(0, CultureInfo.InvariantCulture);

                    if (this.m_defautlWorkflowid != Guid.Empty)
                    {
                        // Returning false from the client handler stops the postback, so a user
                        // who declines the prompt cancels no workflows.
                        this.BtnSubmit.OnClientClick = "if ( !confirm('" + SPHttpUtility.EcmaScriptStringLiteralEncode(base.GetResourceString("approve_CancleWorkflow_alert", new object[0])) + "') )  return false;";
                    }
                }
            }
        }

        /// <summary>
        /// The page demands both rights, and the submit loop checks the same pair again on each
        /// item.
        /// </summary>
        protected override SPBasePermissions RightsRequired
        {
            get { return SPBasePermissions.ApproveItems | SPBasePermissions.EditListItems; }
        }

        protected void BtnSubmit_Click(object sender, EventArgs e)
        {
            StringBuilder sbSucc = new StringBuilder();
            StringBuilder sbUnauth = new StringBuilder();
            StringBuilder sbError = new StringBuilder();

            // Each item ends up in exactly one of the three ID lists: skipped, succeeded or
            // failed.
            for (int i = 0; i < this.m_itemcollection.Count; i++)
            {
                // SPDocumentLibrary _documentLibrary
                SPDocumentLibrary _documentLibrary = (this.m_itemcollection[i].ParentList as SPDocumentLibrary); // SPDocumentLibrary cast

                // SPListItem select current item
                this.m_item = this.m_itemcollection[i];

                // SPModerationInformation
                this.m_spModInf = this.m_item.ModerationInformation;

                // ignore no right items and document library items that cannot be approved
                if (!this.m_item.DoesUserHavePermissions(SPBasePermissions.ApproveItems | SPBasePermissions.EditListItems)
                    || _documentLibrary != null && (!_documentLibrary.EnableMinorVersions || this.m_spModInf == null || this.m_spModInf.Status != SPModerationStatusType.Pending || this.m_item.Folder == null && (this.m_item.File == null || this.m_item.File.CheckOutType != SPFile.SPCheckOutType.None)) //document library with minor vesion and pending item
                    && (_documentLibrary.EnableMinorVersions || (this.m_item.Folder == null && (this.m_item.File == null || this.m_item.File.CheckOutType != SPFile.SPCheckOutType.None)))) // document library without minor vesion pending item.
                {
                    // Items land here when the user lacks the rights on that item. In a library
                    // with minor versions, they also land here unless the item is pending and is
                    // not a checked-out or missing file. In a library without minor versions, only
                    // checked-out files and non-folder items without a file land here.
                    if (sbUnauth.Length > 0) { sbUnauth.Append(","); }
                    sbUnauth.Append(this.m_itemcollection[i].ID.ToString());
                    continue;
                }

                try
                {
                    // The permission check repeats the one made just above. Workflow cancellation
                    // happens only when the list has a default approval workflow.
                    if (this.m_defautlWorkflowid != Guid.Empty
                        && m_item.DoesUserHavePermissions(this.RightsRequired))
                    {
                        // Plain IDs are captured so that the elevated delegate can reopen
                        // everything under its own identity instead of using the current user's
                        // objects.
                        Guid siteId = this.m_item.ParentList.ParentWeb.Site.ID;
                        Guid webId = this.m_item.ParentList.ParentWeb.ID;
                        Guid listId = this.m_item.ParentList.ID;
                        int itemId = this.m_item.ID;
                        // The form digest is checked before any elevated work, so a request
                        // without a valid digest cancels nothing. The SPException is caught below,
                        // and the item is recorded as failed.
                        if (!SPUtility.ValidateFormDigest())
                        {
                            throw new SPException(SPResource.GetString("PageSecurityValidationFailed"));
                        }

                        // In order to terminate the approval workflow, it might be required to 
                        // work in an escalated privilges scenario
                        SPSecurity.RunWithElevatedPrivileges(delegate ()
                        {
                            // An SPSite created inside RunWithElevatedPrivileges runs with
                            // elevated rights. Objects taken from the current context keep the
                            // user's identity, so site, web and item are reopened here.
                            using (SPSite site = new SPSite(siteId))
                            {
                                using (SPWeb web = site.OpenWeb(webId))
                                {
                                    // We need to allow unsafe updates to run the workflow in an escalated scenario. 
                                    // If this is not done, CancelWorkflow operation will cause a HTTP exception to be 
                                    // thrown.
                                    web.AllowUnsafeUpdates = true;
                                    SPListItem spListItem = web.Lists[listId].GetItemById(itemId);
                                    foreach (SPWorkflow workflow in spListItem.Workflows)
                                    {
                                        // Only instances of the list's default approval
                                        // association are cancelled; other workflows on the item
                                        // keep running.
                                        if (workflow.ParentAssociation.Id == this.m_defautlWorkflowid)
                                        {
                                            SPWorkflowManager.CancelWorkflow(workflow);
                                        }
                                    }
                                }
                            }
                        });
                    }
                    // The selected value, for example "1", becomes Denied. Status and comment are
                    // written through ModerationInformation and saved together by Update.
                    this.m_spModInf.Status = (SPModerationStatusType)Int32.Parse(this.RadioBtnApprovalStatus.SelectedValue);
                    this.m_spModInf.Comment = this.Comments.Text;
                    this.m_item.Update();

                    if (sbSucc.Length > 0) { sbSucc.Append(","); }
                    sbSucc.Append(this.m_item.ID.ToString());
                }
                catch (Exception ex)
                { // current item aprrove is failed
                    // Any exception from cancellation, the digest check or Update marks only this
                    // item as failed, and the loop moves on to the next one.
                    if (sbError.Length > 0) { sbError.Append(","); }
                    sbError.Append(this.m_item.ID.ToString());
                }
            }

            #region if close BatchApprovalPage modal dialog defined
            // Counts come from splitting the joined IDs, so "3,7,9" gives 3. The length test gives
            // 0 for an empty builder, where Split would yield one empty entry and report 1.
            int iLengthSucc = sbSucc.Length == 0 ? 0 : (sbSucc.ToString().Split(new char[] { ',' }).Length);
            int iLengthUnauth = sbUnauth.Length == 0 ? 0 : (sbUnauth.ToString().Split(new char[] { ',' }).Length);
            int iLengthError = sbError.Length == 0 ? 0 : (sbError.ToString().Split(new char[] { ',' }).Length);

            if (IsDialogMode)
            {
                // Passes 1 and a "success|skipped|error" string to the dialog's close callback. A
                // zero count leaves its segment empty, giving for example "2 msg||1 msg".
                Context.Response.Write(
                    "<script type='text/javascript'>window.frameElement.commonModalDialogClose(1, '"
                    + string.Format("{0}|{1}|{2}"
                    , (iLengthSucc == 0 ? string.Empty : string.Format(SPB_ElriFen_ListManagement_BatchEdit_Core.BatchApprovalPage_Dealing_Success, iLengthSucc.ToString()))
                    , (iLengthUnauth == 0 ? string.Empty : string.Format(SPB_ElriFen_ListManagement_BatchEdit_Core.BatchApprovalPage_Dealing_Cancel, iLengthUnauth.ToString()))
                    , (iLengthError == 0 ? string.Empty : string.Format(SPB_ElriFen_ListManagement_BatchEdit_Core.BatchApprovalPage_Dealing_Error, iLengthError.ToString()))
                    )
                    + "');"
                    + "</script>"
                );
                Context.Response.Flush();
                // Returning here keeps the redirect below from running after the script has
                // already been written to the response.
                return;
            }
            #endregion

            SPUtility.Redirect("settings.aspx", SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage | SPRedirectFlags.DoNotEncodeUrl, this.Context);
        }
        protected List<SPListItem> GetItemCollectionByIds(SPList sourceList, string ids)
        {
            // Spaces are removed so that "1, 2,3" splits cleanly into "1", "2" and "3".
            ids = ids.Replace(" ", string.Empty).Trim();
            if (string.IsNullOrEmpty(ids))
            {
                // An empty or blank ID string yields null, not an empty list.
                return null;
            }
            List<SPListItem> arraylistItem = new List<SPListItem>();
            for (int i = 0; i < ids.Split(new char[] { ',' }).Length; i++)
            {
                // Convert.ToInt32 throws FormatException for a non-numeric or empty piece, for
                // example the middle entry of "1,,2".
                SPListItem currentItem = sourceList.GetItemById(Convert.ToInt32(ids.Split(new char[] { ',' })[i]));
                if (currentItem != null)
                {
                    arraylistItem.Add(currentItem);
                }
            }
            return arraylistItem;
        }

        /// <summary>
        /// KEY_CancelSource
        /// </summary>
        protected string KEY_CancelSource = "Source";
    }
}
