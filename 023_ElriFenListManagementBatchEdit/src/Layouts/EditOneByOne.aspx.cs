/*
 * Lets a user edit a set of list items one at a time inside a dialog, moving forward and back
 * through an ordered list of item ids. On first entry the request carries no ID: the posted item
 * ids and the contents of the posted folders become one flat list. When the list requires
 * checkout, each document is checked out and any that fail are dropped; the page then re-posts
 * itself with the first ID. Later requests carry an ID, and the page sets up the property form,
 * the navigation buttons and the check-in options for that item. Every hop re-posts itself through
 * a self-submitting form, so the items and folders lists travel in the POST body and only the
 * current ID and flags travel in the query string.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ElriFen.ListManagement.BatchEdit.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Navigation;
using System.Web.Script.Serialization;
using ElriFen.ListManagement.BatchEdit.Action;
using ElriFen.ListManagement.Core.Status;
using System.IO;
using Microsoft.SharePoint.Taxonomy;
using ElriFen.ListManagement.BatchEdit.Resource;
using ElriFen.ListManagement.Core.Compatibility.DocumentViewer;
using ElriFen.ListManagement.Core.Utils;
using ElriFen.ListManagement.BatchEdit.Model;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    /// <summary>
    /// EditOneByOne
    /// </summary>
    public partial class EditOneByOne : RibbonPage
    {
        // preview
        List<string> fileExtensionNames = new List<string> { "pdf", "jpg", "jpeg", "gif", "png", "bmp" };

        /// <summary>
        /// Reads the item's LinkFilename value through that field's static name; SetUI puts it in
        /// both titles. Returns an empty string while the form has no item.
        /// </summary>
        protected string ItemTitle
        {
            get
            {
                if (PropertyEditForm.Item != null)
                {
                    return PropertyEditForm.Item[PropertyEditForm.Item.Fields[SPBuiltInFieldId.LinkFilename].StaticName].ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Probes SPContext.Current.ListItem and counts any exception as "does not exist". The
        /// value read is thrown away; only whether the access throws matters. Each use re-runs the
        /// probe.
        /// </summary>
        private bool CurrentItemExsit
        {
            get
            {
                bool exist = true;
                try
                {
                    var listItem = SPContext.Current.ListItem;
                }
                catch (Exception)
                {
                    exist = false;
                }
                return exist;
            }
        }
        /// <summary>
        /// The ordered ids the user walks through. Position in this list decides Prev/Next, and it
        /// is re-sent joined with '|' through a hidden field and through Redirect.
        /// </summary>
        protected List<string> selectedItemIds = new List<string>();

        /// <summary>
        /// Runs before any control work, so a missing item, or one the user may not edit, never
        /// reaches the edit form.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // url is edited by editors in browser and the item is deleted on the server.
            if (!CurrentItemExsit || (SPContext.Current.ListItem != null && !SPContext.Current.ListItem.DoesUserHavePermissions(SPBasePermissions.EditListItems)))
            {
                // Copies the query string into a writable collection, because Request.QueryString
                // is read-only. ID is moved to DeletedID so the target page knows which item
                // failed.
                NameValueCollection qs = HttpUtility.ParseQueryString(Request.QueryString.ToString());
                qs.Add("DeletedID", qs["ID"]);
                qs.Remove("ID");
                // If the item still exists, the redirect is due to permissions, so the access and
                // doc flags are set only in that case.
                if (CurrentItemExsit)
                {
                    qs.Set(ProjectGlobal.AccessQueryKey, "0");
                    qs.Set("doc", "1");
                }

                // Fills selectedItemIds so Redirect can post the full list along to the target
                // page.
                var itemids = GetItemIdsList();
                this.selectedItemIds.AddRange(itemids);

                // Path relative to the web; Redirect puts the web URL in front of it.
                string pagePath = string.Format(@"_layouts/15/{0}/{1}", ProjectGlobal.ProjectName, ProjectGlobal.ListItemNotExistPagePage);
                Redirect(pagePath, qs);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Default button state. InitPrevAndNextButton turns this around when the current item
            // is the last one.
            this.HiddenSave = true;
            // No ID means first entry. This branch only builds the list and re-posts; it never
            // renders the form.
            if (string.IsNullOrEmpty(Request.QueryString["ID"]))
            {
                // edit current folder only if no item id

                var itemids = GetItemIdsList();
                this.selectedItemIds.AddRange(itemids);

                // try check out here
                if (SPContext.Current.List.PropertiesXml.IndexOf("RequireCheckout=\"True\"")>0)
                {
                            // SharePoint refuses writes on a request that has no validated form
                            // digest unless AllowUnsafeUpdates is on. It is switched off again
                            // after the loop.
                            SPContext.Current.Web.AllowUnsafeUpdates = true;
                            foreach (string itemId in itemids)
                            {
                                SPListItem item = GetListItemById(Convert.ToInt32(itemId));

                                // With CatchAccessDeniedException off, an access-denied failure is
                                // thrown into the catch below instead of sending the user to
                                // SharePoint's access-denied page. The finally block restores the
                                // earlier setting for each item.
                                bool oldCatchAccessDeniedException = SPSecurity.CatchAccessDeniedException;
                                SPSecurity.CatchAccessDeniedException = false;
                                try
                                {
                                    // Only files nobody has checked out are touched. A null item,
                                    // meaning the id could not be loaded, is passed over silently.
                                    if (item != null && item.File.CheckedOutByUser == null)
                                    {
                                        // When the file's checkout type is Offline, the overload
                                        // with checkOutToLocal set to true is used; otherwise a
                                        // plain checkout.
                                        if (item.File.CheckOutType == SPFile.SPCheckOutType.Offline)
                                            item.File.CheckOut(true, null);
                                        else
                                            item.File.CheckOut();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An item that could not be checked out is removed from the
                                    // walk and logged, so it is skipped rather than opened in an
                                    // uneditable state.
                                    this.selectedItemIds.Remove(itemId);

                                    CreateStatus().Log(MessageCategory.Error, item.ID, item.Name, ex.Message);

                                }
                                finally
                                {
                                    SPSecurity.CatchAccessDeniedException = oldCatchAccessDeniedException;
                                }
                            }
                            SPContext.Current.Web.AllowUnsafeUpdates = false;
                }

                //reset itemids
                itemids.Clear();
                // Rebuilds the list from selectedItemIds so checkout failures drop out. Example:
                // items 3|5|7 where 5 fails gives 3,7, and the first page opens with ID=3.
                itemids.AddRange(this.selectedItemIds);
                if (itemids.Count==0)
                {
                    // redirect to result page.
                    string redirectPage = string.Format(@"{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ResultSummaryPage.aspx?IsDlg=1&isEmptyFolder=true", SPContext.Current.Web.Url);
                    // Response.Redirect ends the response by default, so indexing itemids[0] below
                    // is never reached with an empty list.
                    Response.Redirect(redirectPage);
                }

                // redirect to first page
                NameValueCollection queryStringCollection = HttpUtility.ParseQueryString(Request.QueryString.ToString());
                // Only ID goes into the query string; Redirect sends the full item list as a
                // posted field.
                queryStringCollection.Set("ID", itemids[0]);
                Redirect(queryStringCollection);
            }
            else
            {
                // Request[] looks in the query string, then the form, then cookies. On these
                // requests "items" comes from the posted hidden field.
                string[] itemIds = Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                this.selectedItemIds.AddRange(itemIds);
                // Order matters: the form mode is set first, then navigation uses selectedItemIds,
                // then check-in reads the current item's file.
                InitPropertyEditForm();
                InitPrevAndNextButton();
                InitCheckInOption();
            }
            // The routing warning appears only for document libraries on farms that are not
            // SharePoint Foundation.
            if (SPContext.Current.List.BaseTemplate == SPListTemplateType.DocumentLibrary && !ServerUtility.IsSharePointFoundation(SPContext.Current.Site.WebApplication.Farm))
            {
                ProjectGlobal.AddRoutingWarningOnPage(SPContext.Current.List, this);
            }
        }

        /// <summary>
        /// Get item ids list to edit
        /// </summary>
        /// <returns></returns>
        private List<string> GetItemIdsList()
        {

            // primary edit item ids
            string[] itemIds = Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // folder ids need be edited
            string[] folderIds = Request["folders"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            // Items picked directly come first, in posted order, followed by items found inside
            // the posted folders. An item picked both ways appears twice.
            List<string> itemids = new List<string>(itemIds);

            // if has some folders, need to get all items in those folders
            if (folderIds.Length != 0)
            {
                // Folder ids go through Convert.ToInt32, so a value that is not numeric throws a
                // FormatException here.
                var folderIdList = Array.ConvertAll(folderIds, Convert.ToInt32).ToList();

                itemids.AddRange(BatchCheckinUtility.GetItemIdsInFolder(SPContext.Current.List, folderIdList.ToArray()).Select(itemId => itemId.ToString()));
            }

            return itemids;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            SetUI();

            // Writes both lists back as hidden fields, so postbacks from OK, Prev and Next read
            // the same list through Request["items"].
            this.Page.ClientScript.RegisterHiddenField("items", string.Join("|", selectedItemIds));
            this.Page.ClientScript.RegisterHiddenField("folders", Request["folders"]);

            // preview
            string canPreviewScript = "; var ListManagement_Classify_PageComponent_canPreview = {0};";
            string currentItemIdScript = "ListManagement_Classify_itemId = '{0}';";
            StringBuilder sb = new StringBuilder();

            // The preview script is emitted only when the page is neither in BatchClassify nor in
            // ClassifyAll mode.
            if (!(Request.QueryString["BatchClassify"] == "true") && Request.QueryString["ClassifyAll"] != "true")
            {
                if (Request.QueryString["ID"] != null)
                {
                    int itemId = Convert.ToInt32(Request.QueryString["ID"]);
                    var listItem = GetListItemById(itemId);
                    // The viewer script include is registered at most once per page, under the key
                    // "dvapi".
                    bool documentViewerExists = DocumentViewerApi.Instance.Existed;
                    bool isPDF = false;
                    bool filePreview = false;

                    if (listItem != null)
                    {

                        if (documentViewerExists)
                        {
                            string registerKey = "dvapi";
                            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(registerKey))
                            {
                                this.Page.ClientScript.RegisterClientScriptInclude(registerKey, string.Format(@"{0}/{1}", this.Web.Url, DocumentViewerApi.Instance.ScriptUrl));                              
                            }
                        }

                        // Takes the text after the last dot, lowercased. "Report.PDF" gives "pdf",
                        // which turns on both preview and isPDF. A name with no dot gives index
                        // -1, so the whole name is used.
                        var index = listItem.File.Name.LastIndexOf('.');
                        var extensionName = listItem.File.Name.Substring(index + 1).ToLower();
                        if (fileExtensionNames.Contains(extensionName))
                        {
                            filePreview = true;
                            isPDF = (extensionName == "pdf");
                        }
                        // The .NET booleans are lowercased so the emitted text is valid JavaScript
                        // true/false.
                        sb.AppendFormat(canPreviewScript, filePreview.ToString().ToLower());
                        sb.AppendFormat("ListManagement_Classify_Pdf = {0};", isPDF.ToString().ToLower());
                        sb.AppendFormat(currentItemIdScript, itemId);
                        sb.AppendFormat("var ListManagement_Classfiy_isDocumentViewerExists = {0};", documentViewerExists.ToString().ToLower());

                        Page.ClientScript.RegisterStartupScript(this.GetType(), this.ClientID + "Preview", sb.ToString(), true);
                    }

                }
            }
        }

        /// <summary>
        /// Saves the current item and moves on only when validation passes and the action reports
        /// no messages. Otherwise the first message is shown and the same item stays open.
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

        /// <summary>
        /// Passes the list id in braced GUID format ("B") and the JavaScript-encoded current ID to
        /// the client page component.
        /// </summary>
        protected override void RegisterScript()
        {
            bool batchClassify = false;
            if (Request.QueryString["BatchClassify"] != null && Request.QueryString["BatchClassify"] == "true")
            {
                batchClassify = true;
            }

            string script = string.Format("var ListManagement_Classify_listId = '{0}'; var ListManagement_Classify_itemIds = '{1}'; var ListManagement_Classify_BatchEdit = '{2}';", SPContext.Current.List.ID.ToString("B"), HttpUtility.JavaScriptStringEncode(Request.QueryString["ID"]), batchClassify.ToString());

            Page.ClientScript.RegisterStartupScript(this.GetType(), this.ClientID + "ListManagement.Classify.PageComponent.Context", script, true);
        }

        /// <summary>
        /// The ribbon Save, Previous and Skip commands route into the same handlers as the page
        /// buttons.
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

        /// <summary>
        /// Advances to the next id in the posted list. The check-in checkbox state is carried in
        /// the query string so the next item starts with the same choice.
        /// </summary>
        protected void EditNextItem()
        {
            bool isChecked = CheckIn.Checked;
            string[] items = Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            NameValueCollection queryStringCollection = HttpUtility.ParseQueryString(Request.QueryString.ToString());

            // isChecked is written only while the checkbox is usable; InitCheckInOption reads it
            // back on the next non-postback load.
            if (CheckIn.Enabled)
            {
                if (!queryStringCollection.AllKeys.Contains("isChecked"))
                {
                    queryStringCollection.Add("isChecked", isChecked.ToString());
                }
                else
                {
                    queryStringCollection["isChecked"] = isChecked.ToString();
                }
            }

            // If the current ID is not in the list, IndexOf gives -1, so "next" goes to items[0].
            // Example: items [4,9,12] with ID=9 gives index 1, and the next ID is 12.
            int currentItemIndex = Array.IndexOf(items, Request.QueryString["ID"]);
            // Drops ContentTypeId so the next item opens with its own content type instead of the
            // one picked for this item.
            if (!string.IsNullOrEmpty(queryStringCollection["ContentTypeId"])) { queryStringCollection.Remove("ContentTypeId"); }
            if (currentItemIndex < items.Length - 1)
            {
                queryStringCollection["ID"] = items[++currentItemIndex];
                Redirect(queryStringCollection);
            }
            else
            {
                // Past the last item, the dialog is committed and closed instead of redirecting.
                ClosePopup();
            }
        }

        /// <summary>
        /// Mirrors EditNextItem going backwards. On the first item nothing happens and the page
        /// simply renders again.
        /// </summary>
        protected void EditPrevItem()
        {
            bool isChecked = CheckIn.Checked;
            string[] items = Request["items"].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            NameValueCollection queryStringCollection = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            if (CheckIn.Enabled)
            {
                if (!queryStringCollection.AllKeys.Contains("isChecked"))
                {
                    queryStringCollection.Add("isChecked", isChecked.ToString());
                }
                else
                {
                    queryStringCollection["isChecked"] = isChecked.ToString();
                }
            }

            int currentItemIndex = Array.IndexOf(items, Request.QueryString["ID"]);
            if (!string.IsNullOrEmpty(queryStringCollection["ContentTypeId"])) { queryStringCollection.Remove("ContentTypeId"); }
            if (currentItemIndex > 0)
            {
                queryStringCollection["ID"] = items[--currentItemIndex];
                Redirect(queryStringCollection);
            }
        }

        private void InitCheckInOption()
        {
            // Check-in options only apply to items that have a file, such as library documents.
            if (SPContext.Current.ListItem.File != null)
            {
                if (SPContext.Current.ListItem.File.CheckedOutByUser != null)
                {
                    // Without both versioning and minor versions there is no minor/major choice,
                    // so the version section is hidden.
                    if (!SPContext.Current.List.EnableVersioning || !SPContext.Current.List.EnableMinorVersions)
                    {
                        this.VersionSection.Visible = false;
                    }
                    // Check-in is allowed when the current user holds the checkout or may cancel
                    // another user's checkout.
                    if (SPContext.Current.Web.CurrentUser.LoginName !=
                        SPContext.Current.ListItem.File.CheckedOutByUser.LoginName &&
                        !SPContext.Current.ListItem.DoesUserHavePermissions(SPBasePermissions.CancelCheckout))
                    {
                        this.CheckIn.Enabled = false;
                    }
                    else
                    {
                        this.CheckIn.Enabled = true;
                    }
                }
                else
                {
                    this.CheckIn.Enabled = false;
                }

                if (SPContext.Current.ListItem.File.CheckedOutByUser != null)
                {
                    CheckInErrorMessage.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_CheckInErrorOutByOther + " " +
                                               SPContext.Current.ListItem.File.CheckedOutByUser.LoginName + ".";
                }
                else
                {
                    CheckInErrorMessage.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_CheckInStatus;
                }

                InitVersionText();
            }
            if (CheckIn.Enabled)
            {
                // The checkbox comes back checked from isChecked on first load or from the posted
                // state. The startup script expands the client-side check-in panel to match.
                if ((string.Equals(Request.QueryString["isChecked"], "true", StringComparison.InvariantCultureIgnoreCase) && !Page.IsPostBack) || CheckIn.Checked)
                {
                    this.CheckIn.Checked = true;
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "ClickCheckInBox", "<script>ShowCheckInOption(document.getElementById('" + this.CheckIn.ClientID + "'))</script>");
                }

                // When the list setting CheckInShow is off, the detail sections are hidden but the
                // checkbox stays usable. When it is on, a first visit with no isChecked defaults
                // to checked.
                if (!CustomListUtility.GetMetadataListSetting(SPContext.Current.List, "CheckInShow"))
                {
                    this.VersionSection.Attributes.Add("style", "display:none;");
                    this.SwitchRadioSection.Attributes.Add("style", "display:none;");
                    this.CheckInCommentSection.Attributes.Add("style", "display:none;");
                }
                else if (!Page.IsPostBack && Request.QueryString["isChecked"] == null)
                {
                    this.CheckIn.Checked = true;
                }
            }
            else
            {
                this.VersionSection.Attributes.Add("style", "display:none;");
                this.SwitchRadioSection.Attributes.Add("style", "display:none;");
                this.CheckInCommentSection.Attributes.Add("style", "display:none;");
            }
        }

        /// <summary>
        /// Builds the radio labels from the file's current version. Example: version 2.3 gives
        /// minor "2.3", major "3.0" and overwrite "2.2". With minor 0, for example 2.0, the minor
        /// label is "2.1".
        /// </summary>
        private void InitVersionText()
        {
            string minorVersion = "";
            string majorVersion = "";
            string overWriteMinorVersion = "";
            if (this.CheckIn.Enabled)
            {
                SPFile file = SPContext.Current.ListItem.File;
                majorVersion = SPHttpUtility.NoEncode((file.MajorVersion + 1) + ".0") + " " + Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_MajorVersion;

                if (file.MinorVersion != 0)
                {
                    minorVersion = SPHttpUtility.NoEncode(file.MajorVersion + "." +
                                                              file.MinorVersion) + " " + Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_MinorVersion;
                }
                else
                {
                    minorVersion = SPHttpUtility.NoEncode(file.MajorVersion + ".1") + " " + Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_MinorVersion;
                }
                overWriteMinorVersion = SPHttpUtility.NoEncode(file.MajorVersion + "." + (file.MinorVersion - 1)) + " " + Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_OverwriteMinor;

                if (!SPContext.Current.List.EnableMinorVersions)
                {
                    this.VersionSection.Visible = false;
                }

                bool canDelete = true;

                // The value of the file property vti_candeleteversion decides whether overwriting
                // a minor version is offered. A missing value or "false" disables it.
                object vti_candeleteversion = file == null ? null : file.Properties["vti_candeleteversion"];

                if (vti_candeleteversion == null || (string)vti_candeleteversion == "false")
                {
                    canDelete = false;
                }

                // The overwrite entry (value "2") is offered only when versions can be deleted,
                // the minor number is above 1, and under moderation the item is not already
                // approved. The count checks keep exactly one third entry however often this runs.
                if (canDelete && (file == null || file.MinorVersion > 1) && (!this.Moderate || file == null || file.Item == null || file.Item.ModerationInformation.Status != SPModerationStatusType.Approved))
                {
                    if (CheckInTypeRadioButtonList.Items.Count == 2)
                    {
                        CheckInTypeRadioButtonList.Items.Add(new ListItem(overWriteMinorVersion, "2"));
                    }
                }
                else
                {
                    if (CheckInTypeRadioButtonList.Items.Count == 3)
                    {
                        CheckInTypeRadioButtonList.Items.RemoveAt(2);
                    }
                }
                // Falls back to the bare resource labels when a computed label is empty.
                CheckInTypeRadioButtonList.Items[0].Text = minorVersion == "" ? Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_MinorVersion : minorVersion;
                CheckInTypeRadioButtonList.Items[1].Text = majorVersion == "" ? Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_MajorVersion : majorVersion;
                // The minor and overwrite choices enable the keep-checked-out switch on the
                // client, and major disables it. This matches GetAction, which never keeps a major
                // check-in checked out.
                CheckInTypeRadioButtonList.Items[0].Attributes.Add("onclick", "enableCheckOutSwitchRadioButtonList()");
                CheckInTypeRadioButtonList.Items[1].Attributes.Add("onclick", "diableCheckOutSwitchRadioButtonList()");
                if (CheckInTypeRadioButtonList.Items.Count == 3)
                {
                    CheckInTypeRadioButtonList.Items[2].Text = overWriteMinorVersion == "" ? Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.BatchEdit_VersionSection_OverwriteMinor : overWriteMinorVersion;
                    CheckInTypeRadioButtonList.Items[2].Attributes.Add("onclick", "enableCheckOutSwitchRadioButtonList()");
                }
            }
        }

        /// <summary>
        /// Content approval is treated as off when there is no list in context.
        /// </summary>
        private bool Moderate
        {
            get
            {
                if (SPContext.Current.List == null)
                {
                    return false;
                }
                return SPContext.Current.List.EnableModeration;
            }
        }

        /// <summary>
        /// A user without EditListItems gets a read-only display form with all check-in controls
        /// hidden, saving disabled, and a yellow status-bar notice added once SP.js has loaded.
        /// </summary>
        private void InitPropertyEditForm()
        {
            if (!SPContext.Current.ListItem.DoesUserHavePermissions(SPBasePermissions.EditListItems))
            {
                this.CheckInSection.Visible = false;
                this.VersionSection.Visible = false;
                this.SwitchRadioSection.Visible = false;
                this.CheckInCommentSection.Visible = false;
                this.CheckInErrorSection.Visible = false;
               
                this.SaveButtonEnabled = false;
                
                this.OKButton.Enabled = false;
                this.CancelButton.Visible = true;
                this.PropertyEditForm.ControlMode = SPControlMode.Display;
                this.PropertyEditForm.TemplateName = "CustomGenericForm";
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), this.GetType().Name, " SP.SOD.executeOrDelayUntilScriptLoaded(function () {\r\n       var strStatusID = SP.UI.Status.addStatus('', \"<img src='/_layouts/15/Images/error16by16.gif' align='absmiddle'> <font>" + Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.EditOneByOne_HaveNOPermission + "</font>\", true);SP.UI.Status.setStatusPriColor(strStatusID, 'yellow');\r\n    }, 'SP.js');", true);
                return;
            }

            this.PropertyEditForm.ControlMode = SPControlMode.Edit;
            // Users who may edit get the edit template for this page.
            this.PropertyEditForm.TemplateName = "PRIBENIX_LM_BathEdit_OneByOne_Template";
        }

        /// <summary>
        /// Places the current ID in the list to set the Prev/Next buttons and the counter. Example:
        /// items [4,9,12] with ID=12 gives index 2, shows "3 of 3", disables Next and turns OK into
        /// Save.
        /// </summary>
        private void InitPrevAndNextButton()
        {
            string[] items = this.selectedItemIds.ToArray();
            int currentItemIndex = Array.IndexOf(items, Request.QueryString["ID"]);
            // On the last item there is no next, so the button flags are switched and OK is
            // relabelled Save.
            if (currentItemIndex == items.Length - 1)
            {
                ImageNext.Enabled = false;
                NextDisabled = true;
                HiddenSaveNext = true;
                HiddenSave = false;
                this.OKButton.Text = Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.Common_ButtonText_Save;
            }
            if (currentItemIndex == 0)
            {
                ImagePrev.Enabled = false;
                PreviousDisabled = true;
            }
            this.TotalCount.Text = string.Format("<b>{0}</b> {1} {2}", currentItemIndex + 1, Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.of, items.Length);
        }

        /// <summary>
        /// Re-posts to the same page with a new query string.
        /// </summary>
        private void Redirect(NameValueCollection queryStringCollection)
        {
            Redirect(Request.Url.AbsolutePath, queryStringCollection);
        }

        /// <summary>
        /// Sends a small self-submitting form instead of an HTTP redirect, so the items and folders
        /// lists go in the POST body and the URL carries only the query string. Response.End stops
        /// all further page processing.
        /// </summary>
        private void Redirect(string webRelativeUrl, NameValueCollection queryStringCollection)
        {
            string url = SPContext.Current.Web.Url + "/" + webRelativeUrl;
            string qs = "?" + queryStringCollection.ToString();

            url = url + qs;

            Response.Write(string.Format("<form action='{0}' method='post'><input type='hidden' value='{1}' name='items' /><input type='hidden' value='{2}' name='folders'></form>", HttpUtility.HtmlAttributeEncode(url), HttpUtility.HtmlAttributeEncode(string.Join("|", selectedItemIds)), HttpUtility.HtmlAttributeEncode(Request.Form["folders"])));
            Response.Write(string.Format("<script type='text/javascript'>document.forms[0].submit();</script>", url));
            Response.End();
        }

        /// <summary>
        /// Clears any buffered page output so only the script is sent, which commits and closes the
        /// hosting dialog frame, and empties the lockSession cookie.
        /// </summary>
        private void ClosePopup()
        {
            Response.Clear();
            Response.Write("<script type='text/javascript'>window.frameElement.commitPopup();</script>");
            Response.Cookies["lockSession"].Value = "";
            Response.Flush();
            Response.End();

        }

        /// <summary>
        /// Collects the form's field values and mapping columns for its current content type. It
        /// then returns a plain edit action or, when check-in is ticked, an edit-and-check-in
        /// action.
        /// </summary>
        private EditItemAction GetAction()
        {
            EditItemAction action = null;
            ContentTypeProperties ctp = new ContentTypeProperties(this.PropertyEditForm.CurrentContentTypeID);
            Dictionary<string, string> fieldToMappingColumns = new Dictionary<string, string>();
            ctp.FieldValues = this.PropertyEditForm.CollectFieldValues(ref fieldToMappingColumns);
            ctp.MappingColumns = fieldToMappingColumns;

            if (CheckIn.Checked)
            {
                CheckInArgs checkInArgs = new CheckInArgs();
                checkInArgs.Comment = this.CheckInComment.Text;
                // Enum.Parse accepts the numeric radio value, so each option selects the
                // SPCheckinType member with that number.
                checkInArgs.CheckInType =
                    (SPCheckinType)Enum.Parse(typeof(SPCheckinType), this.CheckInTypeRadioButtonList.SelectedValue);
                // The file stays checked out only for a non-major check-in with the first
                // keep-checked-out option selected.
                checkInArgs.RetainCheckedout = checkInArgs.CheckInType != SPCheckinType.MajorCheckIn && this.CheckOutSwitchRadioButtonList.SelectedIndex == 0;
                action = new EditItemAndCheckInAction(this.Request, ctp, SPContext.Current.List, checkInArgs);
            }
            else
            {
                action = new EditItemAction(this.Request, ctp, SPContext.Current.List);
            }

            // Set on both action kinds so a content type picked in the form is applied to the
            // item.
            action.ChangeContentType = true;
            return action;
        }

        /// <summary>
        /// The dialog title and the page title share one text: the resource title plus the item's
        /// file name.
        /// </summary>
        private void SetUI()
        {
            var labTitle = string.Format("{0} - {1}", Resource.SPB_ElriFen_ListManagement_BatchEdit_Core.EditOneByOne_Title, this.ItemTitle);
            this.labFormTitle.Text = labTitle;
            this.labPageTitle.Text = labTitle;

        }


        /// <summary>
        /// Any failure to load the item returns null instead of throwing, so callers must check for
        /// null.
        /// </summary>
        private SPListItem GetListItemById(int itemId)
        {
            SPListItem listItem = null;
            try
            {
                listItem = SPContext.Current.List.GetItemById(itemId);
            }
            catch
            {
            }
            return listItem;
        }
    }
}
