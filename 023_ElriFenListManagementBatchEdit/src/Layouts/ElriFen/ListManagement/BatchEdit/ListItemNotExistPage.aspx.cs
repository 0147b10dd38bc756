/*
 * Shown during one-by-one editing when the requested item (DeletedID) no longer exists or the user
 * lacks access; it reports this in a red status bar while keeping navigation through the selection
 * working. The selection is rebuilt on every request from the posted items and folders lists, with
 * folder IDs expanded into the item IDs they contain. Previous and Next find DeletedID's position
 * in that list and move to the neighbouring item by posting the selection to the matching
 * one-by-one edit page. Moving past the last item closes the dialog instead.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Runtime.CompilerServices;

namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    using System.Collections.Specialized;
    using System.Web;
    using System.Web.UI.WebControls;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;

    using global::ElriFen.ListManagement.BatchEdit.Resource;

    public class ListItemNotExistPage : RibbonPage
    {
        protected System.Web.UI.WebControls.Button ImagePrev;
        protected System.Web.UI.WebControls.Label TotalCount;
        protected System.Web.UI.WebControls.Button ImageNext;
        protected System.Web.UI.WebControls.Button OKButton;
        protected System.Web.UI.WebControls.Button CancelButton;

        /// <summary>
        /// Selected item IDs as strings, with duplicates already removed; filled in Page_Load and
        /// read by the navigation handlers and OnPreRender.
        /// </summary>
        private List<string> selectedItemIds = new List<string>();

        protected void Page_Load(object sender, EventArgs e) 
        {
            selectedItemIds.AddRange(GetItemIdsList());
            if (!string.IsNullOrEmpty(Request.QueryString["DeletedID"])) {
                InitPrevAndNextButton();       
            }            
            var status = new SPPageStatusSetter();  
            // An access flag of "0" shows the no-permission message; any other value, or no value,
            // shows the item-not-exist message.
            if (!string.IsNullOrEmpty(Request.QueryString[ProjectGlobal.AccessQueryKey]) && Request.QueryString[ProjectGlobal.AccessQueryKey] == "0") {
              status.AddStatus(SPB_ElriFen_ListManagement_BatchEdit_Core.EditOneByOne_HaveNOPermission, string.Empty, SPPageStatusColor.Red);
            } else {
                status.AddStatus(PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RoutingFileItemNotExist, string.Empty, SPPageStatusColor.Red);    
            }
            this.Controls.Add(status);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Re-emits the selection as hidden fields, so a postback from the ribbon or the
            // buttons carries the same items and folders back to Page_Load.
            this.ClientScript.RegisterHiddenField("items", string.Join("|", selectedItemIds));
            this.ClientScript.RegisterHiddenField("folders", this.Request["folders"]);
            HideCommitGroup();
            HidePreviewButton();
            HideTagAndNotesGroup();
        }

        /// <summary>
        /// When the list is not empty and DeletedID is not in it, IndexOf returns -1, which
        /// disables neither button and shows 0 as the position. Example: for ids [5, 8, 9] with
        /// DeletedID 9, the index is 2, so Next is disabled, OK reads Save, and the counter shows 3
        /// of 3.
        /// </summary>
        private void InitPrevAndNextButton() {
            string[] ids = selectedItemIds.ToArray();
            int currentIndex = Array.IndexOf(ids, Request.QueryString["DeletedID"]);
            if (currentIndex == ids.Length - 1) {
                ImageNext.Enabled = false;
                NextDisabled = true;
                OKButton.Text = SPB_ElriFen_ListManagement_BatchEdit_Core.Common_ButtonText_Save;
            }
            if (currentIndex == 0) {
                ImagePrev.Enabled = false;
                PreviousDisabled = true;
            }
            this.TotalCount.Text = string.Format("<b>{0}</b> {1} {2}", currentIndex + 1, SPB_ElriFen_ListManagement_BatchEdit_Core.of, ids.Length);            
        }

        /// <summary>
        /// The ribbon's previous and skip commands reuse the button handlers; those handlers ignore
        /// their sender and arguments, so null is passed.
        /// </summary>
        protected override void Previous()
        {
            base.Previous();
            OnPrevButtonClick(null, null);
        }

        protected override void Skip()
        {
            base.Skip();
            OnNextButtonClick(null, null);
        }

        protected void OnPrevButtonClick(object obj, EventArgs args)
        {
            string[] ids = selectedItemIds.ToArray();
            NameValueCollection queryString = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            // DeletedID is removed and replaced by the ID of the neighbouring item, and
            // ContentTypeId is dropped as well. Nothing happens when the current item is first or
            // is not found.
            int currentIndex = Array.IndexOf(ids, Request.QueryString["DeletedID"]);
            if (!string.IsNullOrEmpty(queryString["ContentTypeId"])) {
                queryString.Remove("ContentTypeId");
            }
            if (!string.IsNullOrEmpty(queryString["DeletedID"]))
            {
                queryString.Remove("DeletedID");
            }
            if (currentIndex > 0)
            {
                queryString.Add("ID", ids[currentIndex - 1]);
                string url = GetOnebyOnePage();
                Redirect(url, queryString);
            }
        }

        protected void OnNextButtonClick(object obj, EventArgs args)
        {
            string[] ids = selectedItemIds.ToArray();
            NameValueCollection queryString = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            int currentIndex = Array.IndexOf(ids, Request.QueryString["DeletedID"]);
            if (!string.IsNullOrEmpty(queryString["ContentTypeId"]))
            {
                queryString.Remove("ContentTypeId");
            }
            if (!string.IsNullOrEmpty(queryString["DeletedID"]))
            {
                queryString.Remove("DeletedID");
            }
            // When the current item is not found (index -1), this moves to the first item; only
            // the last position reaches the else branch.
            if (currentIndex < ids.Length - 1)
            {
                queryString.Add("ID", ids[currentIndex + 1]);
                string url = GetOnebyOnePage();
                Redirect(url, queryString);
            }
            else
            {
                // Past the last item, the response is replaced by a script that commits the
                // hosting dialog, and the lockSession cookie is emptied before the response ends.
                Response.Clear();
                Response.Write("<script type='text/javascript'>window.frameElement.commitPopup();</script>");
                Response.Cookies["lockSession"].Value = "";
                Response.Flush();
                Response.End();
            }
        }

        /// <summary>
        /// Navigates by writing an auto-submitting form that posts items and folders to the target
        /// URL, so the ID lists travel in the request body rather than the query string. All values
        /// are HTML-encoded, and the response ends right after.
        /// </summary>
        private void Redirect(string webRelativeUrl, NameValueCollection queryStringCollection)
        {
            string url = SPContext.Current.Web.Url;
            url += "/" + webRelativeUrl;
            string query = "?" + queryStringCollection.ToString();
            url += query;
            Response.Write(string.Format("<form action='{0}' method='post'><input type='hidden' value='{1}' name='items' /><input type='hidden' value='{2}' name='folders'></form>", HttpUtility.HtmlEncode(url), HttpUtility.HtmlEncode(string.Join("|", selectedItemIds)), HttpUtility.HtmlEncode(Request.Form["folders"])));
            Response.Write(string.Format("<script type='text/javascript'>document.forms[0].submit();</script>", url));
            Response.End();
        }

        private string GetOnebyOnePage()
        {
            // doc=1 selects the document editing page; any other value, or none, selects the list
            // item editing page.
            return string.Format("_layouts/15/{0}/{1}", ProjectGlobal.ProjectName, this.Request.QueryString["doc"] != null && this.Request.QueryString["doc"] == "1" ? ProjectGlobal.EditOneByOnePage : ProjectGlobal.ListItemEditOneByOnePage);
        }

        /// <summary>
        /// Items and folders are pipe-separated ID lists with empty entries dropped; for example,
        /// items "3|7|" gives 3 and 7. Folder IDs are parsed as integers and expanded to the items
        /// inside those folders, and Distinct then removes IDs that were both selected directly and
        /// found in a folder.
        /// </summary>
        private List<string> GetItemIdsList() {
            var itemIdsFromParam = this.Request["items"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var folderIdsFromParam = this.Request["folders"].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            var selectedItemIds = new List<string>(itemIdsFromParam);

            if(folderIdsFromParam.Length != 0)
            {
                var folderIds = Array.ConvertAll<string, int>(folderIdsFromParam, Convert.ToInt32).ToList();
                selectedItemIds.AddRange(BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, folderIds.ToArray()).Select(itemId => itemId.ToString()));
            }

            return selectedItemIds.Distinct().ToList();
        }
    }
}
