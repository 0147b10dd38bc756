/*
 * Shows a batch property form for a set of list items, counts the items it will touch, and on
 * submit starts an edit action and sends the browser to a progress page. The item set comes from
 * the request: either every item in the current folder when ClassifyAll is "true", or the
 * pipe-separated items IDs plus the contents of any pipe-separated folders IDs. Load sets the
 * titles and leaves early by redirect when the set is empty. The OK button or the ribbon Save
 * validates the form, registers a status, runs the action with it and passes the status ID on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;

using SPContext = Microsoft.SharePoint.SPContext;
using ElriFen.ListManagement.BatchEdit.WebControls;
using ElriFen.ListManagement.BatchEdit.Action;
using ElriFen.ListManagement.BatchEdit.Resource;
using ElriFen.ListManagement.Core.Status;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class ListItemEditPage : RibbonPage
    {
        protected EncodedLiteral labFormTitle;
        protected BatchEditForm PropertyEditForm;
        protected System.Web.UI.WebControls.Label Message;
        protected System.Web.UI.WebControls.Button OKButton;
        protected System.Web.UI.WebControls.Button CancelButton;

        /// <summary>
        /// Filled with the resolved IDs only as a side effect of reading TotalItemCount outside
        /// ClassifyAll mode; otherwise it stays empty.
        /// </summary>
        protected List<int> itemsid=new List<int>();

        /// <summary>
        /// Caches TotalItemCount so the folder queries run at most once per request.
        /// </summary>
        private int? totalItemCount;
        protected int TotalItemCount
        {
            get
            {
                if (!totalItemCount.HasValue)
                {
                    if (Request.QueryString["ClassifyAll"] == "true")
                    {
                        // ClassifyAll counts every item found under the folder at the current root
                        // folder URL; itemsid is left untouched in this branch.
                        totalItemCount = BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, BatchCheckinUtility.GetFolder(SPContext.Current.Web, SPContext.Current.RootFolderUrl)).Count;
                    }
                    else
                    {
                        // The items parameter is required here. Empty segments are dropped, so
                        // "|3|8" yields 3 and 8, and a segment that is not an integer makes
                        // Convert.ToInt32 throw.
                        var strItemIds = Request["items"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        var strFolderIds = string.IsNullOrEmpty(Request["folders"])?null:Request["folders"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        var itemIds = Array.ConvertAll(strItemIds, Convert.ToInt32).ToList();
                        if (strFolderIds != null && strFolderIds.Length > 0)
                        {
                            var folderIds = Array.ConvertAll(strFolderIds, Convert.ToInt32).ToList();
                            // Union drops duplicates, so items "3|5" plus a folder holding items 5
                            // and 7 gives 3, 5 and 7, a count of 3.
                            itemIds = itemIds.Union(BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, folderIds.ToArray())).ToList();
                        }
                        totalItemCount = itemIds.Count;
                        itemsid = itemIds;
                    }
                }
                return totalItemCount.Value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // This is set before base.OnLoad, so it already applies while the base class sets up
            // the ribbon and the status manager.
            SPSecurity.CatchAccessDeniedException = false;

            base.OnLoad(e);
            // The base OnPreRender reads this and trims the save-and-next ribbon button, so it
            // must be set before prerender.
            HiddenSaveNext = true;

            labFormTitle.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_BatchEdit_Title;
            this.Title = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_BatchEdit_Title;

            // This first read of TotalItemCount also fills itemsid. An empty set goes straight to
            // the result summary with isEmptyFolder=true, and Redirect ends the response, so the
            // form is never shown.
            if (TotalItemCount == 0)
            {
                var url=string.Format("{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ResultSummaryPage.aspx?IsDlg=1&isEmptyFolder=true", SPContext.Current.Web.Url);
                Response.Redirect(url);
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.HideActionGroup();
            // Copies the incoming items and folders values into hidden form fields, so
            // Request["items"] and Request["folders"] still resolve from the posted form on
            // postback.
            ClientScript.RegisterHiddenField("items", Request["items"]);
            ClientScript.RegisterHiddenField("folders", Request["folders"]);
        }

        protected void OKButton_Click(object sender, EventArgs e)
        {
            if (this.PropertyEditForm.Validate())
            {
                // The status is created and stored through the base class's status manager before
                // the action runs, and its ID goes into the progress page's query string.
                var status = CreateStatus();
                var action = GetAction();
                action.Execute(status);

                // IsDlg mirrors the current dialog mode for the progress page.
                var url = string.Format("{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ProgressPage.aspx?IsDlg={1}&isEmptyFolder=false" + "&statusId=" + status.Id.ToString(), SPContext.Current.Web.Url, this.IsDialogMode ? "1" : "0");
                Response.Redirect(url);
            }
            else
            {
                // On failure no status or action is created, and only the form's RemoveValidation
                // is called.
                this.PropertyEditForm.RemoveValidation();
            }
        }
        
        /// <summary>
        /// Reached from the ribbon Save command through the base RaisePostBackEvent. base.Save does
        /// nothing, so this does the same work as pressing OK.
        /// </summary>
        protected override void Save()
        {
            base.Save();
            this.OKButton_Click(this, new EventArgs());
        }

        private EditItemAction GetAction()
        {
            EditItemAction action = null;

            // The properties are keyed to the content type currently chosen in the form.
            ContentTypeProperties properties = new ContentTypeProperties(this.PropertyEditForm.CurrentContentTypeID);

            // Add a dictionary to get the field mapping columns.
            Dictionary<string, string> mappingColumns = new Dictionary<string, string>();
            Dictionary<string, bool> appendingColumns;
            // CollectFieldValues fills mappingColumns by reference and returns the appending flags
            // through appendingColumns. Those returned flags go to the action, while properties
            // takes the form's AppendingColumns property.
            properties.FieldValues = this.PropertyEditForm.CollectFieldValues(ref mappingColumns, out appendingColumns);
            properties.MappingColumns = mappingColumns;
            properties.AppendingColumns = this.PropertyEditForm.AppendingColumns;

            // The action type follows the same ClassifyAll switch as TotalItemCount. Both kinds
            // receive the Request, the list, the appending flags and the form's ChangeContentType
            // value.
            if (Request.QueryString["ClassifyAll"] == "true")
            {
                action = new EditAllItemInCurrentFolderAction(
                    Request,
                    properties,
                    SPContext.Current.List,
                    appendingColumns,
                    this.PropertyEditForm.ChangeContentType);
            }
            else
            {
                action = new EditSelectedItemAction(
                    Request,
                    properties,
                    SPContext.Current.List,
                    appendingColumns,
                    this.PropertyEditForm.ChangeContentType);
            }

            return action;
        }
    }
}
