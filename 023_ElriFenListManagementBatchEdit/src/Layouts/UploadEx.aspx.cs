/*
 * Drives a customized document upload page built on UploadExPage. Load fills the list title link,
 * the overwrite option text, the post and confirmation URLs and the multiple-upload link for the
 * current list. On the first request it then replaces ConfirmationURL with a link to
 * SelectActionPage.aspx that carries the original query string plus the user's local upload time.
 * When the folder picker applies, pre-render emits script that presets the upload-location field
 * from the RootFolder path relative to the list root and calls updateDestination on submit. Submit
 * defers to the base page and then relabels the OK button as Next.
 */
using System;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.Office.RecordsManagement.PolicyFeatures.ApplicationPages;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.ListManagement.BatchEdit.Layouts
{
    /// <summary>
    /// Replace the default OOTB Upload aspx page of SharePoint 2013
    /// </summary>
    public partial class UploadEx : UploadExPage
    {
        #region private field

        /// <summary>
        /// Cache for ShowFolderPicker. It is assigned only outside a document set, so inside one it
        /// keeps its default false.
        /// </summary>
        private bool showFolderPicker;

        #endregion private field

        public bool ShowFolderPicker
        {
            get
            {
                if (!this.InsideDocSet)
                {
                    showFolderPicker = base.ShowFolderPicker;
                }
                return showFolderPicker;
            }
        }

        public string folderPath
        {
            get
            {
                // Returns the RootFolder folder's URL with the list root folder's URL removed:
                // with root Shared Documents and folder Shared Documents/A/B the result is /A/B.
                // It stays empty when RootFolder is missing or names no existing folder. The
                // prefix match is case-sensitive.
                string folderPath = "";
                if (!String.IsNullOrEmpty(Request.QueryString["RootFolder"]))
                {
                    SPFolder currentFolder = Web.GetFolder(Request.QueryString["RootFolder"]);
                    if (currentFolder.Exists)
                    {
                        folderPath = currentFolder.Url;
                        string shortUrl = SPContext.Current.List.RootFolder.Url;
                        if (folderPath.StartsWith(shortUrl))
                        {
                            folderPath = folderPath.Substring(shortUrl.Length);
                        }
                    }
                }
                return folderPath;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            OnLoad_Internal();
            this.EncodedLiteral6.Text = Resource.PRIBENIX_ElriFen_ListManagement_BatchEdit_Common.RibbonGroupMetadataUploadAndEditText;
            // ConfirmationURL is assigned here after OnLoad_Internal has run, so on the first
            // request this URL replaces any confirmation URL set there.
            if (!IsPostBack)
            {
                var queryParamater = HttpUtility.ParseQueryString(Request.QueryString.ToString());
                DateTime userLocalTime;
                // The user's own regional time zone is tried first, and any exception falls back
                // to the web's time zone. The result is formatted with the current culture before
                // being stored as uploadTime.
                try
                {
                    userLocalTime = SPContext.Current.Web.CurrentUser.RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow);
                }
                catch { userLocalTime = SPContext.Current.Web.RegionalSettings.TimeZone.UTCToLocalTime(DateTime.UtcNow); }
                queryParamater["uploadTime"] = userLocalTime.ToString();
                var redirctUrl = SPContext.Current.Web.Url + "/_layouts/15/ElriFen.ListManagement.BatchEdit/SelectActionPage.aspx";
                // ToString on the parsed collection re-encodes the pairs, so the original
                // parameters plus uploadTime reach SelectActionPage.aspx as one encoded query
                // string.
                var queryStr = "?" + queryParamater.ToString();
                redirctUrl += queryStr;

                ConfirmationURL.Text = redirctUrl;
            }
        }

        protected override void OnSubmit(object o, EventArgs e)
        {
            base.OnSubmit(o, e);
            // This runs after the base submit, so Next replaces whatever label the base handling
            // leaves on the button.
            btnOK.Value = "Next";
        }

        #region private method

        private void Onload_InternalEx()
        {
            if (CurrentList != null && IsDocumentLibrary && MultipleUploadMode && !IsDialogMode)
            {
                SPSite site = this.CurrentList.ParentWeb.Site;
                if (ShowFolderPicker)
                {
                    this.ConfirmationURL.Text = SPHttpUtility.HtmlEncode(site.MakeFullUrl("/"));
                }
            }
        }

        private new void OnLoad_Internal()
        {
            uploadLocation = this.uploadLocation;
            uploadLocationMultiple = this.uploadLocationMultiple;
            // PageTarget is set before the first-request check, so it applies on postbacks too.
            this.PageTarget = this.CurrentList;

            if (CurrentList != null && !Page.IsPostBack)
            {
                // AJAX requests skip all form setup and are submitted at once through OnSubmit.
                if (!this.IsAJAX)
                {
                    this.ListTitle.Text = SPHttpUtility.HtmlEncode(this.CurrentList.Title);
                    this.ListTitle.NavigateUrl = CurrentList.DefaultViewUrl;
                    if (!String.IsNullOrEmpty(CurrentList.Title))
                    {
                        strListTitle = SPHttpUtility.HtmlEncode(this.CurrentList.Title + " - ");
                    }
                    string optionText;
                    if (CurrentList.EnableVersioning)
                    {
                        optionText = GetResourceString("upload_document_overwrite_version", new object[] { });
                    }
                    else
                    {
                        optionText = GetResourceString("upload_document_overwrite_file", new object[] { });
                    }

                    // Stays null outside dialog mode. In a dialog, the confirmation target closes
                    // the pop-up through inplview.aspx.
                    string hrefConfirm = null;
                    if (IsDialogMode)
                    {
                        hrefConfirm = Web.Url + "/_layouts/inplview.aspx?Cmd=ClosePopUI";
                    }

                    if (AllowMultipleUploads)
                    {
                        OverwriteMultiple.Text = SPHttpUtility.HtmlEncode(optionText);
                        MultipleItemSection.Visible = true;
                        SingleItemSection.Visible = false;

                        // The loop does not stop at the first match; a single required field shown
                        // in the edit form is enough to show the warning.
                        foreach (SPField f in CurrentList.Fields)
                        {
                            if (f.Required && f.CanBeDisplayedInEditForm)
                            {
                                MultipleUploadWarning.Visible = true;
                            }
                        }
                        // The post target is the list's new-item form reached through shtml.dll.
                        // It is path-encoded, then key-value encoded, then HTML-encoded for the
                        // markup.
                        string baseForm = Web.Url + "/_vti_bin/shtml.dll/" + CurrentList.Forms[PAGETYPE.PAGE_NEWFORM].Url;
                        PostURL.Text = SPHttpUtility.HtmlEncode(SPHttpUtility.UrlKeyValueEncode(SPHttpUtility.UrlPathEncode(baseForm, true)));
                        // Confirmation falls back in order: the dialog close URL, then SourceUrl,
                        // then RedirectUrl.
                        ConfirmationURL.Text = SPHttpUtility.HtmlEncode(hrefConfirm != null ? hrefConfirm : SourceUrl != null ? SourceUrl : RedirectUrl);
                    }
                    else
                    {
                        if (!CurrentList.EnableVersioning)
                        {
                            VersionCommentSection.Visible = false;
                        }
                        OverwriteSingle.Text = SPHttpUtility.HtmlEncode(optionText);

                        if (SPUtility.IsCompatibilityLevel15Up || !AllowMultipleUploads)
                        {
                            // Builds a relative link back to Upload.aspx in multiple mode for the
                            // same list and folder. Source is the pop-up close URL in a dialog,
                            // otherwise SourceUrl when one is given. The link is visible only to
                            // users who can add list items.
                            StringBuilder link = new StringBuilder();
                            link.Append("Upload.aspx?MultipleUpload=1&List=");
                            link.Append(CurrentList.ID.ToString());
                            if (IsDialogMode)
                            {
                                link.Append("&IsDlg=1");
                            }
                            link.Append("&RootFolder=");
                            link.Append(SPHttpUtility.UrlKeyValueEncode(CurrentFolderServerRelativeUrl));
                            if (IsDialogMode)
                            {
                                link.Append("&Source=");
                                link.Append(SPHttpUtility.UrlKeyValueEncode(hrefConfirm));
                            }
                            else if (SourceUrl != null)
                            {
                                link.Append("&Source=");
                                link.Append(SPHttpUtility.UrlKeyValueEncode(SourceUrl));
                            }
                            UploadMultipleLink.Visible = CurrentList.DoesUserHavePermissions(SPBasePermissions.AddListItems);
                            UploadMultipleLink.NavigateUrl = link.ToString();
                        }
                        else if (UploadMultipleLink != null)
                        {
                            UploadMultipleLink.Visible = false;
                        }
                    }
                    // With the folder picker the destination starts at the list root; otherwise it
                    // is the current folder.
                    Destination.Text = SPHttpUtility.HtmlEncode((ShowFolderPicker) ? CurrentList.RootFolder.ServerRelativeUrl : CurrentFolderServerRelativeUrl);
                    if (SPUtility.IsCompatibilityLevel15Up && OpenWithExplorerLink != null)
                    {
                        // The Explorer link needs a document library that is not a web page
                        // library, a solution catalog or a general upload. Multiple uploads must
                        // also be allowed and the user must hold AddListItems.
                        OpenWithExplorerLink.Visible = ((CurrentList.BaseType == SPBaseType.DocumentLibrary) &&
                            (CurrentList.BaseTemplate != SPListTemplateType.WebPageLibrary) &&
                            (!IsSolutionCatalog) &&
                            !IsGeneralUpload &&
                            AllowMultipleUploads &&
                            CurrentList.DoesUserHavePermissions(SPBasePermissions.AddListItems));
                    }
                }
                else
                {
                    OnSubmit(null, null);
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Scripts are registered only when a list is present, it is a document library and the
            // folder picker applies. uplocid holds the client ID of the multiple-upload location
            // field that the folderPath script fills.
            if (this.CurrentList != null && IsDocumentLibrary && this.ShowFolderPicker)
            {
                SPPageContentManager.RegisterStartupScript(this, typeof(UploadEx), "uplocid", "var uplocid = '" + uploadLocationMultiple.ClientID + "';\n");
                // Lowercased with the invariant culture, so the script receives the literal true
                // or false.
                SPPageContentManager.RegisterStartupScript(this, typeof(UploadEx), "isPopUI", "var isPopUI = " + IsDialogMode.ToString().ToLower(System.Globalization.CultureInfo.InvariantCulture) + ";\n");
                // folderPath is placed inside a single-quoted JavaScript string, escaped as a
                // script string literal.
                SPPageContentManager.RegisterStartupScript(this, typeof(UploadEx), "folderPath", "var folderPath = '" + SPHttpUtility.EcmaScriptStringLiteralEncode(folderPath) + "';\ndocument.getElementById(uplocid).value = folderPath;\n");
                // updateDestination runs on every form submit, so the page's client script must
                // define it.
                SPPageContentManager.RegisterOnSubmitStatement(this, typeof(UploadEx), "updatedest", "updateDestination();");
            }
        }

        #endregion private method
    }
}
