/*
 * Lets the user assigned to an approval task approve or reject it and, depending on the approval
 * option, record the final result of the approval. Page_Load reads the task list and item from the
 * query string. InitializeComponet checks the user, loads the approval record linked through the
 * task's WorkflowApprovalHistoryItemID, shows the approved item's fields and locks the form once
 * the task is answered. The OK click writes the outcome under elevated rights, decides whether the
 * approval record is settled, reloads the form and sets needClose, which OnPreRender turns into a
 * script that closes the dialog or window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using ElriFen.Workflow.Common;
using ElriFen.Workflow.Model.Activities;
using ElriFen.SharePoint;

namespace ElriFen.Workflow.Layouts.ApplicationPages
{
    public class ApproveReject : PageBase
    {
        protected HtmlTable panelApproval;
        protected HtmlGenericControl panelExpired;
        protected HtmlGenericControl expried;
        protected HtmlGenericControl status;
        protected HtmlTableCell approve;
        protected HtmlTable panelStatus;
        protected RadioButton rbApproved;
        protected RadioButton rbRejected;
        protected HtmlGenericControl comment;
        protected TextBox txtComment;
        protected HtmlGenericControl itemProp;
        protected HtmlTableCell followingProp;
        protected Table rptProperties;
        protected Button btnOk;
        protected Button btnCancel;

        /// <summary>
        /// Lower-cased login from the HTTP identity, used as a second name to match against the
        /// assigned user in the permission check.
        /// </summary>
        private string _currentUserName;
        private ApprovalHistory _approvalHistory;
        private ApprovalParameter _approvalItem;
        /// <summary>
        /// Set by either button; OnPreRender runs after the click handlers, reads it, and emits the
        /// close script only when it is true.
        /// </summary>
        private bool needClose;

        /// <summary>
        /// Task item and list come from the ID and List query values on every request, so the click
        /// handler can reopen the same task on postback.
        /// </summary>
        private int _taskItemID;
        /// <summary>
        /// Id of the approval record that all tasks of one approval point to; the all-must-approve
        /// check groups tasks by this value.
        /// </summary>
        private int _workflowApprovalHistoryListItemID;
        private string _taskListID;

        // Page page properties need it
        private SPContext itemContext;
        /// <summary>
        /// Context for the approved item, not the task item; it is built lazily from _approvalItem,
        /// so it must not be read before InitializeComponet loads that item. Any failure is
        /// swallowed and null is returned.
        /// </summary>
        public SPContext ItemContext
        {
            get
            {
                if (itemContext == null && Context != null)
                {
                    try
                    {
                        itemContext = SPContext.GetContext(Context, _approvalItem.ItemID, new Guid(_approvalItem.ListID), Web);
                        // Turns off input field labels in this context; BindProperties writes each
                        // field's title into its own label cell instead.
                        itemContext.FormContext.EnableInputFieldLabels = false;
                    }
                    catch { }
                }
                return itemContext;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both query values are required; when either is missing the page's controls are
            // removed and the page renders empty.
            string id = Request["ID"];
            string listID = Request["List"];


            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(listID))
            {
                Controls.Clear();
                return;
            }
            // A non-numeric ID throws here rather than clearing the page.
            _taskItemID = int.Parse(id);
            _taskListID = listID;
            InitializeComponet(_taskItemID);
        }

        /// <summary>
        /// Runs from Page_Load and again at the end of btnOK_Click, which is why BindProperties
        /// clears the table rows before adding any.
        /// </summary>
        private void InitializeComponet(int ItemID)
        {
            // Two forms of the current login are kept, the HTTP identity and the SharePoint login
            // name, and a match with either one counts as the assigned user.
            _currentUserName = Context.User.Identity.Name.ToLower();
            string loginName = SPContext.Current.Web.CurrentUser.LoginName;
            SPList taskList = Web.Lists.GetList(new Guid(_taskListID), true);
            //Check user permission
            if (!Web.CurrentUser.IsSiteAdmin)
            {
                // Site admins skip this check. Any failure while reading AssignedTo, such as an
                // empty field, leaves the flag false and leads to the access-denied redirect.
                bool isAssignedUser = false;
                try
                {
                    SPFieldUserValue user = new SPFieldUserValue(Web, taskList.Items.GetItemById(ItemID)[SPBuiltInFieldId.AssignedTo].ToString());
                    if (user.User != null)
                    {
                        string assignedLoginName = user.User.LoginName.ToLower();
                        isAssignedUser = assignedLoginName == loginName.ToLower() || assignedLoginName == _currentUserName;
                    }
                }
                catch
                {
                    isAssignedUser = false;
                }

                if (!isAssignedUser)
                {
                    ProjectGlobal.RedirectToAccessDeniedPage();
                }
            }

            //update UI
            _workflowApprovalHistoryListItemID = int.Parse(taskList.Items.GetItemById(ItemID)["WorkflowApprovalHistoryItemID"].ToString());
            // The task's WorkflowApprovalHistoryItemID links it to one approval record; when no
            // record is found the page is cleared and nothing else is bound.
            _approvalHistory = new ApprovalHistory();
            _approvalItem = _approvalHistory.GetApprovalItem(_workflowApprovalHistoryListItemID);
            if (_approvalItem == null)
            {
                Controls.Clear();
                return;
            }
            BindProperties();
            object approvalResult = taskList.Items.GetItemById(ItemID)[SPBuiltInFieldId.WorkflowOutcome];
            object comment = taskList.Items.GetItemById(ItemID)[SPBuiltInFieldId.Comments];
            // A stored outcome means the task was already answered, so the radios and comment show
            // that answer. Approved is checked only when the stored text equals the enum name
            // approved; any other text checks Rejected.
            if (approvalResult != null)
            {
                bool isApproved = approvalResult.ToString() == ApprovalOutcome.approved.ToString();
                rbApproved.Checked = isApproved;
                rbRejected.Checked = !isApproved;

                txtComment.Text = (comment == null ? string.Empty : comment.ToString());
            }

            // The form is locked when this task has an outcome or when the approval record is
            // already marked handled.
            if ((approvalResult != null) || _approvalItem.IsHandled) 
            {
                panelExpired.Visible = true;
                btnOk.Enabled = false;
                panelApproval.Attributes["enable"] = "false";
            }

        }

        /// <summary>
        ///  Get Propeties of Item with Approval
        /// </summary>
        private void BindProperties()
        {
            // Reads the approved item, not the task, and adds one row for each field accepted by
            // isValidField: a label cell holding the title and a display-mode FormField bound to
            // ItemContext.
            SPList list = Web.Lists.GetList(new Guid(_approvalItem.ListID), true);
            SPListItem item = list.GetItemById(_approvalItem.ItemID);
            TableRow row = null;
            FormField field = null;
            TableCell labelCell = null;
            TableCell fieldCell = null;
            rptProperties.Rows.Clear();
            foreach (SPField spField in list.Fields)
            {
                if (isValidField(spField))
                {
                    row = new TableRow();
                    labelCell = new TableCell();
                    labelCell.CssClass = "ms-formlabel";
                    labelCell.Attributes["width"] = "120px";
                    labelCell.Text = spField.Title;
                    row.Cells.Add(labelCell);

                    field = new FormField();
                    // The control ID is the field GUID with dashes turned into underscores, so a
                    // GUID written aaaa-bbbb gives aaaa_bbbb, unique for each field in the table.
                    field.ID = spField.Id.ToString().Replace('-', '_');
                    field.FieldName = spField.InternalName;
                    field.InputFieldLabel = spField.Title;
                    field.ItemContext = ItemContext;
                    field.ControlMode = SPControlMode.Display;
                    field.Field.Required = true;


                    fieldCell = new TableCell();
                    fieldCell.CssClass = "ms-formbody";
                    fieldCell.Controls.Add(field);
                    row.Cells.Add(fieldCell);

                    rptProperties.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Field IDs joined by commas; isValidField shows any field whose ID appears in this text,
        /// whatever its display flags say.
        /// </summary>
        private static readonly string SpecialFields = "28cf69c5-fa48-462a-b5cd-27b6f9d2bd5f" + "," +
                                                                 "d31655d1-1d5b-4511-95a1-7a09e9b75bf2" +","+
                                                                 "1df5e554-ec7e-46a6-901d-d85a3881cb18" +","+
                                                                 "8c06beca-0777-48f7-91c7-6da68bc07b69" +","+
                                                                 "dce8262a-3ae9-45aa-aab4-83bd75fb738a";
        private static readonly string CreatedByAndModifiedByField = "1df5e554-ec7e-46a6-901d-d85a3881cb18" + "," +
                                                                     "d31655d1-1d5b-4511-95a1-7a09e9b75bf2";

        /// <summary>
        /// Cancel only flags the page to close; no task or approval data changes.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            needClose = true;
        }

        protected void btnOK_Click(object sender, EventArgs e)
        {
            // Approved when its radio is checked; otherwise the outcome is declined.
            ApprovalOutcome approvalResult = (rbApproved.Checked ? ApprovalOutcome.approved : ApprovalOutcome.declined);
            string comment = txtComment.Text;

            // The site and web are opened again inside the elevated delegate, so the list comes
            // from a web object under the elevated account.
            Guid siteId = Web.Site.ID;
            Guid webId = Web.ID;
            SPSecurity.RunWithElevatedPrivileges(delegate(){
            using (SPSite elevatedSite = new SPSite(siteId))
            using (SPWeb elevatedWeb = elevatedSite.OpenWeb(webId))
            {
            SPList taskList = elevatedWeb.Lists.GetList(new Guid(_taskListID), true);
            taskList.ParentWeb.AllowUnsafeUpdates = true;
            SPListItem taskItem = taskList.Items.GetItemById(_taskItemID);
            // The outcome is the localized Approved or Rejected text, the status is the complete
            // text in the web's language, and the percent, completed and comment values mark the
            // task finished.
            taskItem[SPBuiltInFieldId.WorkflowOutcome] = (approvalResult == ApprovalOutcome.approved ? ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Approved) : ProjectGlobal.ResourceManager.Core.GetText(ResourceKey.Rejected));
            taskItem[SPBuiltInFieldId.TaskStatus] = SPResource.GetString(new System.Globalization.CultureInfo((int)taskItem.Web.Language, false), "WorkflowTaskStatusComplete");
            taskItem[SPBuiltInFieldId.PercentComplete] = "1";
            taskItem[SPBuiltInFieldId.Completed] = "TRUE";
            taskItem[SPBuiltInFieldId.Comments] = comment;
            
            taskItem.Update();
            taskList.ParentWeb.AllowUnsafeUpdates = false;
            }
            });

            // Only AllMustApprove and FirstResponseApplies settle the approval record here. Under
            // all-must-approve a decline settles it at once, while an approval settles it only
            // when no task sharing the approval record id still lacks an outcome. Example: three
            // tasks share record 7; after the second approves, the third is still open, so nothing
            // is saved; when the third approves, the scan finds no open task and the result is
            // saved.
            if (_approvalItem.ApprovalOption == ApprovalOptions.AllMustApprove)
            {
                if (approvalResult != ApprovalOutcome.declined)
                {
                    // This list is read through the user's Web, not the elevated one; the current
                    // task's outcome was written above before this scan.
                    SPList taskList = Web.Lists.GetList(new Guid(_taskListID), true);
                    SPListItemCollection taskItems = taskList.Items;
                    bool hasUnansweredTask = false;
                    // Every task in the list is scanned; only tasks with the same approval record
                    // id count. The flag is set when an unanswered sibling exists.
                    foreach (SPListItem taskItem in taskItems)
                    {
                        if (taskItem["WorkflowApprovalHistoryItemID"] != null)
                        {
                            if (int.Parse(taskItem["WorkflowApprovalHistoryItemID"].ToString()).Equals(_workflowApprovalHistoryListItemID) && taskItem[SPBuiltInFieldId.WorkflowOutcome] == null)
                            {
                                hasUnansweredTask = true;
                            }
                        }
                    }
                    if (!hasUnansweredTask)
                    {
                        _approvalHistory.SaveApprovalResult(approvalResult, _workflowApprovalHistoryListItemID, true);
                    }
                }
                else
                {
                    _approvalHistory.SaveApprovalResult(approvalResult, _workflowApprovalHistoryListItemID, true);
                }
            }
            else if(_approvalItem.ApprovalOption == ApprovalOptions.FirstResponseApplies)
            {
                // Under first-response-applies the first answer given settles the record.
                _approvalHistory.SaveApprovalResult(approvalResult, _workflowApprovalHistoryListItemID, true);
            }
            // Reloading shows the saved answer and disables OK before the close script runs.
            InitializeComponet(_taskItemID);
            
            needClose = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // SharePoint client scripts and jQuery are registered on every render; the close
            // script below relies on jQuery's ready handler and, in a dialog, on
            // SP.UI.ModalDialog.
            Microsoft.SharePoint.WebControls.ScriptLink.RegisterScriptAfterUI(Page, "SP.Core.js", false, true);
            Microsoft.SharePoint.WebControls.ScriptLink.RegisterScriptAfterUI(Page, "CUI.js", false, true);
            Microsoft.SharePoint.WebControls.ScriptLink.RegisterScriptAfterUI(Page, "core.js", true, false);
            Microsoft.SharePoint.WebControls.ScriptLink.RegisterScriptAfterUI(Page, "SP.Ribbon.js", false, true);
            Microsoft.SharePoint.WebControls.ScriptLink.RegisterScriptAfterUI(Page, "SP.Runtime.js", false, true);
            Microsoft.SharePoint.WebControls.ScriptLink.RegisterScriptAfterUI(Page, "SP.js", false, true);
            Page.ClientScript.RegisterClientScriptInclude("jquery", base.Web.Url + "/_layouts/ElriFen.Workflow/JSLibrary/jquery-1.5.2.min.js");

            string script;
            // Any IsDlg query value means the page runs in a SharePoint modal dialog, which is
            // closed with an OK result; otherwise the browser window itself is closed.
            if (!string.IsNullOrEmpty(Request["IsDlg"]))
            {
                script = @"
                   <script language='javascript' type='text/javascript'>
                        $(function(){
                             SP.UI.ModalDialog.commonModalDialogClose(SP.UI.DialogResult.OK, '');
                        });
                    </script>
                    ";
            }
            else
            {
                script = @"
                   <script language='javascript' type='text/javascript'>
                        $(function(){
                             window.open('','_parent','');  
                             window.close();
                        });
                    </script>
                    ";
            }

            // The close script is emitted only after a button click has set needClose.
            if (needClose)
            {
                Page.ClientScript.RegisterStartupScript(this.GetType(), "onload", script);
            }

            CssRegistration.Register("forms.css");

            base.OnPreRender(e);
        }

        private bool isMeetEvent(List<PerApprovalResult> approvalResults)
        {
            switch (_approvalItem.ApprovalOption)
            {
                case ApprovalOptions.AllMustApprove:
                    if (approvalResults.Count == _approvalItem.Approvers.Split(';').Length)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case ApprovalOptions.FirstResponseApplies:
                    if (approvalResults.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Fields listed in SpecialFields pass at once. Any other field fails when it is hidden,
        /// read-only, left out of version history, or explicitly excluded from the display form,
        /// list settings or edit form; display flags that have no value do not exclude a field.
        /// </summary>
        private bool isValidField(SPField field)
        {
            if (SpecialFields.IndexOf(field.Id.ToString()) >= 0)
            {
                return true;
            }
            else
            {
                if (field.ShowInDisplayForm.HasValue)
                {
                    if (!field.ShowInDisplayForm.Value)
                    {
                        return false;
                    }
                }
                if (field.ShowInListSettings.HasValue)
                {
                    if (!field.ShowInListSettings.Value)
                    {
                        return false;
                    }
                }

                if (field.Hidden || field.ReadOnlyField || !field.ShowInVersionHistory)
                {
                    return false;
                }

                if (field.ShowInEditForm.HasValue)
                {
                    if (!field.ShowInEditForm.Value)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Resource keys for the outcome text that btnOK_Click writes to the task.
        /// </summary>
        private class ResourceKey
        {
            public static readonly string Approved = "Activity_Approval_ListItem_Approved";
            public static readonly string Rejected = "Activity_Approval_ListItem_Rejcted";
        }
    }
}
