/*
 * Edits a selection of list items one at a time inside a dialog, with the query string ID naming
 * the current item and the pipe-separated "items" value giving the order. A first request without
 * an ID expands the posted items and folders into that list and re-posts to the first ID. Later
 * requests edit that item, save it with OK or the ribbon, and move forward or back. Every
 * navigation goes through Redirect, which submits a hidden form so that "items" and "folders" keep
 * travelling in the POST body rather than the URL. OnPreInit sends requests for missing items, or
 * items the user cannot edit, to a separate page.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using ElriFen.ListManagement.BatchEdit.Action;
using ElriFen.ListManagement.BatchEdit.Model;
using ElriFen.ListManagement.BatchEdit.WebControls;
using ElriFen.ListManagement.Core.Status;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    public class ListItemEditOneByOnePage : RibbonPage, IPostBackEventHandler
    {
        /// <summary>
        /// Ordered item IDs for this walk-through; posted back by OnPreRender's hidden field and by
        /// Redirect.
        /// </summary>
        protected List<string> selectedItemIds = new List<string>();
        #region Properties

        #region Controls
        protected EditOneByOneForm PropertyEditForm;
        protected System.Web.UI.WebControls.Label Message;
        protected System.Web.UI.WebControls.Button ImagePrev;
        protected System.Web.UI.WebControls.Label TotalCount;
        protected System.Web.UI.WebControls.Button ImageNext;
        protected System.Web.UI.WebControls.Button OKButton;
        protected System.Web.UI.WebControls.Button CancelButton;
        protected EncodedLiteral labFormTitle;
        protected System.Web.UI.WebControls.Label labPageTitle;
        #endregion

        /// <summary>
        /// Empty when there is no item or its Title value is null.
        /// </summary>
        protected string ItemTitle
        {
            get
            {
                if (PropertyEditForm.Item != null && PropertyEditForm.Item[PropertyEditForm.Item.Fields[SPBuiltInFieldId.Title].StaticName] != null)
                {
                    return PropertyEditForm.Item[PropertyEditForm.Item.Fields[SPBuiltInFieldId.Title].StaticName].ToString();
                }
                else
                {
                    return string.Empty;
                }

            }
        }

        /// <summary>
        /// Treats any exception from reading the context item as the item not existing, for example
        /// after it was deleted.
        /// </summary>
        private bool CurrentItemExsit
        {
            get
            {
                bool exist = true;
                try
                {
                    var item = SPContext.Current.ListItem;
                }
                catch (Exception)
                {
                    exist = false;
                }
                return exist;
            }
        }
        #endregion

        #region Events
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Triggers when the item is missing, or when it exists but the user lacks
            // EditListItems.
            if (!CurrentItemExsit || (SPContext.Current.ListItem != null && !SPContext.Current.ListItem.DoesUserHavePermissions(SPBasePermissions.EditListItems)))
            {
                // The current ID is moved to DeletedID, so "?ID=7&IsDlg=1" becomes
                // "IsDlg=1&DeletedID=7". The access key is set to "0" only in the permission case,
                // where the item exists.
                NameValueCollection noAccessCollection = HttpUtility.ParseQueryString(Request.QueryString.ToString());
                noAccessCollection.Add("DeletedID", noAccessCollection["ID"]);
                noAccessCollection.Remove("ID");
                if (CurrentItemExsit)
                {
                    noAccessCollection.Set(ProjectGlobal.AccessQueryKey, "0");
                }

                // The expanded selection is kept so the target page still receives it through the
                // posted form.
                List<string> itemIdsList = GetItemIdsList();
                this.selectedItemIds.AddRange(itemIdsList);

                string webRelativeUrl = string.Format(@"_layouts/15/{0}/{1}", ProjectGlobal.ProjectName, ProjectGlobal.ListItemNotExistPagePage);

                Redirect(webRelativeUrl, noAccessCollection);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.HiddenSave = true;
            // With no ID, the page only expands the selection and re-posts to the first ID. A
            // later request reads the already expanded "items" directly, without resolving folders
            // again.
            if (string.IsNullOrEmpty(this.Request.QueryString["ID"]))
            {
                var itemIdsList = GetItemIdsList();
                // An empty selection goes to the summary page in empty-folder mode.
                if (itemIdsList.Count == 0)
                {
                    string errorUrl = string.Format(@"{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ResultSummaryPage.aspx?IsDlg=1&isEmptyFolder=true", SPContext.Current.Web.Url);
                    Response.Redirect(errorUrl);
                }

                NameValueCollection currentQueryCollection = HttpUtility.ParseQueryString(Request.QueryString.ToString());
                this.selectedItemIds.AddRange(itemIdsList);
                currentQueryCollection.Set("ID", itemIdsList[0]);
                Redirect(currentQueryCollection);
            }
            else
            {
                this.selectedItemIds.AddRange(this.Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                InitPropertyEditForm();
                InitPrevAndNextButton();
            }
        }

        /// <summary>
        /// Both "items" and "folders" must be present in the request. Folder contents are appended
        /// without de-duplication, so items "4|9" plus a folder holding 9 and 12 give 4, 9, 9, 12.
        /// </summary>
        private List<string> GetItemIdsList()
        {
            string[] itemIds = this.Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            string[] folderIds = this.Request["folders"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> itemsetIds = new List<string>(itemIds);
            if (folderIds.Length > 0)
            {
                List<int> folderIdList = Array.ConvertAll(folderIds, Convert.ToInt32).ToList();
                itemsetIds.AddRange(BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, folderIdList.ToArray()).Select(itemId => itemId.ToString()));
            }
            return itemsetIds;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetUI();
            // Posts the current selection back with OK, Prev or Next, where EditNextItem and
            // EditPrevItem read it again from "items".
            ClientScript.RegisterHiddenField("items", string.Join("|", this.selectedItemIds));
            ClientScript.RegisterHiddenField("folders", this.Request["folders"]);
            HidePreviewButton();
        }

        /// <summary>
        /// After a valid save with no status messages, the page moves to the next item. Otherwise
        /// the first message is shown and the page stays on the current item.
        /// </summary>
        protected void OKButton_Click(object sender, EventArgs e)
        {
            if (PropertyEditForm.Validate())
            {
                OperationStatus status = CreateStatus();
                EditItemAction action = GetAction();
                action.Execute(status);

                if (status.messages.Count == 0)
                {
                    EditNextItem();
                }
                else
                {
                    Message.Text = status.messages[0].Content;
                }
            }
        }

        protected void Prev_Click(object sender, EventArgs e)
        {
            EditPrevItem();
        }

        protected void Next_Click(object sender, EventArgs e)
        {
            EditNextItem();
        }

        protected override void RegisterScript()
        {        
            var batchClassify = false;
            if (this.Request.QueryString["BatchClassify"] != null && this.Request.QueryString["BatchClassify"] == "true")
            {
                batchClassify = true;
            }
            
            // The ID is JavaScript-string encoded, and the flag is written with bool.ToString, so
            // the script sees 'True' or 'False'.
            var variable = string.Format("var ListManagement_Classify_listId = '{0}'; var ListManagement_Classify_itemIds = '{1}'; var ListManagement_Classify_BatchEdit = '{2}';",
                SPContext.Current.List.ID.ToString(), HttpUtility.JavaScriptStringEncode(this.Request.QueryString["ID"]), batchClassify.ToString());
            this.Page.ClientScript.RegisterStartupScript(GetType(), ClientID
                + "ListManagement.Classify.PageComponent.Context", variable, true);
        }

        /// <summary>
        /// Ribbon Save, Previous and Skip reuse the same handlers as the page buttons.
        /// </summary>
        protected override void Save()
        {
            base.Save();
            OKButton_Click(this, new EventArgs());
        }

        protected override void Previous()
        {
            base.Previous();
            EditPrevItem();
        }

        protected override void Skip()
        {
            base.Skip();
            Next_Click(this, new EventArgs());
        }

        #endregion



        #region Method

        /// <summary>
        /// Finds the current ID in the posted list and re-posts with the following one.
        /// ContentTypeId is dropped so it does not carry over to the next item. With items
        /// "3|8|11", ID 8 moves to 11, while ID 11 closes the dialog. An ID that is not in the list
        /// gives index -1 and moves to the first item.
        /// </summary>
        protected void EditNextItem()
        {
            string[] itemIds = this.Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            NameValueCollection currentQueryCollection = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            int currentIndex = Array.IndexOf(itemIds, Request.QueryString["ID"]);
            if (!string.IsNullOrEmpty(currentQueryCollection["ContentTypeId"]))
            {
                currentQueryCollection.Remove("ContentTypeId");
            }
            if (currentIndex < itemIds.Length - 1)
            {
                currentQueryCollection["ID"] = itemIds[currentIndex + 1];
                Redirect(currentQueryCollection);
            }
            else
            {
                ClosePopup();
            }
        }

        /// <summary>
        /// At the first item, or when the ID is not in the list, nothing happens and the page
        /// re-renders the current item.
        /// </summary>
        protected void EditPrevItem()
        {
            string[] itemIds = this.Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            NameValueCollection currentQueryCollection = HttpUtility.ParseQueryString(Request.QueryString.ToString());

            int currentIndex = Array.IndexOf(itemIds, Request.QueryString["ID"]);
            if (!string.IsNullOrEmpty(currentQueryCollection["ContentTypeId"]))
            {
                currentQueryCollection.Remove("ContentTypeId");
            }
            if (currentIndex > 0)
            {
                currentQueryCollection["ID"] = itemIds[currentIndex - 1];
                Redirect(currentQueryCollection);
            }
        }


        /// <summary>
        /// Without edit rights the form switches to read-only display, save is disabled, and a
        /// yellow status bar message appears once SP.js has loaded.
        /// </summary>
        private void InitPropertyEditForm()
        {

            if (!SPContext.Current.ListItem.DoesUserHavePermissions(SPBasePermissions.EditListItems))
            {
                this.SaveButtonEnabled = false;
                OKButton.Enabled = false;
                PropertyEditForm.ControlMode = SPControlMode.Display;
                PropertyEditForm.TemplateName = "CustomGenericForm";

                string script = @" SP.SOD.executeOrDelayUntilScriptLoaded(function () {
       var strStatusID = SP.UI.Status.addStatus('', ""<img src='/_layouts/15/Images/error16by16.gif' align='absmiddle'> <font>" + Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.EditOneByOne_HaveNOPermission + @"</font>"", true);SP.UI.Status.setStatusPriColor(strStatusID, 'yellow');
    }, 'SP.js');";
                Page.ClientScript.RegisterClientScriptBlock(GetType(), this.GetType().Name, script, true);
            }
            else
            {
                PropertyEditForm.ControlMode = SPControlMode.Edit;
                PropertyEditForm.TemplateName = "SPB_LM_BathEdit_OneByOne_Template";
            }
        }

        /// <summary>
        /// On the last item the Next controls are disabled and the OK button becomes a plain Save.
        /// The counter shows the 1-based position, so index 2 of 5 IDs renders
        /// "&lt;b&gt;3&lt;/b&gt; of 5".
        /// </summary>
        private void InitPrevAndNextButton()
        {
            string[] idList = this.selectedItemIds.ToArray();
            int currentIndex = Array.IndexOf(idList, Request.QueryString["ID"]);
            if (currentIndex == idList.Length - 1)
            {
                ImageNext.Enabled = false;
                this.NextDisabled = true;
                this.HiddenSaveNext = true;
                this.HiddenSave = false;
                OKButton.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.Common_ButtonText_Save;
            }
            if (currentIndex == 0)
            {
                ImagePrev.Enabled = false;
                this.PreviousDisabled = true;
            }

            TotalCount.Text = string.Format("<b>{0}</b> of {1}", currentIndex + 1, idList.Length);
        }

        private void Redirect(NameValueCollection queryStringCollection)
        {
            Redirect(Request.Url.AbsolutePath, queryStringCollection);
        }

        /// <summary>
        /// Joins the web URL with the relative path and the query string, then writes an
        /// auto-submitting form that POSTs the selection and the posted folders to that URL.
        /// Response.End stops the rest of the page from running.
        /// </summary>
        private void Redirect(string webRelativeUrl, NameValueCollection queryStringCollection)
        {
            string targetUrl = SPContext.Current.Web.Url + "/" + webRelativeUrl;
            string query = "?" + queryStringCollection.ToString();
            targetUrl += query;
            Response.Write(string.Format("<form action='{0}' method='post'><input type='hidden' value='{1}' name='items' /><input type='hidden' value='{2}' name='folders'></form>", HttpUtility.HtmlAttributeEncode(targetUrl), HttpUtility.HtmlAttributeEncode(string.Join("|", this.selectedItemIds)), HttpUtility.HtmlAttributeEncode(Request.Form["folders"])));
            Response.Write("<script type='text/javascript'>document.forms[0].submit();</script>");
            Response.End();
        }

        /// <summary>
        /// Commits the dialog on the client, clears the lockSession cookie and ends the response;
        /// the browser then runs the script.
        /// </summary>
        private void ClosePopup()
        {
            Response.Clear();
            Response.Write(@"<script type='text/javascript'>window.frameElement.commitPopup();</script>");

            Response.Cookies["lockSession"].Value = "";
            Response.Flush();
            Response.End();
        }

        /// <summary>
        /// Builds a single EditItemAction for the current item, always allowing a content type
        /// change; unlike the batch page, no terms or check-in options are passed.
        /// </summary>
        private EditItemAction GetAction()
        {
            ContentTypeProperties contentTypeProperties = new ContentTypeProperties(PropertyEditForm.CurrentContentTypeID);
            Dictionary<string, string> mappingColumns = new Dictionary<string, string>();
            contentTypeProperties.FieldValues = PropertyEditForm.CollectFieldValues(ref mappingColumns);
            contentTypeProperties.MappingColumns = mappingColumns;
            EditItemAction action = new EditItemAction(this.Request, contentTypeProperties, SPContext.Current.List);
            action.ChangeContentType = true;
            
            return action;
        }
        private void SetUI()
        {
            // When the item has no title, the text ends with " - ".
            string title = string.Format("{0} - {1}", Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.EditOneByOne_Title, ItemTitle);

            this.labFormTitle.Text = title;

            this.labPageTitle.Text = title;
        }
        #endregion
    }
}
