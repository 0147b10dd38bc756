/*
 * Backs a dialog page where the user picks documents and folders to batch-edit and chooses whether
 * to edit them together or one by one. Page_Load fills the Items property with one of two sets:
 * the whole current folder, or only what the current user has modified since the upload time in
 * the query string. The icon, row-class and size helpers are protected so they can be called per
 * item when Items is rendered. Both loaders order the list so that each folder is followed by its
 * own files, with loose items last. ButtonNext_Click forwards the posted selection, along with the
 * rest of the query string, to the chosen edit page.
 */
namespace ElriFen.ListManagement.BatchEdit.Layouts.ElriFen.ListManagement.BatchEdit
{
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebControls;
    using static Resource.SPB_ElriFen_ListManagement_BatchEdit_Core;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    public class SelectDocumentPage : LayoutsPageBase
    {
        private static readonly string FolderIcon = "/_layouts/15/images/folder.gif";

        protected string confirmText;
        protected string checkOutConfirmMessage;
        protected string notSelectDocument;
        protected ScriptLink ScriptLink2;
        protected HtmlGenericControl ChooseEditType;
        protected RadioButtonList EditType;
        protected Button ButtonNext;
        protected Button ButtonCancel;
        protected EncodedLiteral SelectDocumentTitle;

        protected void Page_Load(object sender, EventArgs e)
        {
            bool uploadFinished = false;

            // Any non-empty ClassifyBatchEdit value switches to listing the whole current folder
            // and hides the edit-type choice. The value "true" also presets the choice to "1",
            // which leads to BatchEdit.aspx since only "2" selects EditOneByOne.
            if (!string.IsNullOrEmpty(Request.QueryString["ClassifyBatchEdit"]))
            {
                uploadFinished = true;
                ChooseEditType.Visible = false;

                if (Request.QueryString["ClassifyBatchEdit"] == "true")
                {
                    EditType.SelectedValue = "1";
                }
            }

            SelectDocumentTitle.Text = SelectDocumentPage_Title;
            Title = SelectDocumentPage_Title;
            confirmText = SelectDocumentPage_ConfirmText;
            checkOutConfirmMessage = SelectDocumentPage_CheckOutConfirmMessage;
            notSelectDocument = SelectDocumentPage_NotSelectDocument;
            RightsCheckMode = RightsCheckModes.OnPreInit;

            if (uploadFinished)
            {
                ButtonCancel.OnClientClick = "window.frameElement.cancelPopUp('cancel');return false;";
                // The folder comes from the context's RootFolderUrl, so the list covers the folder
                // being viewed and everything below it.
                this.Items = GetAllItemsInCurrentView(SPContext.Current.List, SPContext.Current.Web.GetFolder(SPContext.Current.RootFolderUrl));

                if (Items.Count == 0)
                {
                    // With nothing to list, the dialog is sent to the result summary page with
                    // isEmptyFolder=true; Response.Redirect ends the response, so the startup
                    // script below is not reached.
                    string url = string.Format("{0}/_layouts/15/ElriFen.ListManagement.BatchEdit/ResultSummaryPage.aspx?IsDlg=1&isEmptyFolder=true", SPContext.Current.Web.Url);
                    Response.Redirect(url);
                }
            }
            else
            {
                this.Items = GetUploadedItems(SPContext.Current.List, SPContext.Current.List.RootFolder);

                if (this.Items.Count == 0)
                {
                    // No item matched the upload query, so the dialog is committed and closed
                    // without showing a list; ClosePopup ends the response.
                    ClosePopup();
                    return;
                }
            }

            // Sets selelctDocumentStatus on the parent window to 'cancel' each time the selection
            // list is rendered.
            ClientScript.RegisterStartupScript(GetType(), ClientID, "window.parent.selelctDocumentStatus='cancel';", true);
        }

        /// <summary>
        /// Lists every item under folder, files and subfolders at all depths, so that each folder
        /// is directly followed by the files whose parent is that folder, with all remaining items
        /// appended after. For example, folder A holding a.docx, plus a file r.docx beside A, gives
        /// A, a.docx, r.docx. A folder with no items yields an empty list without running the
        /// query.
        /// </summary>
        private IList<SPListItem> GetAllItemsInCurrentView(SPList sourceList, SPFolder folder)
        {
            SPQuery query = new SPQuery();
            query.Folder = folder;

            query.ViewXml = string.Format(@"
                <View Scope='RecursiveAll'>
                  <Query>
                  </Query>
                </View>                  
                ");

            IList<SPListItem> itemList = new List<SPListItem>();

            if (folder.ItemCount > 0)
            {
                IList<SPListItem> items = sourceList.GetItems(query).Cast<SPListItem>().ToList();

                foreach (var item in items.Where(item => item.Folder != null).ToList())
                {
                    itemList.Add(item);

                    // Removing the folder and its files from items keeps the final Union from
                    // appending them a second time; Union also drops any duplicates.
                    items.Remove(item);

                    // Add its files.
                    List<SPListItem> subFiles = items.Where(i => i.File != null && i.File.ParentFolder.UniqueId == item.Folder.UniqueId).ToList();

                    itemList = itemList.Union(subFiles).ToList();

                    foreach (var subItem in subFiles)
                    {
                        items.Remove(subItem);
                    }
                }

                itemList = itemList.Union(items).ToList();
            }

            return itemList;
        }

        protected IList<SPListItem> Items { get; set; }

        #region ItemSource

        /// <summary>
        /// Returns true only when every file in folder and in all its subfolders, at any depth, is
        /// checked out. A subfolder named Forms is not examined, and a folder with no files counts
        /// as checked out. The walk stops at the first file that has no checkout.
        /// </summary>
        protected bool isFolderFilsCheckedOut(SPFolder folder)
        {
            bool checkout = true;

            foreach (SPFile file in folder.Files)
            {
                if (file.CheckOutType == SPFile.SPCheckOutType.None)
                {
                    checkout = false;
                    break;
                }
            }

            if (checkout)
            {
                foreach (SPFolder subfolder in folder.SubFolders)
                {
                    if (subfolder.Name != "Forms")
                    {
                        checkout = isFolderFilsCheckedOut(subfolder);

                        if (!checkout)
                        {
                            break;
                        }
                    }
                }
            }

            return checkout;
        }

        protected string GetIconUrl(SPListItem item)
        {
            if (item.Folder != null)
            {
                return FolderIcon;
            }
            else
            {
                // For a file, IconUrl is appended as a name under the layouts images folder;
                // folders always get the fixed folder icon.
                return "/_layouts/15/images/" + item.File.IconUrl;
            }
        }

        /// <summary>
        /// Returns a class that hides the row and tags it with the list item ID of its parent
        /// folder, but only when that parent folder is itself in Items; other entries get an empty
        /// string. For example, a file in a listed folder with ID 7 gets "ui-helper-hidden
        /// child-of-7".
        /// </summary>
        protected string GetClassName(SPListItem item)
        {
            string styleClass = string.Empty;

            if (item.File != null && Items.FirstOrDefault(i => i.Folder != null && i.Folder.UniqueId == item.File.ParentFolder.UniqueId) != null)
            {
                styleClass = "ui-helper-hidden child-of-" + item.File.ParentFolder.Item.ID;
            }
            else if (item.Folder != null && Items.FirstOrDefault(i => i.Folder != null && i.Folder.UniqueId == item.Folder.ParentFolder.UniqueId) != null)
            {
                styleClass = "ui-helper-hidden child-of-" + item.Folder.ParentFolder.Item.ID;
            }

            return styleClass;
        }

        protected string GetFileSize(SPListItem item)
        {
            string fileSizeString = string.Empty;

            if (item.File != null)
            {
                // Sizes under 1024 KB are shown in KB, under 1024 MB in MB, and larger ones in GB,
                // all with two decimals. For example, 5,242,880 bytes is 5120 KB, which is not
                // under 1024, so it shows as 5.00 MB. Folders yield an empty string.
                decimal fileSize = item.File.Length;

                string unitText = "KB";
                if (fileSize / (1024) < 1024)
                {
                    fileSize = fileSize / 1024;
                }
                else if (fileSize / 1048576 < 1024)
                {
                    fileSize = fileSize / 1048576;
                    unitText = "MB";
                }
                else
                {
                    fileSize = fileSize / 1073741824;
                    unitText = "GB";
                }

                fileSizeString = string.Format("{0} {1}", fileSize.ToString("0.00"), unitText);
            }

            return fileSizeString;
        }

        /// <summary>
        /// Adds up the byte length of all files in folder and in every subfolder recursively;
        /// unlike the checkout test, it does not skip Forms.
        /// </summary>
        protected decimal returnFolderSize(SPFolder folder)
        {
            decimal total = 0;
            foreach (SPFile file in folder.Files)
            {
                total += file.Length;
            }
            foreach (SPFolder subfolder in folder.SubFolders)
            {
                total += returnFolderSize(subfolder);
            }
            return total;
        }

        #endregion

        #region Event Handler

        protected void ButtonNext_Click(object sender, EventArgs e)
        {
            // Redirect trims the leading space and slash before the path is joined to the web URL.
            string url = " /_layouts/15/ElriFen.ListManagement.BatchEdit/BatchEdit.aspx";

            if (EditType.SelectedValue == "2")
            {
                url = " /_layouts/15/ElriFen.ListManagement.BatchEdit/EditOneByOne.aspx";
            }

            // The current query string is copied so all its parameters pass through to the edit
            // page. The items parameter is replaced with the client-posted SelectedItems value,
            // and folders is cleared.
            NameValueCollection queryStringCollection = System.Web.HttpUtility.ParseQueryString(Request.QueryString.ToString());
            queryStringCollection.Set("items", Request.Form["SelectedItems"]);
            queryStringCollection.Set("folders", string.Empty);
            this.Redirect(queryStringCollection, url);
        }
        #endregion

        #region private method

        /// <summary>
        /// Get uploaded items.
        /// </summary>
        /// <param name="sourceList">The source list.</param>
        /// <param name="folder">The folder.</param>
        /// <returns></returns>
        private IList<SPListItem> GetUploadedItems(SPList sourceList, SPFolder folder)
        {
            // uploadTime must be present and parseable, since DateTime.Parse throws otherwise; it
            // is then turned into the ISO 8601 form used in the CAML DateTime comparison.
            string time = SPUtility.CreateISO8601DateTimeFromSystemDateTime(DateTime.Parse(Request.QueryString["uploadTime"]));

            SPQuery query = new SPQuery();
            query.Folder = folder;

            // Matches items at any depth whose author is the current user, compared by lookup ID,
            // and whose Modified time, including the time of day, is later than the upload time.
            query.ViewXml = string.Format(@"
                <View Scope='RecursiveAll'>
                  <Query>
<Where><And><Eq><FieldRef Name='Author' LookupId='True'/><Value Type='Integer'>{0}</Value></Eq><Gt><FieldRef Name='Modified' /><Value  Type='DateTime' IncludeTimeValue='true'>{1}</Value></Gt></And></Where>
                  </Query>
                </View>                  
                ", SPContext.Current.Web.CurrentUser.ID, time);

            IList<SPListItem> itemList = new List<SPListItem>();
            IList<SPListItem> items = sourceList.GetItems(query).Cast<SPListItem>().ToList();

            // Folders are collected into their own list first because items is changed inside the
            // loop.
            List<SPListItem> folderItems = items.Where(item => item.Folder != null).ToList();

            foreach (var item in folderItems)
            {
                itemList.Add(item);

                items.Remove(item);

                // Add its files.
                List<SPListItem> subFiles = items.Where(itm => itm.File != null && itm.File.ParentFolder.UniqueId == item.Folder.UniqueId).ToList();

                itemList = itemList.Union(subFiles).ToList();

                foreach (var subItem in subFiles)
                {
                    items.Remove(subItem);
                }
            }

            // Merger not folder items.
            itemList = itemList.Union(items).ToList();

            return itemList;
        }

        /// <summary>
        /// Redirect.
        /// </summary>
        /// <param name="queryStringCollection">The query string collection.</param>
        /// <param name="url">The URL.</param>
        private void Redirect(NameValueCollection queryStringCollection, string url)
        {
            // For example, " /_layouts/15/x.aspx" becomes the web URL, one slash, then
            // "_layouts/15/x.aspx", followed by "?" and the serialized query.
            string resultUrl = SPContext.Current.Web.Url + "/" + url.TrimStart(' ', '/');
            string SearchQuery = "?" + queryStringCollection.ToString();
            resultUrl = resultUrl + SearchQuery;
            // Passing true ends the response, so nothing after the redirect runs.
            Response.Redirect(resultUrl, true);
        }

        /// <summary>
        /// Close popup.
        /// </summary>
        private void ClosePopup()
        {
            // Discards any buffered output and sends only the script that commits the dialog in
            // its host frame; Response.End then stops page processing.
            Response.Clear();
            Response.Write("<script type='text/javascript'>window.frameElement.commitPopup();</script>");
            Response.Flush();
            Response.End();
        }

        #endregion
    }
}
